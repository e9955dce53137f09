/*
 * Shows, in one text, the localised names of the achievements that the achievement service's
 * TakeNewProgress returns, and logs them under a localised title. Go then starts WaitForClose,
 * which hooks Close to the back button and polls each frame. When the scene closes and the
 * parameter is true, the curtains change to the cat scene without showing the cat.
 */
using System.Collections;
using System.Linq;
using Shared.Scripts;
using Shared.Scripts.Achievements;
using Shared.Scripts.Services;
using TMPro;
using UnityEngine;
using Zenject;

/// <summary>
/// Lists the achievements earned since they were last shown, once. Its parameter says whether it
/// goes back to the title when closed.
/// </summary>
public class AchievementSceneRoot : SceneRootT<bool>
{
	[Inject]
	private AchievementService _achievements;
	[Inject]
	private ICurtains<CatCurtainsParams> _curtains;
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private LocalisationService _localisation;

	[SerializeField]
	private TextMeshProUGUI _list;

	private bool _closed;

	protected override void Go()
	{
		_list.text = string.Join("\n", _achievements.TakeNewProgress().Select(a => _achievements.GetLocalisedName(a.achievementID)));
		// The log line reuses the shown text, turning each newline into a comma.
		Debug.Log(_localisation.GetText("achievements_earned_title") + ": " + _list.text.Replace("\n", ", "));
		StartCoroutine(WaitForClose());
	}

	private IEnumerator WaitForClose()
	{
		_backBtnMgr.Push(Close);
		// AutoPlay ends the wait at once, so an automated run never stops here for input.
		while (!_closed && !CatGameGlobalSettings.AutoPlay)
		{
			yield return null;
		}

		_backBtnMgr.Pop(Close);
		if (Parameter)
		{
			_curtains.ChangeScene<CatSceneRoot>(new CatCurtainsParams { showCatOnOpen = false });
		}
	}

	public void Close()
	{
		_closed = true;
	}
}
