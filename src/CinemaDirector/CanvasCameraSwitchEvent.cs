using UnityEngine;
using CinemaDirector;

namespace CinemaDirector
{
/// <summary>
/// Switched the canvas camera
/// </summary>
[CutsceneItem("uGUI", "Switch Canvas Camera", CutsceneItemGenre.ActorItem)]
public class CanvasCameraSwitchEvent : CinemaActorEvent
{

	/// <summary>
	/// The camera to switch to.
	/// </summary>
	public Camera Camera;
	
	/// <summary>
	/// Camera the canvas used before Trigger; Reverse and Stop write it back. It stays null if
	/// Trigger never ran.
	/// </summary>
	private Camera initialCamera;
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Trigger (GameObject actor)
	{
		Canvas canvas = actor.GetComponent<Canvas>();
		if (actor != null && Camera != null && canvas != null)
		{
			// An overlay canvas does not use worldCamera, so it is left unchanged and only
			// Camera.main is recorded.
			if(canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				Debug.LogWarning("Current canvas render mode does not target a camera");
				initialCamera = Camera.main; //it should be the default main camera...this is a good guess
			}
			else
			{
				// Record the current camera before overwriting it so it can be restored.
				initialCamera = canvas.worldCamera;
				canvas.worldCamera = Camera;
			}
		}
	}
	
	/// <summary>
	/// Reverse this instance.
	/// </summary>
	public override void Reverse (GameObject actor)
	{
		Canvas canvas = actor.GetComponent<Canvas>();
		if (actor != null && Camera != null && canvas != null)
		{
			if(canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				Debug.LogWarning("Current canvas render mode does not target a camera");
			}
			else
			{
				canvas.worldCamera = initialCamera;
			}
		}
	}


	public override void Stop(GameObject actor)
	{
		Canvas canvas = actor.GetComponent<Canvas>();
		if (actor != null && canvas != null)
		{
			// Restores for any render mode, and does not require Camera to be set.
			canvas.worldCamera = initialCamera;
		}
	}

}
} // namespace CinemaDirector
