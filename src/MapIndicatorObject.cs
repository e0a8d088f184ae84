/*
 * Turns a map object's child views into one clickable indicator whose visible view depends on
 * whether the map is being visited or edited. Awake moves every existing child under a new Content
 * node, keyed by child name, adds fade effects and subscribes to activity, skin-edit and
 * camera-zoom events. OnActiveChanged picks the view and consults IsActive before showing it, and
 * OnClick then acts according to the picked view. The scale follows the camera's orthographic size
 * percent.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;

public class MapIndicatorObject : MonoBehaviour
{
    public static float minScale = 1f;
    public static float maxScale = 2f;
    public static string EditorView = "EditorView";
    public static string EditorIconView = "icon";
    public static string EditorNoticeView = "notice";
    public static string NoticeView = "NoticeView";
    public static string UnlockNoticeView = "UnlockNoticeView";
	
    public string id;

    private string _activeView = string.Empty;
    private MapCameraViewPoint _cameraViewPoint;
    private Dictionary<string, GameObject> _view = new Dictionary<string, GameObject>();


    void Awake()
    {
        // id is the object's name; it is matched against ids sent through the skin edit event and
        // used for every skin lookup.
        id = gameObject.name;

        EventTriggerListener event_listener = EventTriggerListener.Get(gameObject);
        event_listener.onClick += OnClick;

        int count = transform.childCount;
        // Children are collected before Content exists, so Content is never a view; two children
        // with the same name make Add throw.
        for (int i = 0; i < count; i++)
        {
            var child = transform.GetChild(i);
            _view.Add(child.name, child.gameObject);
        }

        var content = new GameObject("Content");
        var trans = content.transform;
        trans.SetParent(transform);
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.Euler(Vector3.zero);
        foreach (var item in _view)
        {
            // Views are moved under Content with their world positions kept.
            item.Value.transform.SetParent(trans, true);
        }

        _cameraViewPoint = gameObject.GetComponent<MapCameraViewPoint>();

        // The fade-in waits 0.4 seconds before starting.
        _UIElementEffect = gameObject.AddComponent<UIElementEffect>();
        _UIElementEffect.activeChange = true;
        UIElementEffectFadeInAction fadeinAction = gameObject.AddComponent<UIElementEffectFadeInAction>();
        fadeinAction.delayTime = 0.4f;
        _UIElementEffect.showAction = fadeinAction;
        _UIElementEffect.hideAction = gameObject.AddComponent<UIElementEffectFadeOutAction>();
        _UIElementEffect.TryDefaultSelectedAction();
        // The effect view is set inactive, so the indicator starts hidden until ShowAnim.
        _UIElementEffect.effectView.gameObject.SetActive(false);
		
		// Each registration here is matched by an unregister in OnDestroy, so the handlers are not
		// called on this object after it is destroyed.
		EventManager.RegisterEvent<bool>(MapUIVisit.ActiveUpdateEvent, OnActiveChanged);
		EventManager.RegisterEvent<bool>(MapUIEditer.ActiveUpdateEvent, OnActiveChanged);
        EventManager.RegisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.RegisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(MapUIVisit.ActiveUpdateEvent, OnActiveChanged);
        EventManager.UnregisterEvent<bool>(MapUIEditer.ActiveUpdateEvent, OnActiveChanged);
        EventManager.UnregisterEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
        EventManager.UnregisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
    }

    public void UpdateEditerSkin(string value)
    {
        // Only the indicator whose id matches the edited skin moves the camera to its view point;
        // any other id, including an empty one, is ignored.
        if (value == id)
        {
            MapManager.Current.mapCamera.ViewViewPoint(_cameraViewPoint);
        }
    }

    public void OnOrthographicUpdate()
    {
        // Linear interpolation between minScale and maxScale: with the defaults 1 and 2, a size
        // percent of 0.5 gives a scale of 1.5.
        float scale = (maxScale - minScale) * MapManager.Current.mapCamera.CurrOrthographicSizePercent() + minScale;
        transform.localScale = Vector3.one * scale;
    }
	
	private UIElementEffect _UIElementEffect;
	public void OnActiveChanged(bool active)
	{
		// The editor view is the default; in Visit status the unlock notice view is used when the
		// current skin has an item not unlocked by visiting, otherwise the notice view.
		_activeView = EditorView;
        if (HopEnvController.Current.Status == HopEnvStatus.Visit)
		{
            SkinItem item = SkinConfig.Current.GetItem(id, MapManager.Current.User.GetSkinStatus(id).CurrSkin);
            if (item != null && !item.unlockByVisit)
            {
                _activeView = UnlockNoticeView;
            }
            else
            {
                _activeView = NoticeView;
            }

		}
		
		// When IsActive is false, views and effects are left untouched, but _activeView has
		// already changed and OnClick will use it.
		if (!IsActive())
		{
			return;
		}
        foreach (var item in _view)
        {
            // Only the child whose name matches the chosen view stays enabled.
            item.Value.SetActive(item.Key == _activeView);
        }
        if (active)
		{
			_UIElementEffect.ShowAnim();
		} else
		{
			_UIElementEffect.HideAnim();
		}
	}

    public bool IsActive()
    {
        bool isActive = SkinConfig.Current.IsActive(id, MapManager.Current.User);
        if (isActive)
        {
            if (_activeView == NoticeView || _activeView == UnlockNoticeView)
            {
                // Notice views also need the user's notice flag for this skin to be set.
                isActive = MapManager.Current.User.IsNoticeSkin(id);
            }
			else if (_activeView == EditorView)
			{
                var status = MapManager.Current.User.GetSkinStatus(id);
				// The editor view stays allowed and switches its inner children: the notice child
				// when new skins exist, otherwise the icon child.
				string noticeView = status.HasNewSkins ? EditorNoticeView : EditorIconView;
				int count = _view[EditorView].transform.childCount;
				for (int i = 0; i < count; i++)
				{
					GameObject child = _view[EditorView].transform.GetChild(i).gameObject;
					child.SetActive(noticeView == child.name);
				}
			}
        }
        return isActive;
    }
	
    private void OnClick(GameObject obj)
	{
		// The editor view broadcasts this id as the skin to edit; the notice view reports the
		// found skin and hides; any other view, including the unlock notice, shows a localized
		// failure bubble and hides.
		if (_activeView == EditorView)
		{
			EventManager.ExecuteEvent<string>(SkinCustomizePanel.UpdateEditerSkinEvent, id);
		} else if (_activeView == NoticeView)
		{
			EventManager.ExecuteEvent<string>(MapUIVisit.FoundUnlockSkinEvent, id);
			_UIElementEffect.HideAnim();
		} else
		{
			NoticeBubble bubble = _UIElementEffect.effectView.gameObject.Bubble<NoticeBubble>();
			bubble.Speak(0f, LangConfig.Current.GetLangByKey("skin.got.failed.visit", null, null), true, false);
			_UIElementEffect.HideAnim();
		}
	}
}
