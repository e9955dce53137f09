/*
 * Runs the scene-transition curtains: two half-screen panels slide in from above and below to
 * cover the screen, with an animated cat shown between them. The base class calls CloseRoutine to
 * cover, OnStartLoading while the next scene loads, and OpenRoutine to uncover. Each reads a
 * CatCurtainsParams that decides whether the cat appears at that stage. Panels and cat are
 * switched on and off together through SetVisible.
 */
using System.Collections;
using DG.Tweening;
using Shared.Scripts;
using Shared.Scripts.Utils;
using UnityEngine;
using Sirenix.OdinInspector;
using CatGame.Scripts.Audio;
using CatGame.Scripts.Logic;
using Zenject;

public class CatCurtainsParams{
	public bool showCatOnOpen = true;
	public bool showCatOnClose = true;
	public bool showCatOnLoading = true;
}

public class CatCurtainsScene : CurtainsScene<CatCurtainsParams>{
	//--- Constants ---
	public static readonly string SceneName = "CatCurtains";

	//--- Fields ---
	[Inject]
	private CatSFXService _sfx;

	[SerializeField]
	[Required]
	private TitleCatAnim _catAnim;

	[Header("Curtains")]
	[SerializeField]
	[Required]
	private RectTransform _curtainsTop;
	[SerializeField]
	[Required]
	private RectTransform _curtainsBottom;

	//--- Properties ---
	protected override CatCurtainsParams _defaultParams{
		get { return new CatCurtainsParams();}
	}

	//--- Methods ---
	public void Awake(){
		// Layout has to run before the routines, since they derive the off-screen positions from
		// each panel's sizeDelta.
		DoLayout();
		SetVisible(false);
	}

	public override void DoLayout(){
		var canvas = GetComponentInChildren<Canvas>();
		// Each panel gets half the canvas-scaled height, so two 800-unit panels cover a 1600-unit
		// screen.
		var height = UIUtils.GetScaledScreenHeight(canvas) / 2;
		var width = UIUtils.GetScaledScreenWidth(canvas);

		// Size curtains so they cover the entire play area
		_curtainsTop.sizeDelta = new Vector2(width, height);
		_curtainsBottom.sizeDelta = new Vector2(width, height);
	}

	private void SetVisible(bool visible){
		_curtainsTop.gameObject.SetActive(visible);
		_curtainsBottom.gameObject.SetActive(visible);
		_catAnim.gameObject.SetActive(visible);
		if(visible)
		{
			_catAnim.PlayLoop();
		}
	}

	private IEnumerator SetVisibleAfter(bool visible, float delay){
		yield return new WaitForSeconds(delay);
		SetVisible(visible);
	}

	protected void Update(){
		// While the screen is covered and the cat is showing, its renderer fix-up is applied again
		// every frame.
		if(_isClosed && _catAnim.gameObject.activeInHierarchy)
		{
			_catAnim.rendererFixup.Fixup();
		}
	}

	protected override IEnumerator CloseRoutine(CatCurtainsParams curtainParams){
		var transitionComplete = false;
		SetVisible(true);

		// SetVisible has just switched the cat on, so it is switched off again when this close
		// should not show it.
		if (!curtainParams.showCatOnClose)
		{
            _catAnim.gameObject.SetActive(false);
		}

		// Each panel starts 50 units beyond its height from the centre; for 800-unit panels the
		// top starts at y = 850 and the bottom at y = -850.
		_curtainsTop.anchoredPosition = new Vector2(_curtainsTop.anchoredPosition.x, _curtainsTop.sizeDelta.y + 50);
		_curtainsBottom.anchoredPosition = new Vector2(_curtainsBottom.anchoredPosition.x, -_curtainsTop.sizeDelta.y  -50);

		var duration = 1.7f;
		// The move has two stages: a linear run over 80% of the way in 0.255 s, then an elastic
		// settle to 0 over 1.36 s. From 850, the linear stage ends at 170.
		_curtainsTop.DOAnchorPosY(_curtainsTop.anchoredPosition.y - _curtainsTop.anchoredPosition.y * 0.8f, duration * 0.15f).SetEase(Ease.Linear).OnComplete(()=>{
			transitionComplete = true;
			_curtainsTop.DOAnchorPosY(0, duration * 0.8f).SetEase(Ease.OutElastic);
		});
		_curtainsBottom.DOAnchorPosY(_curtainsBottom.anchoredPosition.y - _curtainsBottom.anchoredPosition.y * 0.8f, duration * 0.15f).SetEase(Ease.Linear).OnComplete(()=>{
			_curtainsBottom.DOAnchorPosY(0, duration * 0.8f).SetEase(Ease.OutElastic);
		});

		_sfx.PlayEffect(CatSFXRepo.EventSoundEffect.SceneTransition);

        // The routine resumes after the linear stage plus 0.51 s, so the caller continues while
        // the elastic settle is still playing.
        while(!transitionComplete)
        {
            yield return null;
        }


		yield return new WaitForSeconds(duration * 0.3f);
	}

	protected override IEnumerator OpenRoutine(CatCurtainsParams curtainParams){
		SetVisible(true);

		var duration = 0.5f;

		if (!curtainParams.showCatOnOpen && _catAnim.gameObject.activeInHierarchy)
		{
			var catHideDuration = 0.6f;

			var origScale = _catAnim.transform.localScale;
			// After the shrink, the cat's animation stops and its scale is restored, so the next
			// SetVisible(true) shows it at full size.
			_catAnim.transform.DOScale(0.0f, catHideDuration).SetEase(Ease.InBack).OnComplete(
				() =>
				{
					_catAnim.rendererFixup.Disable();
					_catAnim.anim.dbanimation.Stop();
					_catAnim.transform.localScale = origScale;
				});

			// Waiting 0.4 s of the 0.6 s shrink lets the curtains start parting while the cat is
			// still vanishing.
			yield return new WaitForSeconds(0.4f);
		}


		_curtainsTop.DOAnchorPosY(_curtainsTop.sizeDelta.y + 50, duration).SetEase(Ease.InSine);
		_curtainsBottom.DOAnchorPosY(-_curtainsTop.sizeDelta.y - 50, duration).SetEase(Ease.InSine);

		_sfx.PlayEffect(CatSFXRepo.EventSoundEffect.SceneTransition);

		// This routine ends as soon as the slide starts; the panels are switched off 0.5 s later,
		// when the slide finishes.
		StartCoroutine(SetVisibleAfter(false, duration));
	}

	protected override IEnumerator OnStartLoading(CatCurtainsParams curtainParams){
		if (curtainParams.showCatOnLoading && !_catAnim.gameObject.activeInHierarchy)
		{
		    var origScale = _catAnim.transform.localScale;

            // Zero scale is set before SetVisible(true), so the cat never shows a frame at full
            // size before it grows.
            _catAnim.transform.localScale = Vector3.zero;
            SetVisible(true);
            _catAnim.transform.DOScale(origScale, 0.6f).SetEase(Ease.OutBack);

		    yield return new WaitForSeconds(0.6f);
		}
	}
}
