/*
 * Shows a pop-up for an unlocked achievement, with its icon and localised name. The pop-up slides
 * in from 130 units up while fading in, and slides back out while fading out. The base class
 * decides when to call UpdateDisplayedAchievement, TransitionIn and TransitionOut. The dialog's
 * parent object stays switched off while the pop-up is out of view.
 */
using DG.Tweening;
using Shared.Scripts.Achievements;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CatGameAchievementNotificationRoot : AchievementNotificationRoot{

	//--- Fields ---
	[Inject]
	private LocalisationService _localisation;

	[SerializeField]
	[Required]
	private Image _achievementIcon;
	[SerializeField]
	[Required]
	private TextMeshProUGUI _achievementLabel;
	[SerializeField]
	[Required]
	private CanvasGroup _dialog;

	private RectTransform _dialogTransform;

	/// <summary>
	/// _inY keeps its default of 0, so the dialog comes to rest at its anchor.
	/// </summary>
	private float _inY;
	private float _outY = 130;

	//--- Methods ---
	public void Awake(){
		_dialogTransform = _dialog.transform as RectTransform;
		_dialogTransform.anchoredPosition = new Vector2(0, _outY);
		_dialogTransform.parent.gameObject.SetActive(false);
	}

	protected override void UpdateDisplayedAchievement(Achievement achievement){
		_achievementIcon.sprite = achievement.Icon;
		// The font is swapped to the current language's font before the name is set, so the text
		// renders with that language's glyphs.
		_achievementLabel.font = _localisation.m_currentLanguage.m_font;
		_achievementLabel.text = _achievements.GetLocalisedName(achievement.achievementID);
	}

	protected override void TransitionIn(){
		_dialogTransform.parent.gameObject.SetActive(true);
		_dialog.alpha = 0;
		_dialog.DOFade(1, 0.3f);
		_dialogTransform.DOAnchorPosY(_inY, 0.5f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// onComplete is called once the slide-out ends.
	/// </summary>
	protected override void TransitionOut(System.Action onComplete){
		_dialog.DOFade(0, 0.3f);
		_dialogTransform.DOAnchorPosY(_outY, 0.2f).SetEase(Ease.InSine).OnComplete(()=>{
			_dialogTransform.parent.gameObject.SetActive(false);
			onComplete();
		});
	}
}
