using System.Collections;
using CatGame.Scripts.Logic;
using Shared.Scripts;
using Zenject;

/// <summary>
/// Picks a tutorial: its result is the chosen tutorial's config, or it is cancelled.
/// </summary>
public class TutorialSelectDialogRoot : SceneRoot
{
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private LocalisationService _localisation;

	private AsyncTask<GameConfig> _result;

	public void Awake()
	{
		gameObject.SetActive(false);
	}

	public AsyncTaskStatusT<GameConfig> RunDialog()
	{
		gameObject.SetActive(true);
		_result = new AsyncTask<GameConfig>();
		StartCoroutine(RunDialogRoutine(_result));
		return _result;
	}

	private IEnumerator RunDialogRoutine(AsyncTask<GameConfig> result)
	{
		_backBtnMgr.Push(Cancel);
		yield return result;
		_backBtnMgr.Pop(Cancel);
		gameObject.SetActive(false);
	}

	public void PlayIntroduction()
	{
		Choose(new QuickTutorialGameType());
	}

	public void PlayBasic()
	{
		Choose(new BasicGameType());
	}

	public void PlayIntermediate()
	{
		Choose(new IntermediateGameType());
	}

	public void PlayFull()
	{
		Choose(new FullGameType());
	}

	private void Choose(GameType type)
	{
		_result.Complete(GameConfig.CreateTutorialConfig(type, _localisation));
	}

	public void Cancel()
	{
		_result.Cancel();
	}
}
