/*
 * Shows a white full-screen flash and then the room-complete popup at one point in a cutscene.
 * Trigger pauses the cutscene, resets the overlay and broadcasts the area key. Update then fades
 * the overlay's alpha along a curve. When the fade ends, a coroutine captures the rendered screen
 * into a texture and opens the room-complete box. The cutscene resumes only when that box's close
 * event reaches the handler registered just before it opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

namespace CinemaDirector{
	
	[CutsceneItem("UI", "RoomCompleteFacebookShare", CutsceneItemGenre.GlobalItem)]
	public class RoomCompleteShare : CinemaGlobalEvent {
		/// <summary>
		/// Event broadcast by Trigger, with areaNameKey as its string payload.
		/// </summary>
		public const string ROOM_COMPLETE_EVENT = "RoomCompleted";
		
		/// <summary>
		/// Update acts only in ShowingWhiteScreen. ShowingDailog is a waiting state that lasts
		/// until the popup's close event arrives.
		/// </summary>
		private enum State{
			None,
			ShowingWhiteScreen,
			ShowingDailog
		}
		
		[SerializeField]
		private string areaNameKey;
		
		
		[SerializeField]
		private AnimationCurve _whiteScreenFadeCurve;
		
		[SerializeField]
		private float _whiteScreenFadeTime = 1f;
		
		[SerializeField]
		private GUITexture _guiTexture;
		
		private State _state;
		private float _passedTime;

		/// <summary>
		/// Reuses a GUITexture already on the object or builds one. A built one is a hidden, fully
		/// transparent white 1x1 texture, stretched over the screen size as measured at Awake time.
		/// </summary>
		private void Awake(){
			
			_guiTexture = gameObject.GetComponent<GUITexture>();
			if(_guiTexture == null){
				_guiTexture = gameObject.AddComponent<GUITexture>();
				gameObject.transform.position = Vector3.zero;
				gameObject.transform.localScale = new Vector3(100, 100, 100);
				_guiTexture.texture = new Texture2D(1, 1);
				_guiTexture.enabled = false;
				_guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
				_guiTexture.color = new Color(1, 1, 1, 0);
			}
			
			if(_guiTexture.texture == null){
				_guiTexture.texture = new Texture2D(1, 1);
			}
		}
		
		
		/// <summary>
		/// The cutscene is paused first so it cannot advance during the flash. Alpha and timer are
		/// reset so that a repeated trigger restarts the fade from zero.
		/// </summary>
		public override void Trigger(){
			this.Cutscene.Pause();
			_guiTexture.color = new Color(1, 1, 1, 0);
			_guiTexture.enabled = true;
			
			_state= State.ShowingWhiteScreen;
			_passedTime = 0;
		
			if(!string.IsNullOrEmpty(areaNameKey)){
				EventManager.ExecuteEvent<string>(ROOM_COMPLETE_EVENT, areaNameKey);
			}
		}
		
		
		private void Update () {
			switch(_state){
			case State.ShowingWhiteScreen:
				
				_passedTime += Time.deltaTime;
				Color color = _guiTexture.color;
				// With a fade time of 1 and 0.5 s passed, the curve is sampled at 0.5. A fade time
				// of 0 gives a ratio of +infinity, so the fade ends on the first frame.
				float timeRatio = _passedTime/_whiteScreenFadeTime;
				color.a = _whiteScreenFadeCurve.Evaluate(timeRatio);
				_guiTexture.color = color;
				
				// The overlay is disabled in this frame, before the coroutine reads the screen at
				// end of frame.
				if(timeRatio >= 1){
					_guiTexture.color = new Color(1, 1, 1, 0);
					_state = State.ShowingDailog;
					_guiTexture.enabled = false;
					if(PopupPanelManager.Current != null){
						StartCoroutine(TakeScreenShot());
					}
				}
				break;
			case State.ShowingDailog:
				
				break;
			}
		}
		
		
		private void Quit()
		{
			this.Cutscene.Play();
		}
		
		public IEnumerator TakeScreenShot()
		{
			// ReadPixels reads the current render target, so it waits until the frame has finished
			// rendering.
			yield return new WaitForEndOfFrame();
			
			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			RoomCompeleteBox.screenShot = tex;
			// The close handler is registered before the box is shown, so a close is never missed.
			EventManager.RegisterEvent("ROOM_COMPELETE_BOX_COLOSED", RoomCompeleteBoxClosed);
			if(string.IsNullOrEmpty(areaNameKey))
				PopupPanelManager.Current.ShowRoomCompeleteBox(string.Empty);
			else
				PopupPanelManager.Current.ShowRoomCompeleteBox(LangConfig.Current.GetLangByKey(areaNameKey));
		}
		
		/// <summary>
		/// Unregisters itself so it runs once for each registration, then resumes the paused
		/// cutscene.
		/// </summary>
		private void RoomCompeleteBoxClosed()
		{
			EventManager.UnregisterEvent("ROOM_COMPELETE_BOX_COLOSED", RoomCompeleteBoxClosed);
			this.Cutscene.Play();
		}

	}
}
