/*
 * Shows either a spinning loading view or a finished view, depending on whether asset bundles are
 * still missing. It refreshes when the download-complete event fires. Clicking it opens the
 * download progress box while loading, or asks to reload the map scene once downloads are done.
 * The event registration made in Awake is undone in OnDestroy.
 */
using UnityEngine;

public class UIRotateLoading : MonoBehaviour
{
    public GameObject loadingView;
    public GameObject finishedView;

    public Vector3 loadingRotateSpeed = new Vector3(0, 0, 360);

	void Awake () { 
        UpdateView();
        QuabeRex.EventManager.RegisterEvent<bool>(
            "AssetBundleManager.DownloadMissingAssetsComplete",
            OnComplete);

        EventTriggerListener.Get(gameObject).onClick += OnClick;
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<bool>(
            "AssetBundleManager.DownloadMissingAssetsComplete",
            OnComplete);
    }

    private void OnComplete(bool value)
    {
        UpdateView();
    }

    /// <summary>
    /// Exactly one of the two views is active after each call.
    /// </summary>
    public void UpdateView()
    {
        if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(false))
        {
            loadingView.SetActive(true);
            finishedView.SetActive(false);
        }
        else
        {
            loadingView.SetActive(false);
            finishedView.SetActive(true);
        }
    }

    void OnClick(GameObject go)
    {
        //如果我们文件组进行下载,则呈现下载进度弹板;如果未下载,则呈现下载完成后,重启引导弹板
        if (this.loadingView.activeSelf)
        {
            PopupPanelManager.Current.ShowResourcesDownloadBox();
        }
        else
        {
            QuabeRex.Singleton<GameManager>.Instance.ReloadingMapSceneWithAlert(
                PopupPanelType.Alert_DownloadFinishReloadMapScene,
                LangConfig.Current.GetLangByKey("ab.notice.reloadmap")
            );
        }    
    }

    void Update()
    {
        if(this.loadingView.activeSelf)
        {
            // Rotates by the negated speed scaled by frame time. With the default (0, 0, 360),
            // that is one full turn per second about the negative z direction.
            this.loadingView.transform.Rotate(-Time.deltaTime * this.loadingRotateSpeed);
        }
    }
}
