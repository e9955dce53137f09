using CatGame.Scripts.Logic;
using Shared.Scripts;
using Zenject;

/// <summary>
/// Picks a tutorial: its result is the chosen tutorial's config, or it is cancelled.
/// </summary>
public class TutorialSelectDialogRoot : DialogRoot<GameConfig>
{
	[Inject]
	private LocalisationService _localisation;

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
