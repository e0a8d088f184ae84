/*
 * Registers this canvas in UIManager's cache so the static instance getter can return it, then
 * starts it hidden. Show and Hide keep three things in step: the IsShowing flag, the object's
 * active state and the CanvasGroupFade animation. Every frame, the S key calls Show and the H key
 * calls Hide.
 */
using UnityEngine;
using QuabeRex;

public class ConnectingServerCanvas : MonoBehaviour, UICacheInfo {
    public static ConnectingServerCanvas instance {
        get {
            return UIManager.Instance.GetCacheGameObject<ConnectingServerCanvas>();
        }
    }

    private CanvasGroupFade _fade;
    private bool _isShowing = false;

    void Awake() {
        // If the cache refuses the registration, setup stops here: _fade stays unassigned and Hide
        // is not called.
        if (!UIManager.Instance.AddCacheGameObject<ConnectingServerCanvas>(this)) return;

        _fade = GetComponent<CanvasGroupFade>();

        Hide();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.S)) {
            Show();
        } else if (Input.GetKeyDown(KeyCode.H)) {
            Hide();
        }
    }

    #region UICacheInfo
    UIHolderType UICacheInfo.HolderType() {
        return UIHolderType.Info;
    }

    bool UICacheInfo.GlobalCache() {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject() {
        return gameObject;
    }

    #endregion

    public bool IsShowing {
        get {
            return _isShowing;
        }
    }

    public void Show() {
        _isShowing = true;
        
        gameObject.SetActive(true);
        _fade.FadeInAnim();
    }

    public void Hide() {
        _isShowing = false;
        
        gameObject.SetActive(false);
        _fade.FadeOutAnim();
    }
    
}
