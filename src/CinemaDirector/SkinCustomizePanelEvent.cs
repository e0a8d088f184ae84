/*
 * Cutscene event that opens the skin panel for its configured skin ID with cancel turned off. It
 * hides the black bar if that bar is showing. The event ends when the panel raises Hided.
 */
using System;
using CinemaDirector;
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("UI", "Skin Customize Panel", CutsceneItemGenre.GlobalItem)]
	public class SkinCustomizePanelEvent : CinemaGlobalSpringEvent
	{
		[SerializeField]
		private string skinID = string.Empty;

		public override void SetDefaults ()
		{
			base.SetDefaults ();
			skippable = false;
		}

		protected override void OnTrigger ()
		{
			ContentUIBase<SkinCustomizePanel>.Current.Show(skinID, false, SkinCustomizePanelEntry.Task);
			ContentUIBase<SkinCustomizePanel>.Current.Hided += End;

			if (ContentUIBase<BlackBar>.Current.IsShow) {
				ContentUIBase<BlackBar>.Current.Hide ();
			}
		}

		protected override void OnEnd ()
		{
		}

		protected override void OnReverse()
		{
		}

		private void End(System.Object sender, EventArgs e)
		{
			End();
			// Unsubscribing here stops later triggers from stacking handlers on the shared panel
			// instance.
			ContentUIBase<SkinCustomizePanel>.Current.Hided -= End;
		}
	}
}
