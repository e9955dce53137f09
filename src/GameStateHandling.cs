/*
 * Builds a game state, a controller that drives it and, unless an AI test runs without UI, the UI,
 * board and pause scenes, then plays one game through to results and leaves the scene. GoRoutine
 * chooses how the state is made (tutorial, AI simulation, autoplay, saved game or new game),
 * replays any pending actions of a loaded game, links the loaded scenes to the controller through
 * a delegate and then starts RunGame. RunUpdate ticks the controller every frame until the game
 * ends. A game in progress is stored as JSON under the PlayerPrefs key "currentGame": ExitRoutine
 * writes it and RunGame deletes it when a game finishes. The _exiting flag and the controller's
 * paused flag stop exit and pause routines from being started twice.
 */
using System;
using System.Collections.Generic;
using CatGame.Scripts.Achievements;
using CatGame.Scripts.UI.Overlays;
using Localization;
using Shared.Scripts;
using Shared.Scripts.Achievements;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Requests;
using UnityEngine;
using Zenject;

/// <summary>
/// A message type with no members; HandleMessage below reports it as handled and does nothing else
/// with it.
/// </summary>
public class Debug_ThrowNonFatalMsg : IGameMessage { }

public class CatGameRoot : SceneRootT<CatGameRoot.GameParams>, IGameMessageHandler
{
    /// <summary>
    /// Settings the scene is opened with. LoadFromPrefs is read only on the plain path of
    /// GoRoutine, so tutorial, AI test and autoplay games ignore it, and Config is also what
    /// RunGame reads for the ranked check.
    /// </summary>
    public class GameParams
    {
        public bool LoadFromPrefs;
        public CatGame.Scripts.Logic.GameConfig Config;

        public GameParams(bool loadFromPrefs, CatGame.Scripts.Logic.GameConfig i_config) {
            Config          = i_config;
            LoadFromPrefs   = loadFromPrefs;
        }
    }

    /// <summary>
    /// Zenject sets these fields on injection, so they are empty until the container has injected
    /// this object and must not be used before then.
    /// </summary>
    [Inject]
    public ICurtains <CatCurtainsParams> _curtains;
    [Inject]
    public SceneDirector                 _director;
    [Inject]
    public DialogService                 _dialogs;
    [Inject]
    protected BackButtonManager          _backBtnMgr;
    [Inject]
    public MusicService                  _music;
    [Inject]
    public LocalisationService           _localisation;
    [Inject]
    public AmplitudeAnalytics            _analytics;
    [Inject]
    protected INBSService                _nbs;
    [Inject]
    protected FacebookService            _facebook;
    [Inject]
    protected AchievementService         _achievements;
    [Inject]
    protected CatGame.Scripts.Audio.CatSFXService      _sfx;

    /// <summary>
    /// Card repositories assigned in the inspector. The standard one serves new, saved, AI and
    /// autoplay games; the four tutorial ones are chosen by game type in CreateTutorialGameState.
    /// </summary>
    [SerializeField, Sirenix.OdinInspector.Required]
    private CatCardDataRepository standardCatRepo;

    [SerializeField, Sirenix.OdinInspector.Required]
    private CatCardDataRepository tutorialCatRepoBasic;

    [SerializeField, Sirenix.OdinInspector.Required]
    private CatCardDataRepository tutorialCatRepoIntermediate;
    
    [SerializeField, Sirenix.OdinInspector.Required]
    private CatCardDataRepository tutorialCatRepoFull;
    
    [SerializeField, Sirenix.OdinInspector.Required]
    private CatCardDataRepository tutorialCatRepoQuick;

    /// <summary>
    /// Stays null when the UI scenes are not loaded, which is the AI test run without UI.
    /// </summary>
    protected PauseMenuSceneRoot _pauseMenu;
    protected CatGameBoardRoot    _boardRoot;
    /// <summary>
    /// Set by RunGame after the outro; once true, RunUpdate stops ticking the controller.
    /// </summary>
    protected bool                _gameEnded;

    /// <summary>
    /// Null until the UI is loaded. While it is null, RunIntro skips the delegate intro and RunGame
    /// stops right after the controller's game.
    /// </summary>
    protected CatGameControllerDelegate     _uiDelegate;
    protected CatGameController             _gameController;
    protected CatGame.Scripts.Logic.GameStateManager _gameStateManager;

    /// <summary>
    /// True while ExitRoutine runs. LoadTitle and ExitGameInProgress return early while it is set,
    /// so only one exit can be in progress.
    /// </summary>
    protected bool _exiting;

    /// <summary>
    /// StartGame is only queued here; the controller runs it later through RunAction or RunGame, so
    /// the returned manager has not yet started a game.
    /// </summary>
    protected CatGame.Scripts.Logic.GameStateManager CreateNewGameState(GameParams i_params, CatCardDataRepository catRepo) {
        // create a new baord state
        CatGame.Scripts.Logic.GameStateManager manager = new CatGame.Scripts.Logic.GameStateManager(i_params.Config, catRepo);
        manager.EnqueAction(new StartGame());
        return manager;
    }

    protected CatGame.Scripts.Logic.GameStateManager CreateNewGameState(GameParams i_params) {
        return CreateNewGameState(i_params, standardCatRepo);
    }

    protected CatGame.Scripts.Logic.GameStateManager LoadExistingGameState() {
        string json = PlayerPrefs.GetString("currentGame");
        // The saved game is rebuilt with the standard repository, which every saved game uses.
        return CatGame.Scripts.Logic.GameStateManager.FromJson(json, standardCatRepo);
    }

    /// <summary>
    /// A null config falls back to a full-game tutorial config. The repository follows the game
    /// type: intermediate, full and quick tutorial types get their own repository, and any other
    /// type keeps the basic one. The state is always created with LoadFromPrefs false.
    /// </summary>
    protected CatGame.Scripts.Logic.GameStateManager CreateTutorialGameState(CatGame.Scripts.Logic.GameConfig tutorialConfig) {
        if (tutorialConfig == null) {
            tutorialConfig = CatGame.Scripts.Logic.GameConfig.CreateTutorialConfig(new CatGame.Scripts.Logic.FullGameType(), _localisation);
        }

        // create a special game state
        GameParams gameParams = new GameParams(false, tutorialConfig);

        CatCardDataRepository catRepo = tutorialCatRepoBasic;

        if (tutorialConfig.gameType is CatGame.Scripts.Logic.IntermediateGameType) {
            catRepo = tutorialCatRepoIntermediate;
        }
        else if (tutorialConfig.gameType is CatGame.Scripts.Logic.FullGameType) {
            catRepo = tutorialCatRepoFull;
        } else if (tutorialConfig.gameType is CatGame.Scripts.Logic.QuickTutorialGameType) {
            catRepo = tutorialCatRepoQuick;
        }

        return CreateNewGameState(gameParams, catRepo);
    }

    /// <summary>
    /// Every one of the NumAIPlayers seats is an AI at Hard difficulty, so the simulation never
    /// includes a human player.
    /// </summary>
    protected CatGame.Scripts.Logic.GameStateManager CreateAISimGameState() {
        // create the game state
        var playerConfigs = new CatGame.Scripts.Logic.GamePlayerConfig[CatGameGlobalSettings.NumAIPlayers];

        for (int i = 0; i < CatGameGlobalSettings.NumAIPlayers; i++) {
            playerConfigs[i] = new CatGame.Scripts.Logic.GamePlayerConfig(CatGame.Scripts.Logic.GameConfig.PlayerType.AI, CatGame.Scripts.Logic.GameConfig.AIDifficulty.Hard);
        }

        var gameConfig = new CatGame.Scripts.Logic.GameConfig(playerConfigs);
        var gameParams = new GameParams(false, gameConfig);

        return CreateNewGameState(gameParams, standardCatRepo);
    }

    protected CatGame.Scripts.Logic.GameStateManager CreateAutoPlayState() {
        // create the game state
        var playerConfigs = new CatGame.Scripts.Logic.GamePlayerConfig[UnityEngine.Random.Range(2, 4)];

        for (int i = 0; i < playerConfigs.Length; i++) {
            // Range(0, 2) yields 0 or 1, so each player gets the AIDifficulty member whose value
            // is 0 or 1.
            CatGame.Scripts.Logic.GameConfig.AIDifficulty difficulty = (CatGame.Scripts.Logic.GameConfig.AIDifficulty)UnityEngine.Random.Range(0, 2);
            playerConfigs[i] = new CatGame.Scripts.Logic.GamePlayerConfig(CatGame.Scripts.Logic.GameConfig.PlayerType.AI, difficulty);
        }

        var gameConfig = new CatGame.Scripts.Logic.GameConfig(playerConfigs);
        var gameParams = new GameParams(false, gameConfig);

        return CreateNewGameState(gameParams, standardCatRepo);
    }

    /// <summary>
    /// _gameController is null until GoRoutine creates it, so no ticks happen while the scene is
    /// still being set up.
    /// </summary>
    protected override void RunUpdate() {
        if (_gameController != null && !_gameEnded) {
            _gameController.Tick(Time.deltaTime);
        }
    }

    protected override void PreGo() {
        // A scene opened with no parameter starts a new game with the default config instead of
        // resuming a saved one.
        Parameter = Parameter ?? new GameParams(false, CatGame.Scripts.Logic.GameConfig.DefaultConfig);
    }

    protected override System.Collections.IEnumerator GoRoutine()
    {
        _music.PlayTrack(MusicService.Track.Ingame);
        // This global flag is read later by ExitGameInProgress to skip saving and by this routine
        // to set up the tutorial UI.
        CatGameGlobalSettings.RunTutorial = Parameter.Config.IsTutorial;
        if (CatGameGlobalSettings.RunTutorial) {
            _gameStateManager = CreateTutorialGameState(Parameter.Config);
        }
        else {
            // AITest is checked before AutoPlay, so when both flags are set an AI simulation runs.
            if (CatGameGlobalSettings.AITest) {
                _gameStateManager = CreateAISimGameState();
            }
            else if (CatGameGlobalSettings.AutoPlay) {
                _gameStateManager = CreateAutoPlayState();
            }
            else {
                _gameStateManager = Parameter.LoadFromPrefs
                    ? LoadExistingGameState()
                    : CreateNewGameState(Parameter);
            }
        }

        // LOG THE PLAYERS
        string playersString = string.Empty;
        foreach (var playerConfig in _gameStateManager.CurrentState.Persistent.Config.Players) {
            // For two Hard AI players this builds "AI (Hard), AI (Hard), ", trailing separator
            // included.
            playersString += playerConfig.type + (playerConfig.type == CatGame.Scripts.Logic.GameConfig.PlayerType.AI ? " (" + playerConfig.difficulty + ")" : string.Empty) + ", ";
        }

        Debug.Log("Starting game: " + playersString);
        
        // The controller starts with a delegate that has no UI, so a loaded game can be replayed
        // before any scene exists; the real UI delegate replaces it further down.
        var nullDelegate = new CatGameNullUIDelegate();
        if (CatGameGlobalSettings.AITest) {
            _gameController  = new AICatGameController(CatGameGlobalSettings.NumAIGames);
        } else if (CatGameGlobalSettings.AutoPlay) {
            _gameController = new AutoPlayController(_curtains);
        }
        else {
            _gameController  = new CatGameController();
        }
        
        // Init must run before the priming loop, because RunAction works on the manager and
        // delegate given here.
        _gameController.Init(_gameStateManager, nullDelegate, _dialogs, _localisation, _analytics);

        // run through any actions that were in the pending state
        if (Parameter.LoadFromPrefs) {
            // Primethe game state
            Debug.Log("--------------PRIMING--------------");
            // Replays the queued actions of a loaded game until none are left; in a Unity
            // coroutine, yielding an IEnumerator waits for it to finish before the next action
            // starts.
            while (_gameStateManager.HasPendingAction()) {
                yield return _gameController.RunAction();
            }
            Debug.Log("--------------GAME STATE PRIMED--------------");
        }

        if (CatGameGlobalSettings.AITest) {
            if (CatGameGlobalSettings.AITestNoUI) {
                _gameController.SetDelegate(nullDelegate);
            }
            else {
                ((AICatGameController)_gameController).numGames = 1;
            }
        }

        if (!CatGameGlobalSettings.AITest || !CatGameGlobalSettings.AITestNoUI) {
            // All three loads are started before any is waited on, so they can progress together;
            // the waits below only finish once each scene is ready.
            SceneDirector.SceneLoadOp<CatteryUIRoot> loadUi         = _director.AddNewScene<CatteryUIRoot>();
            SceneDirector.SceneLoadOp<CatGameBoardRoot>  loadBoard      = _director.AddNewScene<CatGameBoardRoot>();
            SceneDirector.SceneLoadOp<PauseMenuSceneRoot>  loadPauseMenu  = _director.AddNewScene<PauseMenuSceneRoot>();
            
            yield return loadUi;
            yield return loadBoard;
            yield return loadPauseMenu;

            _boardRoot  = loadBoard.Root;
            _pauseMenu  = loadPauseMenu.Root;
            
            // Passing true makes GetComponentInChildren also find components on inactive objects.
            CatteryUI       catteryUI       = loadUi.Root.GetComponentInChildren<CatteryUI>(true);
            CatGrid             catGrid         = _boardRoot.GetComponentInChildren<CatGrid>(true);
            StrayCatRow         strayRow        = _boardRoot.GetComponentInChildren<StrayCatRow>(true);
            
            CatTokenManager     catToken        = _boardRoot.GetComponentInChildren<CatTokenManager>(true);
            
            _uiDelegate = new CatGameControllerDelegate();
            _uiDelegate.Init(_boardRoot.GetComponentInChildren<CatGame.Scripts.UI.Decks.GridGameDeck>(true), catGrid, strayRow, catteryUI, catToken, _sfx);
            _gameController.SetDelegate   (_uiDelegate);

            var achievementListener = new AchievementEventListener(_achievements, _gameStateManager, _gameController);

            if (CatGameGlobalSettings.RunTutorial) {
                var tutorialUI = new CatGame.Scripts.Tutorial.TutorialUI(_director, _localisation, this,
                    catteryUI, catGrid, strayRow, catToken);
                var tutorialController = new CatGame.Scripts.Tutorial.TutorialController(tutorialUI, _gameController, _gameStateManager, _analytics);
                var tutorialListener   = new CatGame.Scripts.Tutorial.TutorialEventListener(tutorialController, _gameStateManager, _gameController);
                // Setup is waited for first; the tutorial then runs as its own coroutine alongside
                // RunGame.
                yield return tutorialController.SetupTutorial();
                StartCoroutine(tutorialController.RunTutorial());
            }
        }

        if (CatGameGlobalSettings.AITest && CatGameGlobalSettings.AITestNoUI) {
            // Without UI, the whole game is run to the end in this frame instead of over many
            // frames.
            RunRoutineImmediate(RunGame());
        }
        else {
            StartCoroutine(RunGame());
        }
    }

    /// <summary>
    /// Drains an enumerator at once, recursing into each yielded IEnumerator; any other yielded
    /// value, such as a WaitForSeconds or a scene load, is passed over without waiting, so a yield
    /// of WaitForSeconds(0.3f) takes no time here.
    /// </summary>
    protected void RunRoutineImmediate(System.Collections.IEnumerator routine) {
        while (routine.MoveNext()) {
            System.Collections.IEnumerator nestedEnumerator = routine.Current as System.Collections.IEnumerator;

            if (nestedEnumerator != null) {
                RunRoutineImmediate(nestedEnumerator);
            }
        }
    }

    protected System.Collections.IEnumerator RunIntro() {
        if (_boardRoot != null) {
            // The board intro is started but not waited on; only the delegate intro is yielded.
            _boardRoot.RunIntro();
        }

        if (_uiDelegate != null) {
            yield return _uiDelegate.RunIntro();
        }
    }

    protected virtual System.Collections.IEnumerator RunGame() {
        // While the game runs, the back button opens the pause menu.
        _backBtnMgr.Push(PauseGame);

        yield return RunIntro();
        _analytics.LogGameCheckpoint(_gameStateManager, "game_start");
        yield return _gameController.RunGame();

        // game is over
        if (_uiDelegate == null) {
            yield break;
        }

        yield return _uiDelegate.RunOuttro();
        _analytics.LogGameCheckpoint(_gameStateManager, "game_end");

        _gameEnded = true;
        var sortedPlayerScoreData = CatGame.Scripts.Logic.Scoring.CalcPlayerResults(_gameStateManager.CurrentState);
        // The save is removed so a finished game cannot be resumed from the title.
        PlayerPrefs.DeleteKey("currentGame");
        if (!_gameStateManager.CurrentState.Persistent.Config.IsTutorial && !CatGameGlobalSettings.AutoPlay)
        {
            _analytics.LogGameComplete(_gameStateManager);
        }

        var gameConfig = Parameter.Config;
        if ((gameConfig.Ranked && _facebook.IsLoggedIn) || CatGameGlobalSettings.ForceScoreSubmission) {
            // Takes the first result that is not an AI player. Enumerable.First throws
            // InvalidOperationException when no result matches, so this block expects at least one
            // human player.
            var playerData = System.Linq.Enumerable.First(sortedPlayerScoreData, (scoreData) => {
                return !_gameStateManager.CurrentState.Current.IsAI(scoreData.playerIndex);
            });
            _nbs.RunRequest<LeaderboardScoreRequest>(new LeaderboardScoreRequest(playerData.score));
        }

        GameEventHandler.TriggerEvent(new ScoringCompleteEvent() {
            results = sortedPlayerScoreData
        });

        // Writes the deleted save key to disk.
        PlayerPrefs.Save();

        SceneDirector.SceneLoadOp<GameResultsSceneRoot> loadComplete = _director.AddNewScene<GameResultsSceneRoot>();
        yield return loadComplete;

        // Waits for the scene to load and then for its root to report Ready before closing the
        // curtains over the board.
        yield return loadComplete.Root.Ready;

        _backBtnMgr.Clear();
        yield return _curtains.Close(new CatCurtainsParams{ showCatOnClose = false });

        _uiDelegate.Deactivate();
        yield return new WaitForSeconds(0.3f);
        // In autoplay the results are closed before the results routine runs.
        if (CatGameGlobalSettings.AutoPlay) {
            loadComplete.Root.CloseResults();
        }

        _analytics.LogGameCheckpoint(_gameStateManager, "game_results");
        yield return loadComplete.Root.RunResultsRoutine(sortedPlayerScoreData, _gameStateManager);
        _analytics.LogGameCheckpoint(_gameStateManager, "game_results_closed");

        // Event handlers are dropped before leaving, so they are not kept into the next scene.
        GameEventHandler.eventHandlers = null;
        if (_achievements.HasNewProgress()) {
            _curtains.ChangeSceneT <AchievementSceneRoot, bool>(enableRewind:true);
        } else {
            LoadTitle(false, false);
        }
    }

    protected virtual System.Collections.IEnumerator ExitRoutine(bool confirm, bool save) {
        _exiting = true;

        if (confirm) {
            // The dialog strings here are literal text, not localisation keys.
            var result = _dialogs.RunDialog(this, "Exit Game", "Would you like to quit this game?", "Yes", "No", false);
            yield return result;

            // Declining clears _exiting and stops, leaving the game running as it was.
            if (!result.Result) {
                _exiting = false;
                yield break;
            }
        }

        if (save) {
            string json = _gameStateManager.ToJson();
            // Stored under the same key that LoadExistingGameState reads, so a later launch with
            // LoadFromPrefs resumes from here.
            PlayerPrefs.SetString("currentGame", json);
        }

        _backBtnMgr.Clear();
        GameEventHandler.eventHandlers = null;
        _curtains.ChangeScene<CatSceneRoot>(new CatCurtainsParams{ showCatOnOpen = false});

        _exiting = false;
    }

    public void LoadTitle(bool confirm, bool save) {
        if (_exiting) {
            return;
        }

        StartCoroutine(ExitRoutine(confirm, save));
    }

    public void ExitGameInProgress(bool confirm = true) {
        if (_exiting || _gameController.gameEnded) {
            return;
        }

        // Saves only outside the tutorial and once the current turn id is not 0; quitting on turn
        // id 0 leaves any earlier save untouched.
        bool save = !CatGameGlobalSettings.RunTutorial && _gameStateManager.CurrentState.Current.CurrentTurn.TurnId != 0;

        StartCoroutine(ExitRoutine(confirm, save));
    }

    public void PauseGame() {
        if (_gameController.paused) {
            return;
        }

        StartCoroutine(PauseRoutine());
    }

    /// <summary>
    /// paused stays true while the pause menu is open. When quit is chosen, ExitGameInProgress
    /// starts a separate exit routine with no confirmation, and paused is then cleared straight
    /// away.
    /// </summary>
    private System.Collections.IEnumerator PauseRoutine() {
        _gameController.paused = true;

        var quitGame = _pauseMenu.RunDialog();

        yield return quitGame;

        if (quitGame.Result) {
            ExitGameInProgress(false);
        }

        _gameController.paused = false;
    }

    /// <summary>
    /// Returns true only for Debug_ThrowNonFatalMsg; every other message is reported as not
    /// handled.
    /// </summary>
    public bool HandleMessage(IGameMessage msg) {
        switch (msg) {
            case Debug_ThrowNonFatalMsg d:
                return true;
        }

        return false;
    }
}
