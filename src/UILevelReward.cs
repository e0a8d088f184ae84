/*
 * After a level win, shows a popup that plays a Spine reward intro and displays the coin reward,
 * with an optional video-ad doubling. On a click it flies a star and coins to the top bar and then
 * returns to the map. The static Show stores the top bar's delay infos and hides the level UI.
 * OnShowEffectStart picks the normal or bonus animation and resets state, and OnAnimComplete moves
 * the In state to Still. OnClick then moves Still to Out and launches the flights, and Update
 * counts time in the Out states before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;

public class UILevelReward : PopupPanel
{
    /// <summary>
    /// Sets the star flight time: 0.7 plus 0.3 gives 1.0 s.
    /// </summary>
    private float changeNumberTotalTime = 0.7f;
    public Text LabelCoinReward;
    private SkeletonGraphic starAwardSpine;
    public SkeletonGraphic starAwardSpine1;
    public SkeletonGraphic starAwardSpine2;
    private UIRewardState curState;
    public Text continueWord;
    public SkeletonAnimation starFlySpine;
    private int curCash;
    private int nextCash;
    /// <summary>
    /// Accumulates only while curState is ScreenOut or ScreenOutBonus.
    /// </summary>
    private float delayTime;
    private float goldFlyTime;
    private bool starIsFlying = false;
    /// <summary>
    /// Stays true until Update has played the star-arrival animation; in ScreenOut the return to
    /// the map waits for it to turn false.
    /// </summary>
    private bool starIsArrived = true;
    private int coinReward;
    public Transform starFlyCtlPoint1;
    public Transform starFlyCtlPoint2;
    public GameObject flyStarObj;

    [SerializeField]
    private AdsButtonColdDownDoubleLevelWinCoins _adsButton;//双倍奖励

    //加倍金币
    private bool _coinCountIsGrowing = false;

    private int _coinsCoinsCountBeforeGrow;
    private int _targetCoinsCount;
    private double _coinGrowingBeginTime;
    private double _coinGrowingTotalTime = 0.8f;//金币增长的时间（动画时间）

    /// <summary>
    /// Static because Show sets them before the panel instance exists; the instance reads them
    /// later.
    /// </summary>
    private static PropertyViewDelayInfo<int> _starDelayInfo;
    private static PropertyViewDelayInfo<int> _goldDelayInfo;

    //视频加倍金币
    private PropertyViewDelayInfo<int> _goldDelayInfoAds = null;

    /// <summary>
    /// Example: a reward of 20 with multiplier 1 gives a target of 40. The extra 20 is credited to
    /// cash at once, and a delay info of 20 with an endless delay holds it back from the top-bar
    /// view until StartGoldFly swaps it out. Update counts the label from 20 to 40 over 0.8 s, and
    /// coinReward becomes 40 so the coin flight carries the full total.
    /// </summary>
    public void DoubleCoins()
    {
        _coinCountIsGrowing = true;
        _coinGrowingBeginTime = Timmer.localTimeStamp;
        _coinsCoinsCountBeforeGrow = LevelTopBar.Current.CoinReward;// 之前的金币数
        _targetCoinsCount = (int)(_coinsCoinsCountBeforeGrow * (1f + VideoAdsConfig.Current.levelWinCoinsTimes));

        nextCash += _targetCoinsCount - _coinsCoinsCountBeforeGrow;//Text.text
        coinReward = _targetCoinsCount; //更改文本text
        QuabeRex.Singleton<GameManager>.Instance.User.AddCash(_targetCoinsCount - LevelTopBar.Current.CoinReward, TrackGotSource.VideoAds);//加数据
        _goldDelayInfoAds = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, _targetCoinsCount - LevelTopBar.Current.CoinReward, true);//改动画
    }

    public static void Show(PropertyViewDelayInfo<int> starDelayInfo, PropertyViewDelayInfo<int> goldDelayInfo)
    {
        _starDelayInfo = starDelayInfo;
        _goldDelayInfo = goldDelayInfo;

        PopupPanelAnimInfo anim = new PopupPanelAnimInfo();
        anim.popupPanelType = typeof(UILevelReward);
        anim.url = "Popup/StarAwards";
        PopupPanelManager.Current.ShowBox(anim, null);
        // The top bar, board and settings bar stay hidden while the popup is up.
        LevelTopBar.Current.gameObject.SetActive(false);
        LevelController.Current.board.gameObject.SetActive(false);
        SettingsBar.Current.gameObject.SetActive(false);
    }

    public void Hide()
    {
        _popupPanelAnimInfo.trackV3 = 0;//修正错误追踪，设置为输了
        HidePopupPanel(_popupPanelAnimInfo);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        starFlySpine.gameObject.SetActive(false);
        _adsButton.CheckVisibleAndSetActive(true);

        coinReward = LevelTopBar.Current.CoinReward;
        LabelCoinReward.text = coinReward.ToString();
        LabelCoinReward.gameObject.SetActive(false);

        continueWord.gameObject.SetActive(false);

        starIsArrived = true;
        _coinCountIsGrowing = false;
        starIsFlying = false;

        // Bonus levels use the second animation and the bonus states, which skip the star flight.
        if (QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus == BonusDataManager.Instance.BonusLevelStatus)
        {
            starAwardSpine = starAwardSpine2;
            curState = UIRewardState.ScreenInBonus;
        }
        else
        {
            starAwardSpine = starAwardSpine1;
        }

        // The animation skin is selected by the current language code.
        starAwardSpine.Skeleton.SetSkin(LangConfig.Current.CurrLangCode);

        // Removing the handler before adding it keeps a re-shown panel from handling each event
        // twice.
        starAwardSpine.AnimationState.Event -= ShowGoldValue;
        starAwardSpine.AnimationState.ClearTracks();
        starAwardSpine.AnimationState.Event += ShowGoldValue;
        starAwardSpine.AnimationState.SetAnimation(0, "reward_in", false);
        starAwardSpine.AnimationState.Complete += OnAnimComplete;
        curCash = QuabeRex.Singleton<GameManager>.Instance.User.Cash;
        nextCash = curCash + coinReward;
    }

    /// <summary>
    /// Any Spine event during the intro reveals the label; the event's name is not checked.
    /// </summary>
    public void ShowGoldValue(TrackEntry trackEntry, Spine.Event e)
    {
        LabelCoinReward.gameObject.SetActive(true);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // Clicks are accepted only once the show effect is done.
        EventTriggerListener.Get(this.gameObject).onClick += OnClick;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventTriggerListener.Get(this.gameObject).onClick -= OnClick;
        starAwardSpine.AnimationState.Complete -= OnAnimComplete;
    }

    public void OnClick(GameObject go)
    {
        // Only the Still states react, so clicks during the intro or the exit do nothing.
        switch (curState)
        {
            case UIRewardState.ScreenStill:
                continueWord.gameObject.SetActive(false);

                // Jumps the label to the doubled total instead of waiting for the count-up to
                // finish.
                if (_coinCountIsGrowing)//广告播放后被取消了动画正在多翻的状态
                {
                    LabelCoinReward.text = _targetCoinsCount.ToString();
                }

                _adsButton.FadeAway();

                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_out", false);
                StartStarFly();
                StartCoroutine(StartGoldFly());
                curState = UIRewardState.ScreenOut;
                break;
            case UIRewardState.ScreenStillBonus:
                continueWord.gameObject.SetActive(false);

                if (_coinCountIsGrowing)
                {
                    LabelCoinReward.text = _targetCoinsCount.ToString();
                }

                _adsButton.FadeAway();

                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_out", false);
                StartCoroutine(StartGoldFly());
                curState = UIRewardState.ScreenOutBonus;
                break;
        }
    }

    private void StartStarFly()
    {
        GameObject starFly = starFlySpine.gameObject;
        float starFlyTime = changeNumberTotalTime + 0.3f;
        starFly.SetActive(true);
        // With a 1.0 s flight, timeScale is 1.5, so the star animation runs at one and a half
        // times its normal speed.
        starFlySpine.timeScale = 1.5f / starFlyTime;
        StarFlyToTargetByAnimCurve(flyStarObj, starFlyTime);
    }

    /// <summary>
    /// Copies the tweened flyStarObj onto the star animation each frame; scale is multiplied by
    /// 100, so a tweened 0.4 becomes 40.
    /// </summary>
    private void LateUpdate()
    {
        if (starIsFlying)
        {
            starFlySpine.transform.localPosition = flyStarObj.transform.localPosition;
            starFlySpine.transform.localScale = flyStarObj.transform.localScale * 100;
            starFlySpine.transform.localRotation = flyStarObj.transform.localRotation;
        }
    }

    private void StarFlyToTargetByAnimCurve(GameObject obj, float time, bool scale = true )
    {
        starIsFlying = true;
        //game particle
        GameObject particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Star_flying_y");
        particle.transform.SetParent(obj.transform, false);

        //move && scale effect
        Transform effectHolder = Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect);
        // Reparented with its world position kept, so the control points and end point are
        // converted into the holder's local space.
        obj.transform.SetParent(effectHolder, true);

        MTBezierConfig bezierConfig = new MTBezierConfig();
        bezierConfig.ControlPoint1 = effectHolder.InverseTransformPoint(starFlyCtlPoint1.transform.position);
        bezierConfig.ControlPoint2 = effectHolder.InverseTransformPoint(starFlyCtlPoint2.transform.position);
        bezierConfig.EndPosition = UserInfo.Current.GetStarViewPos(effectHolder);

        // Moves along the curve and shrinks to 0.4 together, waits 0.2 s, then clears the flag and
        // returns the star and its particle to the pool.
        obj.gameObject.RunActions(new MTSpawn(new MTBezierTo(time, bezierConfig), new MTScaleTo(time, 0.4f)), new MTDelayTime(0.2f), new MTCallFunc(delegate
        {
            starIsFlying = false;
            ObjectPool.PoolDestroy(obj);
            ObjectPool.PoolDestroy(particle);
        }));
    }

    private IEnumerator StartGoldFly()
    {
        // Example without doubling: a reward of 23 gives four coins of 5, 5, 5 and 8 (5 plus the
        // remainder 3).
        int coinValue = 5;
        int lastCoinValue = 0;
        int goldNum = coinReward / coinValue;
        lastCoinValue = coinValue + coinReward % coinValue;
        // Once DoubleCoins has set a target, the coin count is divided by 1 plus the multiplier. A
        // reward of 40 with multiplier 1 gives 8, then 4 coins of 10, with the last coin taking
        // whatever the division leaves.
        if (_targetCoinsCount > 0 && goldNum > 0)
        {
            goldNum = Mathf.Max(1, (int)(goldNum / (1f + VideoAdsConfig.Current.levelWinCoinsTimes)));
            coinValue = coinReward / goldNum;
            lastCoinValue = coinReward - coinValue * (goldNum - 1);
        }
        //No gold forward
        if (goldNum == 0)
        {
            coinValue = 0;
            lastCoinValue = 0;
            goldNum = 4;//为了显示动效
        }

        Vector3 origin = LabelCoinReward.transform.parent.position;
        // Mirrors the label across its parent's x: parent at 0 and label at 50 give an origin x of
        // -50.
        origin.x = origin.x - (LabelCoinReward.transform.position.x - origin.x);//动画差距还原

        // The last coin leaves after (goldNum - 1) × 0.1 s; four coins give 1.1 s.
        goldFlyTime = 0.8f + (goldNum - 1) * 0.1f;
        //移除之前的数据
        UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfo);
        if (_goldDelayInfoAds != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfoAds);
        }


        for (int i = 0; i < goldNum; i++)
        {
            UserInfo.Current.goldPropertyView.AddDelayInfo(0.8f + i * 0.1f, i == goldNum - 1 ? lastCoinValue : coinValue);
        }
        // The label counts down as each coin leaves and reaches 0 with the last one.
        int remainReward = coinReward;
        for (int i = 0; i < goldNum; i++)
        {
            remainReward -= i == goldNum - 1 ? lastCoinValue : coinValue;
            LabelCoinReward.text = remainReward.ToString();
            GameObject gold = AssetUtility.InstantiatePrefab("Effects/Spine/Gold2");
            gold.transform.position = origin;

            GameObject particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_flying_y");
            particle.transform.SetParent(gold.transform, false);

            Vector2 disVec = UserInfo.Current.goldIcon.transform.position - origin;

            AnimCurveInfo info =new AnimCurveInfo(gold, disVec.x, disVec.y, 1f, 1f, 0.8f);
            info.endCallBack = () =>
            {
                UserInfo.Current.goldPropertyView.PlayArrivedAni();
                ObjectPool.PoolDestroy(gold);
                SoundManager.Instance.GainCoins();
            };
            AnimCurveManager.Current.CurveFlyTo(info, "GoldFlyCurve1");

            yield return new WaitForSeconds(0.1f);
        }
        LabelCoinReward.gameObject.SetActive(false);
    }

    public void OnAnimComplete(TrackEntry trackEntry)
    {
        // Fires on every completion, including each loop of reward_still; only the In states
        // advance, so those completions change nothing.
        switch (curState)
        {
            case UIRewardState.ScreenIn:
                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_still", true);
                continueWord.gameObject.SetActive(true);
                curState = UIRewardState.ScreenStill;
                break;
            case UIRewardState.ScreenInBonus:
                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_still", true);
                continueWord.gameObject.SetActive(true);
                curState = UIRewardState.ScreenStillBonus;
                break;
        }
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        if (showType == PopupPanelWayType.Normal)
            return PopupEffectType.NONE;
        return PopupEffectType.NONE;
    }

    public void Update()
    {
        if (_coinCountIsGrowing)
        {
            // Linear count-up: from 20 to 40, 0.4 s in shows 20 + 20 × 0.4 / 0.8 = 30; at 0.8 s it
            // settles on the target and stops.
            var playTime = Timmer.localTimeStamp - _coinGrowingBeginTime;
            LabelCoinReward.text = ((int)(_coinsCoinsCountBeforeGrow + (_targetCoinsCount - _coinsCoinsCountBeforeGrow) * playTime / _coinGrowingTotalTime)).ToString();
            if (playTime >= _coinGrowingTotalTime)
            {
                _coinCountIsGrowing = false;
                LabelCoinReward.text = _targetCoinsCount.ToString();
            }
        }

        //star飞, gold飞是同时间触发的, gold飞圆弧过度要1s, 所以到1.6s全显示完毕, 再1s跳UI
        if (curState == UIRewardState.ScreenOut)
        {
            delayTime += Time.deltaTime;
            // Leaves after the larger of the coin time plus 0.8 s and 1.6 s; four coins give 1.9
            // s. It leaves only after the star step below has run.
            if (delayTime > Mathf.Max(goldFlyTime + 0.8f, 1.6f) && !starIsArrived)
            {
                QuabeRex.Singleton<GameManager>.Instance.GotoMapScene();
                Hide();
            }
            else if (delayTime > 1f && starIsArrived)//立刻出现的星星会很违和， 延迟1秒
            {
                // One second in, drops the held star delay info and plays the star arrival once.
                if (_starDelayInfo != null)
                {
                    UserInfo.Current.starPropertyView.RemoveDelayInfo(_starDelayInfo);
                }
                UserInfo.Current.starPropertyView.PlayArrivedAni();
                starIsArrived = false;
            }
        }
        else if (curState == UIRewardState.ScreenOutBonus)
        {
            delayTime += Time.deltaTime;
            // Bonus exits use the same timing with no star step.
            if (delayTime > Mathf.Max(goldFlyTime + 0.8f, 1.6f))
            {
                QuabeRex.Singleton<GameManager>.Instance.GotoMapScene();
                Hide();
            }
        }
    }
}
