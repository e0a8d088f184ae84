/*
 * Shows one map area under the map manager's transform, as either its unlocked prefab or its
 * locked prefab. LoadResource uses the unlocked view when the area is active for the user and its
 * asset is cached or has no missing downloads. Otherwise it keeps a locked view that carries a
 * download indicator. Once the area is unlocked, the locked view is destroyed and its assets
 * unloaded. IsUnlock only reports whether an unlocked view exists, and CashGameObject hands that
 * view to the game manager's cache, where LoadResource looks first.
 */
using UnityEngine;

public class MapArea : MonoBehaviour {
    private AreaItem _item;
    private GameObject _lockView;
    private UIRotateLoading _lockUIRotateLoading;
    private GameObject _unlockView;
    private MapManager _mapManager;

    public void Init(AreaItem item, MapManager mapManager)
    {
        _item = item;
        _mapManager = mapManager;
        
        LoadResource();
    }

    public void CashGameObject()
    {
        if (IsUnlock)
        {
            QuabeRex.Singleton<GameManager>.Instance.AddCashObject(_item.UnlockResourcePath(), _unlockView);
        }
    }

    public bool IsActive
    {
        get
        {
            return _item.IsActive(_mapManager.User);
        }
    }

    public bool IsUnlock
    {
        get
        {
            return _unlockView != null;
        }
    }

    public void LoadResource()
    {
        //已加载完成
        if (_unlockView != null)
        {
            return;
        }

        if (this.IsActive)
        {
            string path = _item.UnlockResourcePath();
            // A cached instance is tried before instantiating. Instantiation happens only when no
            // assets for the path are missing.
            _unlockView = QuabeRex.Singleton<GameManager>.Instance.GetCashObject(path);

            if (_unlockView == null && !QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(false, path))
            {
                _unlockView = AssetUtility.InstantiatePrefab(path, true, true);
            }

            if (_unlockView != null)
            {
                _unlockView.name = _item.UnlockResourceName();
                QuabeRex.Utils.TransformUtil.AddChild(this._mapManager.transform, _unlockView.transform);
            }
        }

        // Reached when the area is inactive or its unlocked asset could not be obtained. The
        // locked view is created once and then kept.
        if (_unlockView == null)
        {
            if (_lockView == null)
            {
                _lockView = AssetUtility.InstantiatePrefab(_item.LockResourcePath(), true, true);
                _lockView.name = _item.LockResourceName();

                this._lockUIRotateLoading = this._lockView.GetComponentInChildren<UIRotateLoading>();

                QuabeRex.Utils.TransformUtil.AddChild(this._mapManager.transform, _lockView.transform);
            }
        }
        else
        {
            if (_lockView != null)
            {
                _lockView.SetActive(false);
                // The locked view is deactivated and destroyed and its asset tag unloaded before
                // the reference is cleared, so a later call cannot reuse it.
                GameObject.Destroy(_lockView);
                QuabeRex.Singleton<AssetBundleManager>.Instance.UnloadAssetsByTag(_item.LockResourcePath());
                _lockView = null;
                this._lockUIRotateLoading = null;
            }
            
            // Reached only on the call that first obtains the unlocked view, since later calls
            // return at the top.
            _mapManager.LoadDataOfGameObject(_unlockView);
        }

        // The indicator is shown only while the area is active, so an inactive locked area hides
        // it.
        if (this._lockUIRotateLoading != null)
        {
            this._lockUIRotateLoading.gameObject.SetActive(this.IsActive);
            this._lockUIRotateLoading.UpdateView();
        }
    }
}
