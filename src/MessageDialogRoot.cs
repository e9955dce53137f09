/*
 * A hidden dialog that RunDialog fills with a title, a message and button labels. While it waits
 * on the caller's task, it holds the back button. Yes and No complete that task with true or
 * false. Back cancels it only when the dialog is cancellable.
 */
using System.Collections;
using Shared.Scripts;
using Shared.Scripts.Utils;
using TMPro;
using UnityEngine;
using Zenject;

/// <summary>
/// The message dialog that DialogService spawns: a title, a message, and Yes and No buttons, or one
/// OK button when no labels are given.
/// </summary>
public class MessageDialogRoot : SceneDialogRoot
{
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private LocalisationService _localisation;

	[SerializeField]
	private UIBanner _title;
	[SerializeField]
	private TextMeshProUGUI _message;
	[SerializeField]
	private TextMeshProUGUI _yesLabel;
	[SerializeField]
	private GameObject _noButton;
	[SerializeField]
	private TextMeshProUGUI _noLabel;

	private AsyncTask<bool> _result;
	private bool _cancellable;

	public void Awake()
	{
		gameObject.SetActive(false);
	}

	public IEnumerator RunDialog(AsyncTask<bool> result, string title, string message, string yes, string no, bool cancellable)
	{
		gameObject.SetActive(true);
		_result = result;
		_cancellable = cancellable;
		_title.SetText(title);
		_message.text = message;
		// A null yes label falls back to the localised OK text, and a null no label hides the No
		// button, which gives the one-button form.
		_yesLabel.text = yes ?? _localisation.GetText("ui_common_ok");
		_noLabel.text = no;
		_noButton.SetActive(no != null);
		_backBtnMgr.Push(Back);
		// The wait ends only when Yes, No or a cancelling Back settles the task, and Pop then
		// removes the same Back that was pushed.
		yield return result;
		_backBtnMgr.Pop(Back);
	}

	public void Yes()
	{
		_result.Complete(true);
	}

	public void No()
	{
		_result.Complete(false);
	}

	private void Back()
	{
		if (_cancellable)
		{
			_result.Cancel();
		}
	}
}
