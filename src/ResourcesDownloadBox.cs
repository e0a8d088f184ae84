/*
 * Popup that shows the progress of the missing-asset download. It subscribes to the download
 * events in Awake and removes the same handlers in OnDestroy. Progress events redraw the view,
 * completion closes the popup, and failure code 2 swaps to the storage warning. The start and
 * pause buttons only change GameManager's carrier-data permission and then redraw. The download
 * itself is driven elsewhere.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class ResourcesDownloadBox : PopupPanel
{
    public GameObject disconnectView;
    public GameObject downloadInfoView;
    public Text downloadSize;
    public ProgressBar downloadProgress;
    public GameObject downloadStartButton;
    public GameObject downloadPauseButton;

    protected override void Awake()
    {
        base.Awake();
        // Every event name and generic signature here must match its UnregisterEvent call, or the
        // handler stays registered after the popup is destroyed.
        EventManager.RegisterEvent(GameManager.ResourceDownloadStatusChange, UpdateView);
        EventManager
            .RegisterEvent<int>("AssetBundleManager.DownloadMissingAssetsFailed", OnFailed);
        EventManager
            .RegisterEvent<float, int>("AssetBundleManager.DownloadMissingAssetsProgress", OnProgress);
        EventManager
            .RegisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent(GameManager.ResourceDownloadStatusChange, UpdateView);
        EventManager.UnregisterEvent<int>("AssetBundleManager.DownloadMissingAssetsFailed", OnFailed);
        EventManager
            .UnregisterEvent<float, int>("AssetBundleManager.DownloadMissingAssetsProgress", OnProgress);
        EventManager
            .UnregisterEvent<bool>("AssetBundleManager.DownloadMissingAssetsComplete", OnComplete);
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        UpdateView();
        base.OnShowEffectStart();
    }

    private void OnProgress(float progress, int bytesTotal)
    {
        UpdateView(progress, bytesTotal);
    }

    private void OnComplete(bool value)
    {
        OnClose();
    }

    private void OnFailed(int error)
    {
        // Code 2 is handled as lack of storage: it shows that box and closes this one. Any other
        // code just redraws.
        if (error == 2)
        {
            PopupPanelManager.Current.ShowNotEnoughStorageBox();
            OnClose();
        }
        else
        {
            UpdateView();
        }
    }

    void UpdateView()
    {
        int bytesDownloaded = Singleton<AssetBundleManager>.Instance.GetMissingAssetsBytesDownloaded();
        int bytesTotal = Singleton<AssetBundleManager>.Instance.GetMissingAssetsBytesTotal(false);
        // When bytesTotal is 0, 0f/0f gives NaN. NaN fails the >= 1 test and takes the
        // partial-download branch.
        UpdateView((float) bytesDownloaded / (float) bytesTotal, bytesTotal);
    }

    void UpdateView(float progress, int bytesTotal)
    {
        if (Singleton<NetworkStatus>.Instance.IsConnectivity)
        {
            downloadInfoView.SetActive(true);
            disconnectView.SetActive(false);
        }
        else
        {
            disconnectView.SetActive(true);
            downloadInfoView.SetActive(false);

            // When offline, only the disconnect view shows, and the progress bar and size text
            // keep their last values.
            return;
        }

        downloadProgress.CurrValue = progress;
        // Bytes to megabytes: 5,242,880 / 1024 / 1024 = 5.0, shown as "5.0".
        float bytesToal = bytesTotal / 1024.0f / 1024.0f;

        // Both buttons are hidden first, so at most one of them is visible after the checks below.
        downloadStartButton.SetActive(false);
        downloadPauseButton.SetActive(false);

        if (progress >= 1.0f)
        {
            downloadSize.text = string.Format("{0}/{1}M", bytesToal.ToString("F1"), bytesToal.ToString("F1"));
        }
        else
        {
            // The downloaded size is derived from the fraction, not from a byte count: total 5.0
            // MB at progress 0.4 shows "2.0/5.0M".
            float bytesDownloaded = bytesToal * progress;
            downloadSize.text = string.Format("{0}/{1}M", bytesDownloaded.ToString("F1"), bytesToal.ToString("F1"));

            //if it's not downloading, showing downloadStart button
            //else if it's not on WiFi, showing pause button
            if (!Singleton<AssetBundleManager>.Instance.isDownloadingMissingAssets)
            {
                downloadStartButton.SetActive(true);
            }
            else if (Singleton<NetworkStatus>.Instance.ConnectType != NetworkStatusConnectType.Wifi)
            {
                downloadPauseButton.SetActive(true);
            }
        }
    }

    public override bool CanEscape()
    {
        // When the base class allows escape, the popup closes itself and reports the escape as
        // handled.
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();

        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideResourcesDownloadBox(this);
    }

    public void OnStart()
    {
        // Enables carrier-data downloading only if the total missing bytes are below the free disk
        // space; otherwise it shows the storage warning and leaves the flag alone.
        if (Singleton<AssetBundleManager>.Instance.GetMissingAssetsBytesTotal(false) < NativeUtil.GetFreeDiskSpace())
        {
            Singleton<GameManager>.Instance.CanDownloadAtCarrierData = true;
            UpdateView();
        }
        else
        {
            PopupPanelManager.Current.ShowNotEnoughStorageBox();
        }
    }

    public void OnPause()
    {
        // Pausing only withdraws the carrier-data permission; the redraw then reflects whatever
        // download state AssetBundleManager reports.
        Singleton<GameManager>.Instance.CanDownloadAtCarrierData = false;
        UpdateView();
    }
}
