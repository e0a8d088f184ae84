/*
 * Shows a map marker for a building task in Build status, with a countdown while construction runs
 * and a finished view once it ends. Awake hooks clicks and subscribes to overlay,
 * environment-status, user-task and camera-zoom events; OnDestroy removes the same four. Every one
 * of these except zoom funnels into UpdateActive. That method hides the marker during a non-Normal
 * environment status or an open box overlay, and otherwise shows it only for a configured task in
 * Build status. A click opens the speed-up box or, when the timer is done, finishes the task and
 * plays its build cutscene.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.UI;
using QuabeRex.Utils;
using UnityEngine.UI;

public class MapBuildingInfoObject : MonoBehaviour
{
	public string id;		// 建筑物 id
	public GameObject finished;	// 建造完成显示
	public GameObject building;	// 正在建造显示
	public static float minScale = 1.0f;
	public static float maxScale = 2.0f;

	private void Awake ()
	{
		// The id comes from the object name and overrides any inspector value, so names must match
		// task ids.
		id = gameObject.name;
		EventTriggerListener etl = EventTriggerListener.Get (gameObject);
		etl.onClick += OnClick;
		EventManager.RegisterEvent (UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
		EventManager.RegisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
		// Evaluated at once so the marker starts in the right state before any event arrives.
		UpdateActive();
	}
	
	private void Update ()
	{
		// The countdown text is refreshed every frame only while the building view is visible.
		if (building.activeSelf) {
			UpdateView ();
		}
	}

	private void OnDestroy ()
	{
		EventManager.UnregisterEvent (UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
		EventManager.UnregisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
	}

	public void OnOrthographicUpdate ()
	{
		// Scale grows linearly with the camera's zoom percent; with the defaults 1 and 2, a
		// percent of 0.5 gives a scale of 1.5.
		transform.localScale = Vector3.one * ((maxScale - minScale) * MapManager.Current.mapCamera.CurrOrthographicSizePercent () + minScale);
	}

	public void OnHopEnvStatusChanged (HopEnvStatus status)
	{
		UpdateActive ();
	}

	public void OnUIBoxOverlayInfoChangedEvent ()
	{
		UpdateActive ();
	}

	public void OnUserTaskChanged (object value)
	{
		UpdateActive ();
	}

	private void UpdateActive ()
	{
		// The environment status and overlay checks come first, so the task data is read only when
		// the marker could show.
		if (HopEnvController.Current.Status != HopEnvStatus.Normal || UIBoxOverlay.HasBox ()) {
			gameObject.SetActive (false);
		} else {
			TaskInfo info = MapManager.Current.User.GetTaskInfo (id);
			TaskItem item = TaskConfig.Current.GetItem (id);
			if (item != null && info.Status == TaskStatus.Build) {
				gameObject.SetActive (true);
				UpdateView ();
			} else {
				gameObject.SetActive (false);
			}
		}
	}

	private void UpdateView ()
	{
		TaskInfo info = MapManager.Current.User.GetTaskInfo (id);
		TaskItem item = TaskConfig.Current.GetItem (id);
		if (item != null && info.Status == TaskStatus.Build) {
			// Remaining seconds are start plus duration minus now; for example start 1000,
			// duration 300 and now 1250 leave 50.
			long time = info.SBuildTime + item.buildTime - TimeUtil.GetUTCTimestamp ();
			// buildFree keeps the building view, and its speed-up click, even after the timer runs
			// out.
			building.SetActive (time > 0 || item.buildFree);
			finished.SetActive (!building.gameObject.activeSelf);
			if (building.activeSelf) {
				// A negative remainder is shown as 0.
				building.GetComponentInChildren<Text> ().text = StringUtil.FormatTime (System.Math.Max (0, (int)time));
			}
		}
	}

	private void OnClick (GameObject obj)
	{
		// Clicks are ignored while a blocking cutscene runs.
		if (CutsceneManager.Current != null && CutsceneManager.Current.Has (CutsceneStartType.Block)) {
			return;
		}

		// Clicks act only on the player's own map.
		if (MapManager.Current.IsSelfMap ()) {
			if (building.activeSelf) { // 加速
				PopupPanelManager.Current.ShowTimeSpeedUpBox (id, PopupPanelWayType.Normal, null);
			} else { // build
				TaskInfo info = MapManager.Current.User.GetTaskInfo (id);
				// The task is set to Finish before its build cutscene is played.
				info.SetStatus (TaskStatus.Finish);
				CutsceneManager.Current.Play (TaskConfig.Current.GetItem (id).eBuildCutsceneId, CutsceneStartType.Task, true);
			}
		}
	}

}
