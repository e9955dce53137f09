/*
 * Shows the end-of-game dialog naming a player and waits until it is dismissed. RunDialog is a
 * coroutine the caller yields on. It registers Close with the back-button manager, animates the
 * panel and backdrop in, and checks _complete every frame. It then animates out, unregisters
 * Close, and switches the object off after 0.3 s.
 */
using System.Collections;
using CatGame.Scripts.Audio;
using DG.Tweening;
using Shared.Scripts;
using Shared.Scripts.Utils;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

public class GameEndDialogRoot : SceneRoot{
	//--- Fields ---
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private CatSFXService _sfx;
	[Inject]
	private LocalisationService _localisation;

	[SerializeField]
	[Required]
	protected CanvasGroup _dialog;
	[SerializeField]
	[Required]
	protected CanvasGroup _fade;
	[SerializeField]
	[Required]
	protected UIBanner _title;

	[SerializeField]
	[Required]
	private Transform[] _punchElements;

	private bool _complete;

	protected Vector2 _outPos = new Vector2(0, 255);
	private Vector2 _inPos = new Vector2(0, 20);

	//--- Methods ---
	public void Awake(){
		gameObject.SetActive(false);
	}

	protected override void Go(){
		_fade.alpha = 0;
		_dialog.transform.localPosition = _outPos;
	}

	public IEnumerator RunDialog(int playerIdx){
		_complete = false;
		_backBtnMgr.Push(Close);
		_fade.alpha = 0;
		_dialog.alpha = 0;
		_dialog.transform.localPosition = _outPos;
		gameObject.SetActive(true);

		// The template's {n} becomes the one-based player number, so playerIdx 0 shows as player
		// 1.
		_title.SetText(_localisation.GetText("name_player_x").Replace("{n}", (playerIdx + 1).ToString()));

		_fade.DOFade(1, 0.3f);
		_dialog.DOFade(1, 0.3f);
		_dialog.transform.DOLocalMove(_inPos, 0.5f).SetEase(Ease.OutBack);
		_sfx.PlayEffect(CatSFXRepo.EventSoundEffect.DialogueTransition);

		UIUtils.TweenPunch(_punchElements, 0.05f, 0.4f, 1.15f);

		// Close is registered with the back-button manager and is public for other callers; it
		// sets this flag, and the wait ends on the next frame.
		while(!_complete)
		{
			yield return null;
		}

		_fade.DOFade(0, 0.3f);
		_dialog.DOFade(0, 0.3f);
		_dialog.transform.DOLocalMove(_outPos, 0.2f).SetEase(Ease.InSine);
		_backBtnMgr.Pop(Close);
		yield return new WaitForSeconds(0.3f);

		gameObject.SetActive(false);
	}

	public void Close(){
		_complete = true;
	}
}
