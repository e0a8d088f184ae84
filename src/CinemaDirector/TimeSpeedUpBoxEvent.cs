/*
 * Cutscene event that works only in play mode. When triggered while the cutscene is playing, it
 * pauses the cutscene and shows the time speed-up box for MapBuildInfoId. Once the box has been
 * shown, the callback subscribes ResumeCutscene to the box's hide-done event. Reverse and Stop
 * close the box, and Skip closes it only if it is showing.
 */
using UnityEngine;
using CinemaDirector;

namespace CinemaDirector 
{
	[CutsceneItem("UI", "Time Speed Up Box", CutsceneItemGenre.GlobalItem)]
	public class TimeSpeedUpBoxEvent : CinemaGlobalEvent 
	{
		[Tooltip("ID of MapBuildInfo")]
		public string MapBuildInfoId;

		public override void Trigger()
		{
			if(!Application.isPlaying)
				return;

			// In any state other than Playing, the trigger does nothing: no pause and no box.
			if(this.Cutscene.State == Cutscene.CutsceneState.Playing)
			{
				this.Cutscene.Pause();
				PopupPanelManager.Current.ShowTimeSpeedUpBox(MapBuildInfoId, PopupPanelWayType.Normal, delegate{
					TimeSpeedUpBox.Current.OnHideDone += ResumeCutscene;
				});
			}
		}

		public override void Reverse()
		{
			if(!Application.isPlaying)
				return;

			base.Reverse();

			HideTimeSpeedUpBox();
		}
		
		public override void Stop()
		{
			if(!Application.isPlaying)
				return;

			base.Stop();

			HideTimeSpeedUpBox();
		}

		public override void Skip()
		{
			base.Skip();

			if(TimeSpeedUpBox.Current.IsShow)
			{
				HideTimeSpeedUpBox();
			}
		}

		void ResumeCutscene()
		{
			this.Cutscene.Resume();
			// Removes itself, so a later showing of the box does not resume this cutscene again.
			TimeSpeedUpBox.Current.OnHideDone -= ResumeCutscene;
		}

		void HideTimeSpeedUpBox()
		{
			PopupPanelManager.Current.HideTimeSpeedUpBox(TimeSpeedUpBox.Current,  PopupPanelCloseType.Close);
		}


	}
}
