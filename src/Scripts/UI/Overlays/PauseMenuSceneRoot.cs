using Shared.Scripts;

namespace CatGame.Scripts.UI.Overlays
{
	/// <summary>
	/// The pause menu: its result is true to quit the game, false to resume it. Back resumes.
	/// </summary>
	public class PauseMenuSceneRoot : DialogRoot<bool>
	{
		public void Resume()
		{
			_result.Complete(false);
		}

		public void Quit()
		{
			_result.Complete(true);
		}

		protected override void Back()
		{
			Resume();
		}
	}
}
