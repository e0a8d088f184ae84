/*
 * Runs the out-of-moves popup that offers extra moves for cash or for a rewarded video. Each time
 * it starts showing, it reads the level's failure count to pick an AddMovesData. It then fills in
 * the price, move count, booster awards and level targets, slides the content down and starts a
 * ten-second label countdown. Either purchase path reports the choice to LevelController, animates
 * the moves onto the top bar and hides the popup with an OK close type, and the confirmed flag
 * blocks any second action. When the hide slide finishes, LevelController is told with the same
 * AddMovesData, however the popup was closed.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using QuabeRex;
using Facebook.Unity;

public class AddFiveStep : PopupPanel
{
    public Text moneyCostLabel;
    public Text LabelCountdown;

    public Require[] Requires;
    private AddMovesData addMovesData;
    public GameObject Add5Info;
    public GameObject Add5Icon;
    public SkeletonGraphic CatSpine;


    /// <summary>
    /// Slide curves for showing and hiding. They are built once in InitCurve and started by setting
    /// isExecute in the effect-start hooks.
    /// </summary>
    private CurveTemplate slideDown, slideUp;
    private float extraY;// 减去的距离

    /// <summary>
    /// Set after either purchase path succeeds. OnClose, OnAdd5Moves and OnAdd5MovesAds all return
    /// early once it is true, so moves cannot be paid for or granted twice.
    /// </summary>
    private bool confirmed;

    private void InitCurve()
    {
        //计算例如iphone X的 长宽比带来的 顶部安全距离
        extraY = Camera.main.orthographicSize * 100 + 670;

        // Both curves move by extraY; for example, an orthographic size of 5 gives 5 * 100 + 670 =
        // 1170. Hiding takes 0.6 s and showing takes 0.85 s.
        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.6f;

        slideDown.info.distanceY = extraY;
        slideUp.info.distanceY = extraY;
        //设置目标和回调
        slideDown.target = mainContent;
        slideUp.target = mainContent;
        // Reaching the end of each curve is what calls OnShowEffectDone or OnHideEffectDone, so
        // the countdown and the LevelController hide notice wait for the slide to finish.
        slideDown.endCallBack = () => { OnShowEffectDone(); };
        slideUp.endCallBack = () => { OnHideEffectDone(); };
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        // Returns DIY for every way type, which leaves the slide curves as the show and hide
        // effect.
        return PopupEffectType.DIY;
    }

    protected override void PlayShowEffectSound() {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound() {
        SoundManager.Instance.PopupWindowUp();
    }

    protected override void Awake()
    {

        InitCurve();
        base.Awake();
    }

    protected override void OnShowEffectStart()
    {
        // Refreshed on each show, before the slide starts. UpdateFailedTime sets addMovesData,
        // which the purchase handlers and OnHideEffectDone read later.
        UpdateRequires();
        UpdateFailedTime();
        slideDown.isExecute = true;

        SoundManager.Instance.StopBGMusic();
        base.OnShowEffectStart();

        // A default mix of 0 makes still_1 start without blending from the previous animation.
        // still_2 is queued to loop once still_1 ends.
        CatSpine.AnimationState.Data.DefaultMix = 0;
        CatSpine.AnimationState.SetAnimation(0, "still_1", false);
        CatSpine.AnimationState.AddAnimation(0,"still_2",true,0);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        SoundManager.Instance.PlayAdd5MovesBGM();
        // A new Countdown coroutine starts on each show, and only after the slide-down has ended.
        StartCoroutine(Countdown());
    }

    protected override void OnHideEffectStart()
    {
        slideUp.isExecute = true;
        base.OnHideEffectStart();
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        // Runs for every hide, whether the popup was closed or confirmed, and passes the data
        // picked when the popup was shown.
        LevelController.Current.OnAddFiveLevelHide(addMovesData);
    }

    public override bool CanEscape()
    {
        var res = base.CanEscape();
        if (!res)
        {
            return false;
        }
        // Returns true whenever the base allows escape, even if OnClose then returns early because
        // the panel is animating or already confirmed.
        OnClose();
        return true;
    }

    public void OnClose()
    {
        if (IsShowOrHide() || confirmed)
        {
            return;
        }
        
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
    }

    public void OnAdd5Moves()
    {
        if (IsShowOrHide() || confirmed)
        {
            return;
        }
        
        var cost = addMovesData.Cost;
        var currentCash = GameManager.Instance.User.Cash;
        //余额不足
        if(cost > currentCash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.AddFiveStep, null, null));
            return;
        }
        GameManager.Instance.User.ReduceCash(cost, UseCashSourceType.AddFiveMoves);
        SoundManager.Instance.AddFiveStep();
        SoundManager.Instance.PlayLevelContinue();

        PlayAdd5Animation();
        confirmed = true;
    }
    
    public void OnAdd5MovesAds()
    {
        if (IsShowOrHide() || confirmed)
        {
            return;
        }

        SoundManager.Instance.AddFiveStep();
        SoundManager.Instance.PlayLevelContinue();
        PlayAdd5Animation();
        confirmed = true;
    }

    private void PlayAdd5Animation()
    {
        // LevelController is told first. Then the top-bar step label is set to 0 before the fly-in
        // animation starts from the icon's world position, and finally the popup hides with an OK
        // close type.
        LevelController.Current.OnConfirmAddFive(addMovesData);  
        LevelTopBar.Current.StepLeftLabel.text = "0";
        LevelTopBar.Current.PlayAdd5Animation(Add5Icon.transform.position);
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.OK);
    }

    /// <summary>
    /// Shows 10 down to 0, one value per second of scaled time, and then ends. It only updates the
    /// label and takes no action when it reaches 0.
    /// </summary>
    IEnumerator Countdown()
    {
        int t = 10;
        WaitForSeconds second = new WaitForSeconds(1);
        while(t >= 0)
        {
            LabelCountdown.text = "" + t;
            yield return second;
            t --;
        }
    }

    public void UpdateRequires()
    {
        // Requires must hold at least as many entries as the level has targets. Slots past the
        // target count are hidden.
        var targets = LevelController.Current.level.targets;
        for(int i = 0;i < targets.Count; ++i){
            Requires[i].gameObject.SetActive(true);
            Requires[i].InitView(RequireType.LevelAddFive, targets[i]);
        }
        for(int j = targets.Count;j < Requires.Length; ++ j)
            Requires[j].gameObject.SetActive(false);
    }

    private void UpdateFailedTime()
    {
        var failedTimes = LevelController.Current.levelLog.failedCount;
        // The level's failure count is the only input used to choose the offer.
        addMovesData = AddMovesConfig.Instance.GetAddMovesData(failedTimes);
        moneyCostLabel.text = string.Format("{0}", addMovesData.Cost);

        Text addNum = Add5Icon.GetComponentInChildren<Text>();
        addNum.text = "+" + addMovesData.AddMove;

        float width = 0;
        GameObject item = Add5Info.transform.Find("AwardItem").gameObject;
        GameObject al = Add5Info.transform.Find("PlusText").gameObject;
        // With no booster entries, the plus sign and award item are hidden and width stays 0, so
        // Add5Info is centred at x = 0.
        if (addMovesData.AddBoosters.Length == 0)
        {
            al.SetActive(false);
            item.SetActive(false);
        }
        else
        {
            // first records whether the template AwardItem has been used. The first award with a
            // non-zero num fills the template itself, and later ones are clones placed under the
            // same parent. Awards with num 0 are skipped.
            bool first = false;
            for (int i = 0;i < addMovesData.AddBoosters.Length; i ++)
            {
                var award = addMovesData.AddBoosters[i];
                if (award.num == 0)
                {
                    continue;
                }

                GameObject go = null;
                if (first)
                {
                    go = GameObject.Instantiate(item,item.transform.parent);
                }
                else
                {
                    go = item;
                    first = true;
                }
                Image img = go.transform.Find("Content/Image").GetComponent<Image>();
                img.sprite = AssetUtility.CreateSystemItem(award.type,award.subType);
                img.SetNativeSize();

                // A count of 1 hides the number. Larger counts show as X plus the count, for
                // example X3.
                if (award.num == 1)
                {
                    go.transform.Find("Content/num").gameObject.SetActive(false);
                }
                else
                {
                    Text num = go.transform.Find("Content/num").GetComponent<Text>();
                    num.text = "X" + award.num;
                }
            }
            // Width is the plus-text width plus one item width per booster entry. With a 40-wide
            // plus text, 100-wide items and 2 entries it is 240, so Add5Info is shifted to x =
            // -120 to centre the row.
            width += al.GetComponent<RectTransform>().sizeDelta.x;
            float curWidth = item.GetComponent<RectTransform>().sizeDelta.x ;
            width += (curWidth * addMovesData.AddBoosters.Length);
        }

        RectTransform rt = Add5Info.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(-width/2,rt.anchoredPosition.y);
    }
}
