/*
 * Collects written feedback after a low star rating. On show it slides the input area to its end
 * position, and it focuses the field once the show effect is done. Confirm copies the text and
 * hides the box. If the text is non-empty, it also sends the next level number, the star count
 * left by EvaluationBox, the text and the last completed task to the game server. After the hide
 * effect finishes, a success alert follows.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;

public class RatingGameFeedbackBox : PopupPanel {

	[SerializeField] public InputField _input;
	[SerializeField] public Transform _endHolder;
	[SerializeField] public GameObject _inputContent;
	private MTActionState _action;

	private bool _tellUserSendSucc;

	/// <summary>
	/// Static so EvaluationBox.OnStarClick can set it before this box is opened.
	/// </summary>
	public static int ratingStars;

	protected override void OnShowEffectStart()
	{
		// The final callback clears _action, so it is non-null only while the move runs.
		_action = _inputContent.RunActions(
			new MTMoveTo(0.3f, _endHolder.localPosition, false),
			new MTCallFunc(() => { _action = null; })
		);
		base.OnShowEffectStart();
		Tracker.Instance.TrackEvaluation(TrackEvaluationAction.VisitEvaluationBox);
	}

	/// <summary>
	/// Re-activates the input field every frame it is unfocused, for as long as the coroutine runs.
	/// </summary>
	IEnumerator CheckFocused()
	{
		while (true)
		{
			if (!_input.isFocused)
			{
				_input.ActivateInputField();
			}
			yield return null;
		}
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		OnClose();
		return true;
	}

	public void OnClose() {
		PopupPanelManager.Current.HideRatingGameFeedbackBox(this);
	}

	protected override void OnShowEffectDone ()
	{
		base.OnShowEffectDone ();
		_input.ActivateInputField ();
	}

	public void OnConfirm() {
		// The text is copied before OnClose hides the box.
		string backup = _input.text;
		OnClose ();
		if (!string.IsNullOrEmpty (backup)) {
			// Sends CurrMaxLevel + 1 as the level; e.g. a max level of 12 sends 13.
			GameServerHelper.Instance.Rating (GameManager.Instance.User.CurrMaxLevel + 1, ratingStars, backup, GameManager.Instance.User.taskLastAndNewState.lastCompleteTaskNotNull);
			_tellUserSendSucc = true;
		}
	}
	protected override void OnHideEffectDone ()
	{
		base.OnHideEffectDone();
		// The alert waits until the hide effect is done so it does not appear over this box.
		if (_tellUserSendSucc) {
			_tellUserSendSucc = false;
			string msg = LangConfig.Current.GetLangByKey("Rating.ratingsendSucc");
			AlertInfo info = new AlertInfo();
			info.content = msg;
			PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_RatingSendSucc, info, AlertType.OK);
		}
	}
}
