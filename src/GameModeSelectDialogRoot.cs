/*
 * Lets the player pick how to play and reports the pick through the task that RunDialog returns.
 * Back or Cancel cancel the task; a custom game completes it with null; the tutorial dialog
 * supplies its config; ranked play gets a fixed config. GoRoutine must finish first, because it
 * loads the tutorial scene that ShowTutorialDialog uses. Every pick sets _complete, which ends
 * RunDialogRoutine's wait and plays the close animation.
 */
using System.Collections;
using CatGame.Scripts.Audio;
using CatGame.Scripts.Logic;
using DG.Tweening;
using Shared.Scripts;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Requests;
using Shared.Scripts.Utils;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class GameModeSelectDialogRoot : SceneRoot{
	//--- Fields ---
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private DialogService _dialogs;
	[Inject]
	private FacebookService _facebook;
	[Inject]
	protected SceneDirector _director;
    [Inject]
    public INBSService _nbs;

	[Inject]
	public LocalisationService _localisation;
	[Inject]
	private CatSFXService _sfx;

	[SerializeField]
	[Required]
	protected CanvasGroup _dialog;
	[SerializeField]
	[Required]
	protected CanvasGroup _fade;

	[SerializeField]
	[Required]
	private GameObject _rankedInfoIcon;

	[SerializeField]
	[Required]
	private Transform[] _punchElements;

	protected TutorialSelectDialogRoot _tutorialDialog;
	private bool _complete;

	/// <summary>
	/// Holds the task from the latest RunDialog call; the button handlers complete or cancel it.
	/// </summary>
	private AsyncTask<GameConfig> _result;

	protected Vector2 _outPos = new Vector2(0, 255);
	private Vector2 _inPos = new Vector2(0, 20);

	public void Awake(){
		gameObject.SetActive(false);
	}

	//--- Methods ---
	protected override IEnumerator GoRoutine(){
		_fade.alpha = 0;
		_dialog.transform.localPosition = _outPos;

		// Both the scene load and the root's Ready are awaited before the root is stored, so
		// _tutorialDialog never holds a root that is still starting.
		var tutorialLoad = _director.AddNewScene<TutorialSelectDialogRoot>();
		yield return tutorialLoad;

        yield return tutorialLoad.Root.Ready;

		_tutorialDialog = tutorialLoad.Root;
	}

	private IEnumerator RunDialogRoutine(AsyncTask<GameConfig> result){
		_result = result;
		_backBtnMgr.Push(Cancel);
		// The ranked info icon shows only while the player is not logged in to Facebook.
		_rankedInfoIcon.SetActive(!_facebook.IsLoggedIn);
		_fade.alpha = 0;
		_dialog.alpha = 0;
		_dialog.transform.localPosition = _outPos;
		gameObject.SetActive(true);

		_fade.DOFade(1, 0.3f);
		_dialog.DOFade(1, 0.3f);
		_dialog.transform.DOLocalMove(_inPos, 0.5f).SetEase(Ease.OutBack);

		_sfx.PlayEffect(CatSFXRepo.EventSoundEffect.DialogueTransition);

		UIUtils.TweenPunch(_punchElements, 0.05f, 0.4f, 1.15f);

		while(!_complete)
		{
			yield return null;
		}

		_fade.DOFade(0, 0.3f);
		_dialog.DOFade(0, 0.3f);
		_dialog.transform.DOLocalMove(_outPos, 0.2f).SetEase(Ease.InSine);
		_backBtnMgr.Pop(Cancel);
		yield return new WaitForSeconds(0.3f);

		gameObject.SetActive(false);
	}

	public AsyncTaskStatusT<GameConfig> RunDialog(){
		gameObject.SetActive(true);
		// _complete is reset before the coroutine starts, so a flag left over from the last run
		// cannot end this one at once.
		_complete = false;
		var result = new AsyncTask<GameConfig>();
		StartCoroutine(RunDialogRoutine(result));
		return result;
	}

	public void Cancel(){
		_result.Cancel();
		_complete = true;
	}

	public void PlayCustom(){
		_result.Complete(null);
		_complete = true;
	}

	public void ShowTutorialDialog(){
		StartCoroutine(RunTutorialDialog());
	}

	private IEnumerator RunTutorialDialog(){
		_tutorialDialog.gameObject.SetActive(true);
		var result = _tutorialDialog.RunDialog();
		yield return result;

		var config = result.Result;

		// A cancelled or empty tutorial pick leaves this dialog open for another choice; only a
		// real config finishes it.
		if(result.Cancelled || config == null)
		{
			yield break;
		}

		_complete = true;
		_result.Complete(config);
	}

	public void PlayRanked(){
		// Taps are ignored once a pick has been made, so the task cannot be completed twice.
		if(_complete)
		{
			return;
		}

	    // Without a Facebook login, ranked play starts the login flow and does not complete the
	    // task; the player has to press ranked again afterwards.
	    if (!_facebook.IsLoggedIn)
	    {
	        StartCoroutine(FacebookLoginRoutine());
	        return;
	    }

        _complete = true;
        // Ranked play puts the local human against a hard AI, with both names taken from
        // localisation, and passes true as the config's second argument.
        _result.Complete(new GameConfig(new[]
        {
            new GamePlayerConfig(GameConfig.PlayerType.Human,
                GameConfig.AIDifficulty.Easy, _localisation.GetText("name_you")),
            new GamePlayerConfig(GameConfig.PlayerType.AI,
                GameConfig.AIDifficulty.Hard, _localisation.GetText("name_opponent_ranked"))
        }, true));
	}

    IEnumerator FacebookLoginRoutine()
    {
        yield return null;

        var result = _dialogs.RunDialog(this, _localisation.GetText("ui_challenge_mode"),
            _localisation.GetText("ui_signin_message"), _localisation.GetText("ui_signin"),
            _localisation.GetText("ui_common_cancel"), true);
        yield return result;

        // If the player declines or cancels the prompt, the routine stops without trying to log
        // in.
        if (!result.Result || result.Cancelled)
        {
            yield break;
        }

        var response = _facebook.Login();
        yield return response;

        // After the Facebook login, its token is sent in an FBLoginRequest through the NBS
        // service. The icon and the OK dialog then reflect IsLoggedIn once both steps are done.
        var fbLogin = new FBLoginRequest(_facebook.Token);
        yield return _nbs.RequestRoutine(fbLogin);

        Debug.Log("FBRequest made");
        _rankedInfoIcon.SetActive(!_facebook.IsLoggedIn);

        yield return _dialogs.RunOKDialog(_localisation.GetText("ui_signin"),
            _facebook.IsLoggedIn
                ? _localisation.GetText("ui_signin_success")
                : _localisation.GetText("ui_signin_failed"));
    }
}
