/*
 * Runs the map button for missing downloadable assets. It is visible only while AssetBundleManager
 * reports missing assets. A connected or disconnected indicator shows whether a download is
 * running. It refreshes in Awake, on download status changes, and on download failure or
 * completion events, whose payloads are ignored.
 */
using QuabeRex;
using UnityEngine;

public class HopUIDownloadStatusBoxEntry : MapButtonEntry
{
	public GameObject connectStatus;
	public GameObject disconnectStatus;
    protected override void Awake()
    {
		base.Awake ();
        EventManager.RegisterEvent(GameManager.ResourceDownloadStatusChange, UpdateView);
        // These event names are plain strings. They must match the sender's names exactly and are
        // repeated in OnDestroy for unregistering.
        EventManager.RegisterEvent<int>("AssetBundleManager.DownloadMissingAssetsFailed",OnFailed);
        EventManager.RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);

        UpdateView();
        
    }

    public override void OnClick()
    {
        base.OnClick();
        PopupPanelManager.Current.ShowResourcesDownloadBox();
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(GameManager.ResourceDownloadStatusChange, UpdateView);
        EventManager.UnregisterEvent<int>("AssetBundleManager.DownloadMissingAssetsFailed",OnFailed);
        EventManager.UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);
    }

    void UpdateView()
    {
        if (AssetBundleManager.Instance.HasMissingAssets(false))
        {
            Show();
        }
        else
        {
            Hide();
        }
		// The indicator is updated even when the button is hidden, so it is already correct the
		// next time the button shows.
		if(AssetBundleManager.Instance.isDownloadingMissingAssets){
			connectStatus.SetActive(true);
			disconnectStatus.SetActive(false);
		}else{
			connectStatus.SetActive(false);
			disconnectStatus.SetActive(true);
		}
    }

    void OnComplete(bool value)
    {
        UpdateView();
    }

    void OnFailed(int error)
    {
        UpdateView();
    }

}
