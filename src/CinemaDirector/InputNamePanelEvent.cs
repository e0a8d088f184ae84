/*
 * Cutscene event that opens the name-entry popup for the configured object and keeps the event
 * running until that popup has finished hiding.
 */
using QuabeRex;
using UnityEngine;

namespace CinemaDirector {
	[CutsceneItem("UI", "Input Name Panel", CutsceneItemGenre.GlobalItem)]
	public class InputNamePanelEvent : CinemaGlobalSpringEvent {
		[SerializeField]
		private string _objectName = string.Empty;
		public override void SetDefaults () {
			base.SetDefaults ();
			skippable = false;
		}

		protected override void OnTrigger () {
			PopupPanelManager.Current.ShowInputNameBox (_objectName, () => {
				InputNameBox.Current.OnHideDone += EndAndRemoveListener;
			});
        }

		protected override void OnEnd () { }
        protected override void OnReverse () { }

		private void EndAndRemoveListener () {
			End ();
			// Unsubscribing here keeps later hides of the shared box from ending this event again.
			InputNameBox.Current.OnHideDone -= EndAndRemoveListener;
		}
    }
}
