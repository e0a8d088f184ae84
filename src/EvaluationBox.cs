/*
 * Runs the star-rating popup. Tapping a star lights that many toggles and stores the count in a
 * static field that the feedback box also reads. Input is then blocked for 0.8 s. After that, a
 * rating above three sends the player to the store. Any lower rating hides this box and opens the
 * written-feedback box, but only once this box's hide effect has finished. Closing by button or
 * escape records a quit event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using QuabeRex;

public class EvaluationBox : PopupPanel {
	
	[SerializeField]
	Toggle[] stars; 
	/// <summary>
	/// Set on a low rating. It is read and cleared in OnHideEffectDone, so the feedback box opens
	/// only after this box is fully hidden.
	/// </summary>
	private bool _showRatingGameFeedbackBox;
	
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		Tracker.Instance.TrackEvaluation(TrackEvaluationAction.VisitEvaluationBox);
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
		Tracker.Instance.TrackEvaluation(TrackEvaluationAction.QuitEvaluationBox);
		PopupPanelManager.Current.HideEvaluationBox(this);
	}

	public void OnConfirm() {
		Tracker.Instance.TrackEvaluation(TrackEvaluationAction.GoToEvaluationPage);
		PopupPanelManager.Current.HideEvaluationBox(this);
		GoToEvaluationPage();
		// Counts each trip to the store on the user's rating status.
		GameManager.Instance.User.RateStatus.Times ++;
	}

	void GoToEvaluationPage()
	{
		GameManager.Instance.GotoStore();
	}

	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone();
		if (_showRatingGameFeedbackBox)
		{
			_showRatingGameFeedbackBox = false;
			PopupPanelManager.Current.ShowRatingGameFeedbackBox();
		}
	}

	/// <summary>
	/// Example: index 3 switches stars 0, 1 and 2 on and stores 3, which later takes the feedback
	/// path because it is not above three.
	/// </summary>
	public void OnStarClick(int index) {
		for (int i = 0; i < index; i++) {
			stars [i].isOn = true;
		}
		RatingGameFeedbackBox.ratingStars = index;
		StartCoroutine (JumpOut ());
	}

	IEnumerator JumpOut() {
		// Clicks are blocked during the pause so that a second star tap cannot start another
		// JumpOut.
		mainContent.GetComponent<CanvasGroup> ().blocksRaycasts = false;
		yield return new WaitForSeconds (0.8f);
		mainContent.GetComponent<CanvasGroup> ().blocksRaycasts = true;
		if (RatingGameFeedbackBox.ratingStars > 3) {
			OnConfirm ();
		} else {
			PopupPanelManager.Current.HideEvaluationBox(this);
			_showRatingGameFeedbackBox = true;
		}
	}
}
