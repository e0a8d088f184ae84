/*
 * Popup that shows a reward box, opens it on tap, animates the award icons out of it, then flies
 * them away and closes. Data carries the awards, the box's RewardBoxConfig and optional delay
 * infos for the gold, energy and star property views. Close is a tap state machine driven by
 * clickIndex. The first tap plays the open animation, whose Spine events spawn the items. The
 * second tap, accepted only once the continue text shows, flies the items and hides the panel.
 * Later taps do nothing. When the box has a curve, the curve's end callback takes the first tap's
 * place.
 */
using UnityEngine;
using System.Collections;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex;

public class OpenGiftView : PopupPanel
{
    /// <summary>
    /// Event name raised from OnHideEffectDone after the box is destroyed.
    /// </summary>
    public const string OPEN_GIFT_VIEW_CLOSED = "OPEN_GIFT_VIEW_CLOSED";

    public class Data
    {
        public readonly List<SystemAwardItem> awards;
        public readonly RewardBoxConfig rewardBoxConfig;

        public readonly PropertyViewDelayInfo<int> delayInfoGold = null;
        public readonly PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy = null;
        public readonly PropertyViewDelayInfo<int> delayInfoStar = null;

        /// <summary>
        /// Wraps a box already in the scene; the RewardBoxConfig is read from the given container.
        /// </summary>
        public Data(List<SystemAwardItem> awards, Transform spineContainer, PropertyViewDelayInfo<int> delayInfoGold, PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy, PropertyViewDelayInfo<int> delayInfoStar)
        {
            this.awards = awards;
            this.rewardBoxConfig = spineContainer.GetComponent<RewardBoxConfig>();
            this.delayInfoGold = delayInfoGold;
            this.delayInfoEnergy = delayInfoEnergy;
            this.delayInfoStar = delayInfoStar;
        }

        /// <summary>
        /// Instantiates the box prefab at path and starts its animation right away;
        /// OnHideEffectDone later destroys it.
        /// </summary>
        public Data(List<SystemAwardItem> awards, string path,
            PropertyViewDelayInfo<int> delayInfoGold,
            PropertyViewDelayInfo<EnergyStruct> delayInfoEnergy,
            PropertyViewDelayInfo<int> delayInfoStar)
        {
            this.awards = awards;
            GameObject go = AssetUtility.InstantiatePrefab(path, true, true);
            this.rewardBoxConfig = go.GetComponent<RewardBoxConfig>();
            rewardBoxConfig.ShowAnimation();
            this.delayInfoGold = delayInfoGold;
            this.delayInfoEnergy = delayInfoEnergy;
            this.delayInfoStar = delayInfoStar;
        }

        /// <summary>
        /// Only a box with no parent is adopted. It ends at anchored position (300, 300) with z 0,
        /// identity rotation and unit scale.
        /// </summary>
        public void ResetBoxTransIfNoParent(Transform parent)
        {
            if (rewardBoxConfig.transform.parent == null)
            {
                RectTransform rectTransform = rewardBoxConfig.transform as RectTransform;
                rectTransform.SetParent(parent);
                rectTransform.anchoredPosition3D = Vector3.zero;
                rectTransform.anchoredPosition = new Vector2(300, 300);

                rectTransform.localRotation = Quaternion.identity;
                rectTransform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Each non-null delay info is removed from its property view; Close calls this when the
        /// items begin to fly.
        /// </summary>
        public void ClearDelayInfo()
        {
            if (this.delayInfoGold != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(this.delayInfoGold);
            }
            if (this.delayInfoEnergy != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(this.delayInfoEnergy);
            }
            if (this.delayInfoStar != null)
            {
                UserInfo.Current.starPropertyView.RemoveDelayInfo(this.delayInfoStar);
            }
        }

        /// <summary>
        /// Reparents while keeping world position, then zeroes local z; a box without a curve is
        /// snapped to the container's origin instead. Scale and rotation are reset in both cases.
        /// </summary>
        public void SetContainerParent(Transform parent)
        {
            ResetBoxTransIfNoParent(parent);
            rewardBoxConfig.transform.SetParent(parent, true);
            Vector3 pos = rewardBoxConfig.transform.localPosition;
            pos.z = 0;
            rewardBoxConfig.transform.localPosition = pos;
            if (this.rewardBoxConfig.curve == null)
                rewardBoxConfig.transform.localPosition = Vector3.zero;
            rewardBoxConfig.transform.localScale = Vector3.one;
            rewardBoxConfig.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Raises one ModelBinder change per award, so duplicate types raise it repeatedly; Star,
        /// Skin and UnlimitEnergy raise nothing.
        /// </summary>
        public void NotificationDataChanged()
        {
            if (this.awards == null) { return; }

            foreach (var item in awards)
            {
                switch (item.type)
                {
                    case SysteItemType.Diamond:
                        ModelBinder.OnPropChanged(ModelPropKey.UserCash.ToString());
                        break;
                    case SysteItemType.Energy:
                        ModelBinder.OnPropChanged(ModelPropKey.UserEnergy.ToString());
                        break;
                    case SysteItemType.Prop:
                        ModelBinder.OnPropChanged(ModelPropKey.UserProps.ToString());
                        break;
                    case SysteItemType.StartProp:
                        ModelBinder.OnPropChanged(ModelPropKey.UserStartProps.ToString());
                        break;
                    case SysteItemType.Star:
                        break;
                    case SysteItemType.Skin:
                        break;
                    case SysteItemType.UnlimitEnergy:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Award item objects of the current show. Close hides them, and OnHideEffectDone re-enables
    /// them.
    /// </summary>
    List<GameObject> _items = new List<GameObject>();

    public Transform itemsHolder;

    public GameObject itemPerfab;

    public GameObject plusPerfab;

    public Text continueWord;

    public Text introduceWord;

    public Transform animationContainer;

    public UIElementEffect unlockView;

    public Image unlockIcon;

    public UITextLanguage unlockDes;

    #region Data

    private Data _data;

    #endregion

    #region life circle
    protected override void Awake()
    {
        base.Awake();

        // Taps on the main content advance the same Close state machine.
        EventTriggerListener.Get(mainContent.gameObject).onClick += OnMainContentClick;
    }

    protected override void OnShowEffectStart()
    {
        unlockView.gameObject.SetActive(false);
        _data = _popupPanelAnimInfo.data as Data;

        // A box with a curve shows with no popup effect. GetEffectTypeByWayType is overridden to
        // return this field.
        popupEffectType = _data.rewardBoxConfig.curve == null ? base.GetEffectTypeByWayType(_popupPanelAnimInfo.wayType) : PopupEffectType.NONE;
        // When the first award is a skin, the gold, heart and star displays are hidden; this is
        // set before the base call.
        if (_data.awards != null && _data.awards.Count > 0 && _data.awards[0].type == SysteItemType.Skin)
        {
            userInfoParams.showGold = false;
            userInfoParams.showHeart = false;
            userInfoParams.showStar = false;
        }
        base.OnShowEffectStart();

        // Removes children left from a previous show but keeps the two templates, which stay
        // hidden until ShowAwardItems uses them.
        itemsHolder.RemovePartChildren(itemPerfab.transform, plusPerfab.transform);
        itemPerfab.SetActive(false);
        plusPerfab.SetActive(false);

        _items.Clear();

        continueWord.text = LangConfig.Current.GetLangByKey("TapContinue");

        // Starts at step 0 with the continue text hidden; the no-curve branch below shows it
        // again.
        SetClickIndex(0);

        // Removing before adding keeps a reused box from getting the handler twice across shows.
        _data.rewardBoxConfig.anim.AnimationState.Event -= OnGiftAnimEvent;
        _data.rewardBoxConfig.anim.AnimationState.ClearTracks();
        _data.rewardBoxConfig.anim.AnimationState.Event += OnGiftAnimEvent;

        //静止状态
        Spine.Animation animation = _data.rewardBoxConfig.anim.SkeletonData.FindAnimation("still1");
        // Poses the closed box on the first frame of still1 before any tap.
        _data.rewardBoxConfig.anim.AnimationState.SetAnimation(0, animation, false);
        _data.rewardBoxConfig.anim.Skeleton.PoseWithAnimation(animation, 0);

        _data.rewardBoxConfig.ShowImage();
        _data.SetContainerParent(animationContainer);
        if (_data.rewardBoxConfig.curve == null)
        {
            continueWord.gameObject.SetActive(true);
        }
        else
        {
            continueWord.gameObject.SetActive(false);
            // With a curve the player need not tap, because the curve's end callback runs the
            // first Close step.
            _data.rewardBoxConfig.curve.endCallBack = () =>
            {
                Close();
            };
            _data.rewardBoxConfig.SetupCurveAndExcude();
        }
        //显示文案
        if (_data.rewardBoxConfig.sourceType == RewardBoxSourceType.BonusGift)
        {
            introduceWord.gameObject.SetActive(true);
        }
        else
        {
            introduceWord.gameObject.SetActive(false);
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        // After showing, the effect type returns to the one derived from wayType, so hiding uses
        // the normal effect even when showing used NONE.
        popupEffectType = base.GetEffectTypeByWayType(_popupPanelAnimInfo.wayType);
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();

        // Items hidden during their flight are re-enabled for the next show.
        foreach (var item in _items)
        {
            item.SetActive(true);
        }
        Destroy(_data.rewardBoxConfig.gameObject);        
        // The event always carries RewardBoxSourceType.Gift, whatever the box's own source type.
        EventManager.ExecuteEvent<RewardBoxSourceType>(OPEN_GIFT_VIEW_CLOSED, RewardBoxSourceType.Gift);
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return popupEffectType;
    }
    #endregion

    #region private methods
    /// <summary>
    /// 0 before opening, 1 after the open animation starts, 2 once the items fly; Close does
    /// nothing at 2.
    /// </summary>
    int clickIndex = 0;
    PopupEffectType popupEffectType;

    /// <summary>
    /// Any event from the box's animation state spawns the items; the event is not checked by name.
    /// </summary>
    public void OnGiftAnimEvent(TrackEntry trackEntry, Event e)
    {
        //打开盒子
        ShowAwardItems();
    }

    private void SetClickIndex(int index)
    {
        this.clickIndex = index;
        continueWord.gameObject.SetActive(false);
    }

    /// <summary>
    /// The first item and the first plus sign reuse the templates, and later ones are clones. Item
    /// i starts after i×4/60 s and its plus 10/60 s after that: item 1 starts at 4/60 s and its
    /// plus at 14/60 s.
    /// </summary>
    private void ShowAwardItems()
    {
        float startTime = 0f;
        for (int i = 0; i < _data.awards.Count; i++)
        {
            GameObject targetItem = null;
            if (i == 0)
            {
                itemPerfab.SetActive(true);
                targetItem = itemPerfab;
            }
            else
            {
                GameObject plusItem = null;

                if (i == 1)
                {
                    plusPerfab.SetActive(true);
                    plusItem = plusPerfab;
                }
                else
                {
                    plusItem = Instantiate<GameObject>(plusPerfab);
                    itemsHolder.AddChild(plusItem.transform); ;
                }

                PlusAction(plusItem, startTime + 10f / 60f);

                targetItem = Instantiate<GameObject>(itemPerfab);
                itemsHolder.AddChild(targetItem.transform); ;
            }

            // The template's ItemAction has already run to its first yield and hidden this child,
            // so clones copy it hidden and must re-enable it.
            targetItem.transform.GetChild(0).gameObject.SetActive(true);

            targetItem.GetComponentInChildren<FlyProp>().item = _data.awards[i];

            // Diamonds use FormatNum with 6, unlimited energy is shown as a duration, and other
            // types go through FormatXNum.
            if (_data.awards[i].type == SysteItemType.Diamond)
            {
                targetItem.GetComponentInChildren<Text>().text = QuabeRex.Utils.StringUtil.FormatNum(_data.awards[i].num, 6);
            }
            else if (_data.awards[i].type == SysteItemType.UnlimitEnergy)
            {
                targetItem.GetComponentInChildren<Text>().text = UserInfo.FormatUnlimitedTime(_data.awards[i].num, true);
            }
            else
            {
                targetItem.GetComponentInChildren<Text>().text = QuabeRex.Utils.StringUtil.FormatXNum(_data.awards[i].num);
            }

            targetItem.GetComponentInChildren<Image>().sprite = AssetUtility.CreateSystemItem(_data.awards[i].type, _data.awards[i].subType);
            // Only skin awards pass a skin id, read from subType; it doubles the item's scale and
            // triggers the unlock display.
            string skin = _data.awards[i].type == SysteItemType.Skin ? (string)_data.awards[i].subType : string.Empty;
            StartCoroutine(ItemAction(targetItem, startTime, i == _data.awards.Count - 1, skin));
            _items.Add(targetItem);
            startTime += 4f / 60f;
        }
        // With no awards, no item animation will show the continue text, so it is shown here.
        if (_data.awards.Count == 0)
        {
            continueWord.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Grows from zero to 1.33 while fading in over 8/60 s after the delay, then settles to 1 over
    /// 10/60 s.
    /// </summary>
    private void PlusAction(GameObject target, float delayTime)
    {
        target.transform.localScale = Vector3.zero;
        MTSpawn act4 = new MTSpawn(new MTFiniteTimeAction[] {
                new MTScaleTo(8f / 60f, 1.33f, 1.33f, 1.33f),
                new MTFadeIn(8f / 60f)
            });
        MTScaleTo act5 = new MTScaleTo(10f / 60f, 1f, 1f, 1f);
        target.RunAction(new MTSequence(new MTFiniteTimeAction[] { new MTDelayTime(delayTime), act4, act5 }));
    }

    private IEnumerator ItemAction(GameObject item, float delayTime, bool last, string skin)
    {
        GameObject target = item.transform.GetChild(0).gameObject;
        target.SetActive(false);
        // The resting position is read only after this one-frame wait.
        yield return null;
        target.SetActive(true);

        Vector3 targetPos = target.transform.position;
        target.transform.position = _data.rewardBoxConfig.rewardItemMoveBeginPos.position;
        // disPos points from the box's begin position to the resting spot and sizes the overshoot
        // below.
        Vector3 disPos = targetPos - target.transform.position;
        target.transform.localScale = Vector3.one * 0.2f;
        float scale = string.IsNullOrEmpty(skin) ? 1 : 2;
        // The item passes its spot by a ninth of disPos, falls back short by an eighteenth, then
        // settles. From (0,0) to (90,0), it moves to (100,0), then (85,0), then (90,0), scaling
        // 1.05, 0.95 and 1 times scale.
        MTSpawn act1 = new MTSpawn(new MTFiniteTimeAction[] {
                new MTScaleTo(12f / 60f, 1.05f * scale, 1.05f * scale, 1.05f * scale),
                new MTMoveTo(12f / 60f, targetPos + disPos / 9f, true)
            });
        MTSpawn act2 = new MTSpawn(new MTFiniteTimeAction[] {
                new MTScaleTo(7f / 30, 0.95f * scale, 0.95f * scale, 0.95f * scale),
                new MTMoveTo(7f / 30, targetPos - disPos / 18f,true)
            });
        MTSpawn act3 = new MTSpawn(new MTFiniteTimeAction[] {
                new MTScaleTo(10f / 60f, 1f * scale, 1f * scale, 1f * scale),
                new MTMoveTo(10f / 60f, targetPos, true)
            });
        // Every item has the same tween lengths and a later delay, so the last item finishes last.
        // Only its sequence shows a skin unlock, waits 1 s if there is a skin, then enables the
        // continue text and notifies model changes.
        if (last)
        {
            target.RunAction(new MTSequence(new MTFiniteTimeAction[] {
                    new MTDelayTime(delayTime),
                    act1,
                    act2,
                    act3,
                    new MTCallFunc(() => { FoundUnlockSkin(skin); }),
                    new MTDelayTime(string.IsNullOrEmpty(skin)? 0 : 1),
                    new MTCallFunc(()=>
                    {
                        continueWord.gameObject.SetActive(true);
                        _data.NotificationDataChanged();
                    })
                }));
        }
        else
        {
            target.RunAction(new MTSequence(new MTFiniteTimeAction[] {
                    new MTDelayTime(delayTime),
                    act1,
                    act2,
                    act3
                }));
        }
    }

    /// <summary>
    /// Splits the skin id into key and sub key, then shows that skin's name and icon in the unlock
    /// view.
    /// </summary>
    public void FoundUnlockSkin(string skinUid)
    {
        if (string.IsNullOrEmpty(skinUid))
        {
            return;
        }
        string skinKey = string.Empty;
        int skinSubKey = -1;
        SkinItem.GetItemKeyByKey(skinUid, out skinKey, out skinSubKey);

        SkinStatus status = MapManager.Current.User.GetSkinStatus(skinKey);
        SkinItem item = SkinConfig.Current.GetItem(skinKey, skinSubKey);
        unlockDes._arg = item.Name;
        unlockDes.Refresh();
        unlockIcon.sprite = AssetUtility.CreateSkinImage(item.icon);
        unlockView.gameObject.SetActive(true);
        unlockView.ShowAnim();
    }

    private void Close()
    {
        // First tap: plays a sound chosen by source type, then the open animation; any event it
        // fires reaches OnGiftAnimEvent.
        if (clickIndex == 0)
        //慢慢打开
        {
            if (_data.rewardBoxConfig.sourceType == RewardBoxSourceType.DailyBonus)
            {
                SoundManager.Instance.OpenDailyChest();
            }
            else if (_data.rewardBoxConfig.sourceType == RewardBoxSourceType.Gift || _data.rewardBoxConfig.sourceType == RewardBoxSourceType.BonusGift)
            {
                SoundManager.Instance.OpenGiftBox();
            }
            _data.rewardBoxConfig.ShowAnimation();
            _data.rewardBoxConfig.UseDefaultMat();
            _data.rewardBoxConfig.anim.AnimationState.SetAnimation(0, "shou", false);
            SetClickIndex(1);
        }
        else if (clickIndex == 1)
        //物品移动
        {
            // The second tap is ignored until the continue text shows, that is, until the last
            // item has settled.
            if (!continueWord.gameObject.activeSelf)
            {
                return;
            }
            _data.ClearDelayInfo();
            bool hasCoinAward = false;
            foreach (var item in _items)
            {
                FlyProp flyProp = item.GetComponentInChildren<FlyProp>();
                if (flyProp.item.type == SysteItemType.Diamond)
                {
                    hasCoinAward = true;
                    // The panel hides when a diamond item's flight ends; with several diamond
                    // items, GoldGenerateOver runs once per item.
                    flyProp.Fly(() =>
                    {
                        item.SetActive(false);
                        GoldGenerateOver();
                    });
                }
                else
                {
                    flyProp.Fly();
                    item.SetActive(false);
                }
            }
            // Without diamonds nothing waits for a flight, so the panel hides at once.
            if (hasCoinAward == false)
            {
                PopupPanelManager.Current.HideOpenGiftView(this);
            }
            SetClickIndex(2);
        }
    }

    private void GoldGenerateOver()
    {
        PopupPanelManager.Current.HideOpenGiftView(this);
    }
    #endregion

    #region interaction
    /// <summary>
    /// Escape acts as a tap whenever the base allows it.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        Close();
        return true;
    }

    public override void BoxOverlayClick()
    {
        Close();
    }

    public void OnMainContentClick(GameObject ob)
    {
        Close();
    }
    #endregion
}
