/*
 * Controls the heart, gold and star widgets of the user bar. A widget shows when a pending delay
 * entry on its property view needs it or when the current display request asks for it. Requests
 * form a stack: Show pushes, or moves an existing request to the top, Hide removes, and the top
 * one wins, falling back to the SetBase value when the stack is empty. UpdateActive merges these,
 * plays show or hide animations only on changes, sets the plus buttons and then refreshes the
 * numbers. Awake registers the instance in the UIManager cache, and Current looks it up there.
 */
using QuabeRex;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserInfo : MonoBehaviour, UICacheInfo
{
    public UIElementEffect heartView;
    public GameObject heartPlusView;
    public UIElementEffect goldView;
    public GoldPropertyView goldPropertyView;
    public GameObject goldPlusView;
    public UIElementEffect starView;
    public StarPropertyView starPropertyView;
    public EnergyPropertyView energyPropertyView;

    public Text heartNum;
    public Text heartCoolDown;

    /// <summary>
    /// Built from pending delay entries; PropertyInfoChanged writes only its three show flags.
    /// </summary>
    private UserInfoParams _propertyParams = new UserInfoParams(false, false, false, false, false);
    private UserInfoParams _baseParams;
    private bool _currShowHeart = false;
    private bool _currShowGold = false;
    private bool _currShowStar = false;

    private List<UserInfoParams> _paramses = new List<UserInfoParams>();

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return this.gameObject;
    }

    /// <summary>
    /// Null when no UIManager exists.
    /// </summary>
    public static UserInfo Current
    {
        get
        {
            if (QuabeRex.Singleton<UIManager>.Instance != null)
            {
                return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<UserInfo>();
            }
            return null;
        }
    }

    public bool IsActive
    {
        // True only when at least one widget is shown and a user is loaded; UpdateView does
        // nothing otherwise.
        get { return (_currShowHeart || _currShowGold || _currShowStar) && Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.User != null; }
    }

    public void Reset()
    {
        // Widgets can stay visible after this while delay entries are still pending.
        _baseParams = null;
        _paramses.Clear();
        this.UpdateActive();
    }

    public void SetBase(UserInfoParams value)
    {
        // Setting the same value again skips the refresh.
        if (_baseParams != value)
        {
            _baseParams = value;
            this.UpdateActive();
        }
    }

    public void Show(UserInfoParams value)
    {
        // Removing first moves a repeated request to the top instead of adding it twice.
        _paramses.Remove(value);
        _paramses.Add(value);
        this.UpdateActive();
    }

    public void Hide(UserInfoParams value)
    {
        // Refreshes only when the request was present.
        if (_paramses.Remove(value))
        {
            this.UpdateActive();
        }
    }

    public void OnHeartPlusClick()
    {
        // Taps are ignored while the plus button is hidden.
        if (this.heartPlusView.activeSelf)
        {
            PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(null), PopupPanelWayType.Normal);
        }
    }

    public void OnGoldPlusClick()
    {
        if (this.goldPlusView.activeSelf)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.UserBar, null, null));
        }
    }

    private void Awake()
    {
        // When the cache refuses this instance, it is left without any event wiring.
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<UserInfo>(this))
        {
            return;
        }
        this.starPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        this.energyPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        this.goldPropertyView.onDelayInfoChanged += PropertyInfoChanged;
        this.heartView.actionFinishCallback += HeartButtonActionFinishCallback;
        this.goldView.actionFinishCallback += GoldButtonActionFinishCallback;
        this.UpdateActive();
    }

    private void PropertyInfoChanged()
    {
        // HasDelayInfo ignores entries with an unknown delay, so these flags follow only entries
        // with a timed delay.
        _propertyParams.showHeart = this.energyPropertyView.HasDelayInfo;
        _propertyParams.showGold = this.goldPropertyView.HasDelayInfo;
        _propertyParams.showStar = this.starPropertyView.HasDelayInfo;
        this.UpdateActive();
    }

    private void HeartButtonActionFinishCallback(bool interrupt)
    {
        // After an uninterrupted show animation, whether the widget can be tapped follows its plus
        // button.
        if (!interrupt && this.heartView.IsShowAction)
        {
            this.heartView.SetSelectable(this.heartPlusView.activeSelf);
        }
    }

    private void GoldButtonActionFinishCallback(bool interrupt)
    {
        if (!interrupt && this.goldView.IsShowAction)
        {
            this.goldView.SetSelectable(this.goldPlusView.activeSelf);
        }
    }

    public void OnInfoChanged(object changeValue)
    {
        this.UpdateView();
    }

    private void UpdateActive()
    {
        bool lastShowHeart = _currShowHeart;
        bool lastShowGold = _currShowGold;
        bool lastShowStar = _currShowStar;
        // The top request wins over the base. For example, if the base shows gold with its plus
        // and Show(p) asks only for the heart, the gold widget hides unless gold is still pending.
        // Plus buttons then come only from p.
        UserInfoParams paramse = _paramses.Count > 0 ? _paramses[_paramses.Count - 1] : _baseParams;
        _currShowHeart = _propertyParams.showHeart;
        _currShowGold = _propertyParams.showGold;
        _currShowStar = _propertyParams.showStar;
        bool showHeartPlus = false;
        bool showGoldPlus = false;
        if (paramse != null)
        {
            _currShowHeart = _currShowHeart || paramse.showHeart;
            _currShowGold = _currShowGold || paramse.showGold;
            _currShowStar = _currShowStar || paramse.showStar;
            showHeartPlus = paramse.showHeartPlus;
            showGoldPlus = paramse.showGoldPlus;
        }
        // Plus buttons follow the request alone, never the delay entries.
        this.heartPlusView.gameObject.SetActive(showHeartPlus);
        // Animations play only on a change of visibility; a widget that stays visible only updates
        // whether it can be tapped.
        if (lastShowHeart != _currShowHeart)
        {
            if (_currShowHeart)
            {
                this.heartView.ShowAnim();
            }
            else
            {
                this.heartView.HideAnim();
            }
        }
        else if (_currShowHeart)
        {
            this.heartView.SetSelectable(showHeartPlus);
        }
        this.goldPlusView.gameObject.SetActive(showGoldPlus);
        if (lastShowGold != _currShowGold)
        {
            if (_currShowGold)
            {
                this.goldView.ShowAnim();
            }
            else
            {
                this.goldView.HideAnim();
            }
        }
        else if (_currShowGold)
        {
            this.goldView.SetSelectable(showGoldPlus);
        }
        // The star has no plus button, so only its visibility is handled.
        if (lastShowStar != _currShowStar)
        {
            if (_currShowStar)
            {
                this.starView.ShowAnim();
            }
            else
            {
                this.starView.HideAnim();
            }
        }
        this.UpdateView();
    }

    private void UpdateView()
    {
        if (!this.IsActive)
        {
            return;
        }
        this.energyPropertyView.UpdateView();
        this.goldPropertyView.UpdateView();
        this.starPropertyView.UpdateView();
    }

    public Vector3 GetStarViewPos(Transform relativeTo = null)
    {
        return GetViewPos(starIcon, relativeTo);
    }

    public Vector3 GetGoldViewPos(Transform relativeTo = null)
    {
        return GetViewPos(goldIcon, relativeTo);
    }

    public Vector3 GetEnergyViewPos(Transform relativeTo = null)
    {
        return GetViewPos(energyIcon, relativeTo);
    }

    public Vector3 GetUnlimitedEnergyViewPos(Transform relativeTo = null)
    {
        return GetViewPos(unlimitedEnergyIcon, relativeTo);
    }

    public Vector3 GetViewPos(GameObject view, Transform relativeTo = null)
    {
        // Returns zero when the icon is null; otherwise its world position, converted into the
        // local space of relativeTo when one is given.
        Vector3 viewPos = new Vector3(0, 0);
        GameObject viewObj = view;
        if (viewObj != null)
        {
            viewPos = viewObj.transform.position;
        }
        if (relativeTo != null)
        {
            viewPos = relativeTo.InverseTransformPoint(viewPos);
        }
        return viewPos;
    }

    public GameObject starIcon;
    public GameObject goldIcon;
    public GameObject energyIcon;
    public GameObject unlimitedEnergyIcon;

    /// <summary>
    /// time is in seconds and is shown in the largest fitting unit. 90000 gives "1d", or 1 with the
    /// localized word for day; 125 gives "02:05".
    /// </summary>
    public static string FormatUnlimitedTime(int time, bool simple = false)
    {
        //以”天“为单位
        if (time >= 86400)
        {
            // Math.Round rounds halves to even, so 129600 s (1.5 days) shows 2 and 216000 s (2.5
            // days) also shows 2.
            int dayNum = (int)Math.Round(time / 86400.0d);

            if (simple)
            {
                return dayNum + "d";
            }
            string dayStr;
            if (dayNum > 1)
            {
                dayStr = LangConfig.Current.GetLangByKey("timeDisplay.days");
            }
            else
            {
                dayStr = LangConfig.Current.GetLangByKey("timeDisplay.day");
            }
            return dayNum + " " + dayStr;
        }

        //以”小时“为单位
        if (time >= 3600)
        {
            // 5400 s is 1.5 hours, which rounds to 2, so the plural word is used.
            int hourNum = (int)Math.Round(time / 3600.0d);

            if (simple)
            {
                return hourNum + "h";
            }
            string hourStr
                ;
            if (hourNum > 1)
            {
                hourStr = LangConfig.Current.GetLangByKey("timeDisplay.hours");
            }
            else
            {
                hourStr = LangConfig.Current.GetLangByKey("timeDisplay.hour");
            }
            return hourNum + " " + hourStr;
        }

        //以”分钟：秒“为单位
        {
            string formatTime = string.Empty;
            int minuteNum = 0;
            int secondNum = 0;
            if (time >= 60)
            {
                // Integer division already drops the remainder, leaving whole minutes; time keeps
                // the leftover seconds, so 125 gives 2 and 5.
                minuteNum = (int)Math.Floor((double)(time / 60));
                time = (int)Math.Floor((double)(time % 60));
            }
            secondNum = time;
            // Values under 10 get a leading zero. Below 3600 s the minutes stay at most 59, so the
            // result always has the mm:ss form, such as "59:59" for 3599.
            if (minuteNum > 9)
            {
                formatTime += minuteNum + ":";
            }
            else
            {
                formatTime += "0" + minuteNum + ":";
            }
            if (secondNum > 9)
            {
                formatTime += secondNum;
            }
            else
            {
                formatTime += "0" + secondNum;
            }
            return formatTime;
        }
    }
}
