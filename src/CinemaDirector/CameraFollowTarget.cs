/*
 * Cutscene spring event that points the map camera at a transform item's target, either following
 * it smoothly or ending at once, and releases the follow when the event ends. _camera is only
 * fetched from MapManager in OnTrigger, so OnEnd relies on a trigger having happened first.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("Utility", "Camera Follow Target",CutsceneItemGenre.GlobalItem)]
	public class CameraFollowTarget : CinemaGlobalSpringEvent
	{
		enum Mode
		{
			Smooth,
			Instant,
		}

		[SerializeField]
		TransformItem item;

		[SerializeField]
		Mode _mode;

		MapCamera _camera = null;

		[SerializeField]
		float _speed = 10.0f;

		public Transform Target
		{
            get { return item.Item; }
            set { item.Item = value; }
		}

		public override void Initialize()
		{
			base.Initialize ();
			item.Init(Cutscene);
		}


		public override void SetDefaults()
		{
			base.SetDefaults();
			WillPause = false;
		}

		protected override void OnTrigger()
		{
			_camera = MapManager.Current.mapCamera;
			if(Target == null)
			{
				End();
			}
			else if(_mode == Mode.Instant)
			{
				End();
			}
			else
			{
				// Smooth mode passes End to the camera as the callback argument, so the camera's
				// follow call is what closes this event.
				_camera.FollowTarget(Target,_speed,End);
			}
		}

		protected override void OnEnd()
		{
			_camera.FollowTarget(Target,-1,null);
		}

		protected override void OnReverse ()
		{	
		}

        void Awake()
        {
            if (item == null)
            {
                item = gameObject.AddComponent<TransformItem>();
            }

            try
            {
                Initialize();
            }
            catch { }
        }
	}
}
