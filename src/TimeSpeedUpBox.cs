/*
 * Popup that shows a building task's remaining build time and cash cost and lets the player finish
 * it early. Opening reads the building id from the animation data, loads the task state and
 * config, and renders through UpdateView, which Update repeats every frame while the task is still
 * in Build status. OnSpeedUp either finishes the task, sends the player to the diamond shop, or
 * closes; the close type it records decides in OnHideEffectDone whether the building's cutscene
 * plays.
 */
using System;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class TimeSpeedUpBox : PopupPanel, UICacheInfo
{
    public GameObject buildingView;
    public GameObject finishedView;
    public Text countDownText;
    public Text costText;
    public GameObject costTextFree;
    public Spine.Unity.SkeletonGraphic charactorIcon;

    private PopupPanelCloseType _closeType;
    private int _buildCost;
    private TaskItem _taskItem;
    private TaskInfo _taskInfo;
    private long _leftTime;
    [SerializeField]
    private AdsButtonBuildSpeedUp _adsButton;
    private bool _playHammerSound;

    public bool IsShow { get { return gameObject.activeSelf; } }
    public static TimeSpeedUpBox Current { get { return QuabeRex.SingleObject.Get<TimeSpeedUpBox>(); } }

    UIHolderType UICacheInfo.HolderType() { return UIHolderType.Box; }
    bool UICacheInfo.GlobalCache() { return false; }
    GameObject UICacheInfo.CacheGameObject() { return gameObject; }

    /// <summary>
    /// Escape closes the box and reports it handled, except while a tutorial is active, when the
    /// key is refused.
    /// </summary>
    public override bool CanEscape()
    {
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }
        return false;
    }

    protected override void Awake()
    {
        // When the UI cache does not accept this instance, base Awake is skipped.
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject<TimeSpeedUpBox>(this))
        {
            return;
        }
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        string buildingId = _popupPanelAnimInfo.data as string;
        // Resetting to Close keeps an earlier OK from replaying the build cutscene when the box is
        // reopened.
        _closeType = PopupPanelCloseType.Close;
        _taskInfo = MapManager.Current.User.GetTaskInfo(buildingId);
        _taskItem = TaskConfig.Current.GetItem(buildingId);
        _adsButton.taskInfo = _taskInfo;
        _adsButton.CheckVisibleAndSetActive(true);

        string iconName = _taskItem.buildIcon;
        charactorIcon.Skeleton.SetSkin(iconName); 
        charactorIcon.startingAnimation = "still";

        UpdateView();
        // The hammering sound replaces the default show sound only for icons whose name starts
        // with this prefix.
        _playHammerSound = iconName.StartsWith("C5");
        base.OnShowEffectStart();
    }

    protected override void PlayShowEffectSound()
    {
        if (_playHammerSound)
        {
            SoundManager.Instance.Hammering();
        }
        else
        {
            base.PlayShowEffectSound();
        }
    }

    protected override void OnHideEffectDone()
    {
        if (_closeType == PopupPanelCloseType.OK)
        {
            CutsceneManager.Current.Play(_taskItem.eBuildCutsceneId, CutsceneStartType.Task, true);
        }
        base.OnHideEffectDone();
    }

    public void OnSpeedUp()
    {
        if (IsShowOrHide())
        {
            return;
        }
        if (_taskInfo.Status == TaskStatus.Build)
        {
            UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
            if (_taskItem.buildFree)
            {
                _taskInfo.SetStatus(TaskStatus.Finish, true);
                HidePanel(PopupPanelCloseType.OK);
            }
            else if (_buildCost > user.Cash)
            {
                // Not enough cash: the diamond shop opens and this box hides with Goto, so no
                // cutscene follows.
                PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.SpeedUp, _taskInfo.Id, typeof(TimeSpeedUpBox)));
                PopupPanelManager.Current.HideTimeSpeedUpBox(this, PopupPanelCloseType.Goto);

            }
            else
            {
                // With a non-free task whose cost is 0, nothing happens and the box stays open.
                if (_buildCost > 0)
                {
                    user.ReduceCash(_buildCost, UseCashSourceType.BuildingSpeedUp, _taskInfo.Id);
                    _taskInfo.SetStatus(TaskStatus.Finish, true);
                    HidePanel(PopupPanelCloseType.OK);
                }
            }
        }
        else
        {
            OnClose();
        }
    }

    public void OnClose()
    {
        if (IsShowOrHide())
        {
            return;
        }

        HidePanel(PopupPanelCloseType.Close);
    }

    private void HidePanel(PopupPanelCloseType type)
    {
        _closeType = type;
        PopupPanelManager.Current.HideTimeSpeedUpBox(this, _closeType);
    }

    private void UpdateView()
    {
        // Remaining time is start time plus build time minus now, in the timestamp's units; for
        // start 1000, build 600 and now 1300 it is 300.
        _leftTime = _taskInfo.SBuildTime + _taskItem.buildTime - TimeUtil.GetUTCTimestamp(true);

        // Free tasks keep the building view even after the time runs out, with the ads button
        // hidden.
        if (_leftTime > 0 || _taskItem.buildFree)
        {
            buildingView.SetActive(true);
            finishedView.SetActive(false);

            if (_taskItem.buildFree)
            {
                costTextFree.SetActive(true);
                costText.gameObject.SetActive(false);
                _adsButton.gameObject.SetActive(false);
            }
            else
            {
                costTextFree.SetActive(false);
                costText.gameObject.SetActive(true);
                _buildCost = CommonConfig.GetBuildTimeCost(_leftTime);
                costText.text = _buildCost.ToString();
            }

            // Negative remainders are shown as 0.
            countDownText.text = StringUtil.FormatTime(Math.Max(0, (int)_leftTime));
        }
        else
        {
            buildingView.SetActive(false);
            finishedView.SetActive(true);
            _adsButton.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (_taskInfo != null && _taskInfo.Status == TaskStatus.Build)
        {
            UpdateView();
        }
    }
}
