/*
 * A cutscene global event that, when triggered, opens the start box for the bonus level or the
 * user's current level, then ends once that box has finished hiding.
 */
using UnityEngine;

namespace CinemaDirector
{
    [CutsceneItem("UI", "Level Start", CutsceneItemGenre.GlobalItem)]
	public class LevelStartEvent : CinemaGlobalSpringEvent 
	{
		public override void SetDefaults()
		{
		    base.SetDefaults();
		    // This event cannot be skipped.
		    skippable = false;
        }

        protected override void OnTrigger()
        {
            int level = -1;
            if (BonusDataManager.Instance.isBonus)
            {
                level = BonusDataManager.Instance.GetBonusLevel();
            }
            else
            {
                level = (int)QuabeRex.Singleton<GameManager>.Instance.User.LevelStatus.Level;
            }

            PopupPanelManager.Current.ShowStartBox(level, PopupPanelWayType.Normal, ShowStartBoxReason.fromMapButton, () =>
            {
                // The hide listener is attached only after the start box has been shown.
                LevelStart.Current.OnHideDone += EndAndRemoveListener;
            }
           );
        }

        protected override void OnEnd()
		{
		}

		protected override void OnReverse()
		{

		}

        private void EndAndRemoveListener()
        {
            End();
            // Unsubscribing stops later hides of the start box from calling End on this event
            // again.
            LevelStart.Current.OnHideDone -= EndAndRemoveListener;
        }

        
    }
}
