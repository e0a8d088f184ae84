/*
 * Drives the star progress bar toward the next gift and the sequence that hands that gift out.
 * UpdateView reads the user's star info and current gift item, and it redraws the bar only while
 * idle. CheckGetGift runs when the show animation finishes and works out where the bar starts and
 * ends. SetState and Update then play the stages in turn: dim and highlight, fill, box animation,
 * then grant the awards and open the gift view. Star counts are reduced by pending delay infos.
 * The gift view's close event returns everything to Normal.
 */
using QuabeRex;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class MapUIGift : PropertyView<int>
{
    private MapUITask _mapUITask;
    public Text text;
    public Image image;
    private GiftListItem _item;

    /// <summary>
    /// Stages of the reward sequence; SetState sets up each stage once, and Update animates it from
    /// _stateTime.
    /// </summary>
    private enum State
    {
        Normal,
        HighlightingSlider,
        SliderMoving,
        GiftBoxShake,
        DelightSliderAndBg,
        ShowingReward
    }
    State _state;
    private UIElementEffect _uiElementEffect;
    private MapUIInfo _mapUIInfo;
    private StarInfo _starInfo;

    /// <summary>
    /// Bar fractions and matching star counts at the start and end of a fill, as parts of the
    /// gift's star cost.
    /// </summary>
    private float _curSlideValue;
    private int _curStarCount;
    private float _targetSlideVaule;
    private int _targetStarCount;

    /// <summary>
    /// Seconds since the last state change; SetState resets it to zero.
    /// </summary>
    private float _stateTime;

    public Canvas canvas;
    public Image grayImg;
    public Image progressImg;
    public Material highlightMat;
    public Material highlightMatGift;

    public RectTransform boxAnimationContainer;
    [HideInInspector]
    public RewardBoxConfig boxConfig;

    public Transform flowLight;

    public void Show()
    {
        _uiElementEffect.ShowAnim();

        // Drops the previous box instance before ResetBoxTrans creates a fresh one.
        if (boxAnimationContainer.transform.childCount > 0)
        {
            GameObject.Destroy(boxAnimationContainer.transform.GetChild(0).gameObject);
        }

        ResetBoxTrans();

        SetState(State.Normal);

        ClearDelayValues();
        // UI events stay enabled while a blocking cutscene runs or the bar is not yet full. A full
        // bar blocks them until ShowingReward enables them again.
        if (_item != null)
        {
            int targetStar = _item.star;
            int curStar = GetCurStarCount();
            if (CutsceneManager.Current.Has(CutsceneStartType.Block))
            {
                _mapUIInfo.SetUIEventState(true);
            }
            else
            {
                _mapUIInfo.SetUIEventState(curStar < targetStar);
            }
        }
        else
        {
            _mapUIInfo.SetUIEventState(true);
        }
    }

    public void Hide()
    {
        _uiElementEffect.HideAnim();
        SetState(State.Normal);
        boxConfig = null;
    }

    private void ActionFinishCallback(bool interrupt)
    {
        // The gift check runs only after an uninterrupted show animation, not after a hide.
        if (!interrupt)
        {
            if (_uiElementEffect.IsShowAction)
            {
                CheckGetGift();
            }
        }
    }

    private void CheckGetGift()
    {
        if (CutsceneManager.Current != null)
        {
            if (CutsceneManager.Current.Has(CutsceneStartType.Block))
            {
                return;
            }
        }

        if (_starInfo == null || _item == null)
        {
            return;
        }

        int targetStar = _item.star;

        // The fill starts at the current total minus the last completed task's star cost. Example:
        // cost 10, total 7, task cost 3 gives a fill from 4/10 to 7/10.
        _targetStarCount = _starInfo.ReduceCount;
        _curStarCount = _targetStarCount;
        if (!string.IsNullOrEmpty(_mapUITask.taskLastAndNewState.LastCompleteTask))
        {
            TaskItem item = TaskConfig.Current.GetItem(_mapUITask.taskLastAndNewState.LastCompleteTask);
            if (item != null)
            {
                _curStarCount = _targetStarCount - item.starCost;
                if (_curStarCount < 0)
                {
                    _curStarCount = 0;
                }
            }
        }

        if (_curStarCount < 0)
        {
            _curStarCount = 0;
        }

        // Capping keeps the target fraction at most 1.
        if (_targetStarCount > targetStar)
        {
            _targetStarCount = targetStar;
        }
        text.text = string.Format("{0}/{1}", _curStarCount, targetStar);

        _targetSlideVaule = _targetStarCount * 1.0f / targetStar;
        _curSlideValue = _curStarCount * 1.0f / targetStar;
        image.fillAmount = _curSlideValue;

        // A fill that reaches the cost goes through the highlight stage first, and a partial fill
        // just moves. A bar already full goes straight to the box stage; otherwise nothing
        // animates.
        if (_curStarCount < _targetStarCount)
        {
            if (_targetStarCount == targetStar)
            {
                SetState(State.HighlightingSlider);
            }
            else
            {
                SetState(State.SliderMoving);
            }
        }
        else if (_curStarCount >= targetStar)
        {
            SetState(State.GiftBoxShake);
        }
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }
    private void Awake()
    {
        _uiElementEffect = GetComponent<UIElementEffect>();
        _uiElementEffect.actionFinishCallback += ActionFinishCallback;
        _mapUIInfo = GetComponentInParent<MapUIInfo>();
        _mapUITask = GetComponentInParent<MapUITask>();
        UpdateView();
        // Any change to the user's star property redraws the bar through UpdateView.
        ModelBinder.BindProp(ModelPropKey.UserStar.ToString(), OnInfoChanged);
        EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", BoxClosed);

        canvas = GetComponent<Canvas>();
        canvas.sortingLayerName = "UI";
        canvas.sortingOrder = 2;
        // Sorting order 2 only applies while overrideSorting is on; HighlightingSlider turns it
        // on, and Normal and ShowingReward turn it off.
        canvas.overrideSorting = false;
        grayImg.gameObject.SetActive(false);
        grayImg.color = new Color(0, 0, 0, 0);

    }

    private void BoxClosed(RewardBoxSourceType type)
    {
        // Ignores gift view closes while this panel is inactive.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (type == RewardBoxSourceType.Gift)
        {
            SetState(State.Normal);
        }
    }

    private void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.UserStar.ToString(), OnInfoChanged);
        EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", BoxClosed);
    }

    private void Update()
    {
        _stateTime += Time.deltaTime;
        switch (_state)
        {
            case State.HighlightingSlider:
            {
                // Over 2 seconds the background dims to half alpha and the bar highlight ramps
                // from 0 to 1.
                float time = 2;
                float startValue = 0.5f;
                float p = _stateTime / time;
                p = Mathf.Clamp01(p);
                grayImg.color = new Color(0, 0, 0, startValue * p);
                highlightMat.SetFloat("_AdjustPercentage", p);
                // Clamp01 makes p exactly 1 once the time is up, so this comparison ends the
                // stage.
                if (p == 1)
                {
                    SetState(State.SliderMoving);
                }
                break;
            }
            case State.SliderMoving:
            {
                float time = 1;
                float p = _stateTime / time;
                p = Mathf.Clamp01(p);

                image.fillAmount = Mathf.Lerp(_curSlideValue, _targetSlideVaule, p);
                // The star text counts up with the bar. Going from 4 to 7, at p = 0.4 it reads 5,
                // since 4 + 3 × 0.4 = 5.2 truncates to 5.
                text.text = string.Format("{0}/{1}", (int)(_curStarCount + (_targetStarCount - _curStarCount) * p), _item.star);

                // The flow light slides diagonally, up to 115 units right and 115 down.
                flowLight.localPosition = new Vector3(115 * p, -115 * p, 0);

                // When this fill completes the gift, the highlight moves from the bar to the box
                // animation as the bar fills.
                if (_targetSlideVaule == 1)
                {
                    highlightMatGift.SetFloat("_AdjustPercentage", p);
                    highlightMat.SetFloat("_AdjustPercentage", 1 - p);
                }

                if (p == 1)
                {
                    if (_targetSlideVaule == 1)
                    {
                        SetState(State.GiftBoxShake);
                    }
                    else
                    {
                        SetState(State.DelightSliderAndBg);
                    }
                }

                break;
            }
            case State.DelightSliderAndBg:
                {
                    float time = 0.5f;
                    float startValue = 0f;
                    float p = _stateTime / time;
                    p = Mathf.Clamp01(p);
                    grayImg.color = new Color(0, 0, 0, startValue * (1 - p));
                    highlightMat.SetFloat("_AdjustPercentage", 1 - p);
                    if (p == 1)
                    {
                        SetState(State.Normal);
                    }
                    break;
                }
            case State.GiftBoxShake:
                {
                    // The box animation plays for one second before the reward stage starts.
                    if (_stateTime > 1)
                    {
                        SetState(State.ShowingReward);
                    }
                    break;
                }
            case State.ShowingReward:
                {
                    float time = 0.6f;
                    // A non-positive time means this stage has already finished; see the
                    // float.MinValue assignment below.
                    if (_stateTime > 0)
                    {
                        int targetStar = _item.star;
                        int curStar = GetCurStarCount();
                        // During the first 0.6 seconds the box image fades in, and the bar drains
                        // from full toward the stars left after paying for the gift.
                        if (_stateTime <= time)
                        {
                            float p = _stateTime / time;
                            p = Mathf.Clamp01(p);
                            highlightMatGift.SetFloat("_AdjustPercentage", 1 - p);

                            boxConfig.image.color = new Color(1, 1, 1, p);

                            float curP = 0;
                            if (curStar < targetStar)
                            {
                                curP = curStar * 1.0f / targetStar;
                                // With cost 10 and 3 stars left, at p = 0.5 the text reads 6/10
                                // (10 − 7 × 0.5 = 6.5, truncated) and the fill is 1 − 0.7 × 0.5 =
                                // 0.65.
                                text.text = string.Format("{0}/{1}", (int) (targetStar - (targetStar - curStar) * p), targetStar);
                                image.fillAmount = 1 - (1 - curP) * p;
                            }
                            else
                            {
                                curP = 1;
                                text.text = string.Format("{0}/{1}", targetStar, targetStar);
                                image.fillAmount = 1;
                            }
                        }
                        else
                        {
                            // Setting the time to float.MinValue keeps it negative after any
                            // deltaTime is added. The block above then stops running until
                            // SetState changes state, so the final values are written once.
                            _stateTime = float.MinValue;
                            if (curStar < targetStar)
                            {
                                text.text = string.Format("{0}/{1}", curStar, targetStar);
                                image.fillAmount = curStar * 1.0f / targetStar;
                            }
                            else
                            {
                                text.text = string.Format("{0}/{1}", targetStar, targetStar);
                                image.fillAmount = 1;
                            }
                        }
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// The current star total minus each pending delay info that has not yet passed its Check,
    /// floored at 0.
    /// </summary>
    private int GetCurStarCount()
    {
        if (_item == null)
        {
            return 0;
        }
        var count = _starInfo.ReduceCount;
        foreach (var delayInfo in DelayInfo)
        {
            if (!delayInfo.Check())
            {
                count -= delayInfo.Value;
            }
        }
        if (count < 0)
        {
            count = 0;
        }
        return count;
    }



    private void UpdateView()
    {
        _starInfo = GameManager.Instance.User.StarInfo;
        _item = GiftListConfig.Current.GetItem(_starInfo.GiftIndex);
        // Only idle states redraw, so a star change mid-sequence does not overwrite the animated
        // bar.
        if (_item != null && (_state == State.Normal || _state == State.DelightSliderAndBg))
        {
			int star = _item.star;
            int count = GetCurStarCount();
            text.text = string.Format("{0}/{1}", count, star);
			if (count < star) {
				image.fillAmount = count * 1.0f / star;
			} else {
				image.fillAmount = 1;
			}
        }
    }

    private void SetState(State s)
    {
        // Setting the current state again is ignored and does not restart its timer.
        if (_state == s)
        {
            return;
        }
        _state = s;
        _stateTime = 0;
        switch (_state)
        {
            case State.HighlightingSlider:
                canvas.overrideSorting = true;
                progressImg.material = highlightMat;
                highlightMat.SetFloat("_AdjustPercentage", 0);

                grayImg.gameObject.SetActive(true);
                grayImg.color = new Color(0, 0, 0, 0);

                break;
            case State.SliderMoving:
                flowLight.transform.parent.gameObject.SetActive(true);

                // Swaps the box image for its animation, posed at still1. The highlight material
                // starts at 0 so it can ramp during the fill.
                if (_targetSlideVaule == 1)
                {
                    boxConfig.ShowAnimation();
                    boxConfig.anim.startingAnimation = "still1";
                    boxConfig.anim.Update(0);
                    boxConfig.anim.material = highlightMatGift;
                    highlightMatGift.SetFloat("_AdjustPercentage", 0);
                }
                break;
            case State.Normal:
                // Undoes the bar highlight, the sorting override, the box animation and the flow
                // light from earlier stages.
                progressImg.material = null;
                canvas.overrideSorting = false;

                boxConfig.ShowImage();
                boxConfig.image.material = null;

                flowLight.transform.parent.gameObject.SetActive(false);
                break;
            case State.GiftBoxShake:
                flowLight.transform.parent.gameObject.SetActive(false);

                boxConfig.ShowAnimation();
                boxConfig.anim.Skeleton.PoseWithAnimation("still0", 0, true);
                boxConfig.anim.AnimationState.SetAnimation(0, "still0", true);

                break;
            case State.ShowingReward:
                // The gift is granted here: events are re-enabled and each award is applied to the
                // user. Diamond, energy and star awards also get a float.MaxValue delay info on
                // the matching user info view, which is passed to the gift view.
                _mapUIInfo.SetUIEventState(true);

                canvas.overrideSorting = false;

                grayImg.gameObject.SetActive(false);
                grayImg.color = new Color(0, 0, 0, 0);
                PropertyViewDelayInfo<int> coinView = null;
                PropertyViewDelayInfo<EnergyStruct> energyView = null;
                PropertyViewDelayInfo<int> starView = null;
                for (int i = 0; i < _item.awardItems.Count; i++)
                {
                    SystemAwardItem systemAwardItem = _item.awardItems[i];
                    GameManager.Instance.User.GetAward(systemAwardItem, TrackGotSource.TaskCompleteGift);
                    switch (systemAwardItem.type)
                    {
                        case SysteItemType.Diamond:
                            coinView = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, systemAwardItem.num, false);
                            break;
                        case SysteItemType.Energy:
                            // Energy and unlimited energy share energyView, so if both are awarded
                            // only the later delay info is passed on.
                            energyView = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(systemAwardItem.num, 0), false);
                            break;
                        case SysteItemType.UnlimitEnergy:
                            energyView = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, systemAwardItem.num), false);
                            break;
                        case SysteItemType.Star:
                            starView = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, systemAwardItem.num, false);
                            break;
                    }
                }

                PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_item.awardItems, boxConfig.transform, coinView, energyView, starView));
                // The gift's star cost is passed to the star info once the awards have been handed
                // out.
                _starInfo.GetGift(_item.star);

                // A fresh box replaces the one used in the sequence and starts fully transparent,
                // so ShowingReward can fade it in.
                ResetBoxTrans();

                boxConfig.ShowImage();
                boxConfig.image.color = new Color(1, 1, 1, 0);

                break;
            case State.DelightSliderAndBg:
                flowLight.transform.parent.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    private void ResetBoxTrans()
    {
        // Each call instantiates a new gift box under the container and points boxConfig at it;
        // Show destroys only the first child beforehand.
        var go = AssetUtility.InstantiatePrefab("UIRewardAnimation/Gift", true, true);
        RectTransform boxTrans = go.GetComponent<RectTransform>();
        boxTrans.SetParent(boxAnimationContainer);
        boxTrans.anchoredPosition3D = Vector3.zero;
        boxTrans.anchoredPosition = Vector2.zero;
        boxTrans.localRotation = Quaternion.identity;
        boxTrans.localScale = Vector3.one;

        boxConfig = go.GetComponent<RewardBoxConfig>();
    }
}
