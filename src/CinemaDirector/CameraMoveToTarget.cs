/*
 * Cutscene action that moves the map camera to CameraLocalPos: Trigger starts a move lasting
 * Duration in Smooth mode or stops straight away in Instant mode, and End repeats the move with
 * immediately set.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Utility", "Camera MoveTo Target",CutsceneItemGenre.GlobalItem)]
	public class CameraMoveToTarget : CinemaGlobalAction
	{
		enum Mode
		{
			Smooth,
			Instant,
		}

		public Transform Target;
		
		public Vector3 CameraLocalPos;

		[SerializeField]
		Mode _mode;

		MapCamera _camera = null;

		Vector3 initPos;

		public override void Initialize()
		{
			base.Initialize ();
			_camera = MapManager.Current.mapCamera;
		}

		public override void Trigger()
		{
			initPos = UnityEngine.Camera.main.transform.localPosition;
			if(_mode == Mode.Instant)
			{
				Stop();
			}
			else
			{
				MoveTo(false);
			}
		}

		public override void End()
		{
			MoveTo(true);
		}

		void MoveTo(bool immediately)
		{
			// A time of -1 is what this class passes for an immediate move; otherwise the action's
			// Duration, 0.5 by default, is used.
			float time = immediately ? -1.0f : Duration;
			_camera.MoveToLocalPosition(CameraLocalPos,time);
		}

		public override void SetDefaults()
		{
			base.SetDefaults();
			Duration = 0.5f;
		}
	}
}
