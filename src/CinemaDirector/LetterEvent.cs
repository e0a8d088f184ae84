/*
 * Cutscene event that runs the base UI trigger, then shows the current Letter panel with the
 * assigned Spine skeleton.
 */
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;

using UnityEngine;
using UnityEngine.UI;

namespace CinemaDirector {

	[CutsceneItem("UI", "Letter", CutsceneItemGenre.GlobalItem)]
	public class LetterEvent : UIEvent<Letter> {
		public SkeletonAnimation spine;

        protected override void OnTrigger () {
			base.OnTrigger ();
			Letter.Current.Show (spine);
		}
	}
}
