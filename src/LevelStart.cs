/*
 * Level-start popup. On show it reads the LevelConfig carried in the popup animation info, clears
 * start-prop selections, registers the start tutorial, previews the level targets and picks a
 * title. Prop views are rebuilt in Update when a flag is set, either by showing or by the bound
 * user start-prop model, so several changes in one frame cause one rebuild. Tapping a prop toggles
 * its selection both locally and in GameManager, or routes to the buy box when none are owned.
 * OnPlay spends one energy and loads the level, or sends the player to the energy box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;


public class LevelStart : PopupPanel, UICacheInfo {
    public UITextLanguage levelTitle;
    public UITextLanguage bonusLevelTitle;
    public Button buttonPlay;
    public Button buttonRetry;
    public Prop[] props;
    public Require[] ItemCollections;

    /// <summary>
    /// Models from the last SetProps, indexed like props and StartPropTypeList; onPropTouch reads
    /// them by the touched view's index.
    /// </summary>
    List<StartPropModel> propDatas;
    List<StartPropType> _startPropList;

    private List<StartPropModel> _items;
    /// <summary>
    /// One flag per StartPropTypeList entry, all false after each show; SetProps copies them into
    /// each model's isUsed so selections survive a rebuild.
    /// </summary>
    private List<bool> _itemsSelected;

    /// <summary>
    /// Set on show and by the start-prop binding; Update clears it and rebuilds once.
    /// </summary>
    private bool _updateProps;

    /// <summary>
    /// Static, so LevelId gives the level of the last shown box without an instance.
    /// </summary>
    static int _levelid = 0;

    public static int LevelId {
        get { return _levelid; }
    }
    private const string TUTOR_START_NAME = "start";

    /// <summary>
    /// Read on each show to pick the play or retry button, and by OnClose to decide whether closing
    /// goes back to the map scene.
    /// </summary>
    public static bool IsRetry;

    public List<StartPropType> StartPropTypeList;

    private void OnTutorDone(GameObject obj) {
        TutorManager.Instance.TutoDone();
    }

    UIHolderType UICacheInfo.HolderType() {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache() {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject() {
        return gameObject;
    }

    /// <summary>
    /// Resolves the instance through the UI cache that Awake registers into.
    /// </summary>
    public static LevelStart Current {
        get {
            return UIManager.Instance.GetCacheGameObject<LevelStart>();
        }
    }

    protected override void Awake() {
        // When the cache add returns false, Awake stops here, so this instance gets no base setup,
        // model bindings or StartPropTypeList.
        if (!UIManager.Instance.AddCacheGameObject<LevelStart>(this)) {
            return;
        }
        base.Awake();

        gameObject.SetActive(false);

        ModelBinder.BindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnLevelInfoChanged);

        // Order must match props and the tutorial anchors set on show: index 0 stripe, 1 square, 2
        // color bomb.
        StartPropTypeList = new List<StartPropType> {StartPropType.Stripe,
        StartPropType.Square, StartPropType.ColorBomb};
    }


    protected override void OnDestroy() {
        ModelBinder.UnbindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnLevelInfoChanged);
        base.OnDestroy();
    }

    void OnLevelInfoChanged(object changeValue) {
        // Shows the next playable level, CurrMaxLevel + 1; e.g. CurrMaxLevel 12 shows 13,
        // replacing the id written on show.
        levelTitle._arg = (GameManager.Instance.User.CurrMaxLevel + 1).ToString();
        levelTitle.Refresh();
    }

    void OnStartPropsChanged(object changeValue) {
        _updateProps = true;
    }

    void Update() {
        if (_updateProps) {
            _updateProps = false;
            SetProps();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        // The popup data must be a LevelConfig; the casts throw otherwise.
        var level =(LevelConfig) ((PopupPanelAnimInfo)_popupPanelAnimInfo).data;

        _levelid = level.id;

        // Rebuild runs in the next Update, after _itemsSelected below has been reset.
        _updateProps = true;

        _items = new List<StartPropModel>();

        _startPropList = level.startPropList;

        // GameManager's selected props are cleared together with the local flags so both start
        // empty.
        GameManager.Instance.ClearSelectedStartProp();
        _itemsSelected = new List<bool>();
        for (var i = 0; i < StartPropTypeList.Count; ++i) {
            _itemsSelected.Add(false);
        }

        TutorObj tutorObj = new TutorObj(TUTOR_START_NAME);
        // The anchors below need props to hold at least three views, in StartPropTypeList order.
        tutorObj.AddObject(TUTOR_START_NAME, buttonPlay.gameObject);
        tutorObj.AddObject("startStrip", props[0].gameObject);
        tutorObj.AddObject("startSquare", props[1].gameObject);
        tutorObj.AddObject("startColor", props[2].gameObject);

        TutorManager.Instance.Register(TUTOR_START_NAME, tutorObj);
        EventTriggerListener.Get(buttonPlay.gameObject).onClick += OnTutorDone;
        TutorManager.Instance.CheckActive(1, 0.5f, _levelid, -1);

        mainContent.localScale = new Vector3(1, 1, 1);

        buttonPlay.gameObject.SetActive(!IsRetry);
        buttonRetry.gameObject.SetActive(IsRetry);

        // One preview per target up to the slot count; e.g. 2 targets and 4 slots fill slots 0 and
        // 1, and the next loop hides 2 and 3. Targets past the last slot are not shown.
        for (var i = 0; i < level.targets.Count && i < ItemCollections.Length; ++i) {
            var targetConfig = level.targets[i];
            var target = new TargetModel(targetConfig);
            ItemCollections[i].gameObject.SetActive(true);
            ItemCollections[i].InitView(RequireType.LevelStartPreview, target);
        }
        for  (var i = level.targets.Count; i < ItemCollections.Length; ++i) {
            ItemCollections[i].gameObject.SetActive(false);
        }
        if (BonusDataManager.Instance.isBonus) {
            bonusLevelTitle.gameObject.SetActive(true);
            levelTitle.gameObject.SetActive(false);
        } else {
            bonusLevelTitle.gameObject.SetActive(false);
            levelTitle.gameObject.SetActive(true);
            levelTitle._arg = _levelid.ToString();
            levelTitle.Refresh();
        }
    }

    protected override void OnHideEffectStart() {
        base.OnHideEffectStart();
        // Removes the tutorial registered on show.
        TutorManager.UnRegist(TUTOR_START_NAME);
    }

    public void OnPlay() {
        // With the LevelEditor test config unset and outside bonus mode, only levels up to
        // CurrMaxLevel + 1 start; e.g. CurrMaxLevel 12 allows 13 but closes the box for 14.
        var user = GameManager.Instance.User;

        // Levels written with the LevelEditor may be played without being unlocked
        if (!BonusDataManager.Instance.isBonus && _levelid > user.CurrMaxLevel + 1 
            && LevelEditor.LevelEditorController.testLevelConf == null)
        {
            OnClose();
            return;
        }

        // Energy is spent before the scene change; with none left the energy box opens and this
        // box hides with a Goto of Energy.
        if (user.EnergyStatus.Energy > 0) {
            user.EnergyStatus.ReduceEnergy(1);

            GameManager.Instance.GotoLevelScene(_levelid);

            PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.OK);
        } else {
            PopupPanelManager.Current.ShowEnergyBox(
                        new EnergyBoxInfo(typeof(LevelStart)),
                        PopupPanelWayType.Normal);
            PopupPanelManager.Current.HideStartBox(this,
                        PopupPanelWayType.Recover, PopupPanelCloseType.Goto, LevelStartGotoType.Energy.ToString());
        }
    }

    public override bool CanEscape() {
        if (!base.CanEscape()) {
            return false;
        }
        // Escape goes through OnClose and is reported handled; during an active tutorial on a
        // non-retry box, OnClose leaves the box open.
        OnClose();
        return true;
    }

    public void OnClose() {
        // Retry always returns to the map; otherwise closing is skipped while a tutorial is
        // active, and the map scene loads only from a level scene.
        if (IsRetry) {
            GameManager.Instance.GotoMapScene();
            PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
        } else if (!TutorManager.isTutorAct()) {
            if (GameManager.Instance.isLevelScene()) {
                GameManager.Instance.GotoMapScene();
            }

            PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close);
        }
    }

    public void SetProps() {
        // Rebuilt on each call; views and models pair by index, so props needs as many entries as
        // StartPropTypeList.
        propDatas = new List<StartPropModel>();

        for (var index = 0; index < StartPropTypeList.Count; ++index) {
            StartPropType prop = StartPropTypeList[index];
            // Lock state depends on the level shown, so the same prop may be locked on one level
            // and open on another.
            bool locked = !GameConfig.Instance.IsStartPropUnlock(prop, _levelid);
            int num = GameManager.Instance.User.GetStartProp(prop);
            var stPropModel = new StartPropModel(prop, num);
            stPropModel.locked = locked;
            stPropModel.isUsed = _itemsSelected[index];

            Prop propView = props[index];
            propView.RegistTouchHander(onPropTouch);
            propView.SetModel(stPropModel);

            propDatas.Add(stPropModel);
        }
    }

    private void onPropTouch(Prop prop) {
        int _id = 0;
        StartPropModel data = new StartPropModel((StartPropType) StartPropType.None, 0);
        // Finds the touched view by reference to get its index into propDatas and _itemsSelected.
        for (int i = 0; i < props.Length; ++i) {
            Prop p = props[i];
            if (p == prop) {
                data = propDatas[i];
                _id = i;
                break;
            }
        }
        // Deselecting skips the lock and count checks and hands the prop back to GameManager.
        if (_itemsSelected[_id]) {
            data.isUsed = false;
            _itemsSelected[_id] = false;
            prop.SetModel(data);
            GameManager.Instance.ReduceSelectedStartProp(data.type, 1);

            SoundManager.Instance.PropButtonSelect();
        } else {
            // Locked props ignore taps that would select them.
            if (data.locked)
                return;
            // With none owned, the buy box opens and this box hides with a Goto of PropBuy instead
            // of selecting.
            if (data.num <= 0) {
                PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int) data.type, 1, typeof (LevelStart)),
                    PopupPanelWayType.Normal);

                PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, 
                    PopupPanelCloseType.Goto, LevelStartGotoType.PropBuy.ToString());
            } else {
                data.isUsed = true;
                _itemsSelected[_id] = true;
                prop.SetModel(data);
                // Adds one of this type to GameManager's selection; the owned count in the model
                // is not changed here.
                GameManager.Instance.AddSelectedStatrProp(data.type, 1);
                TutorManager.Instance.TutoDone();

                SoundManager.Instance.PropButtonSelect();
            }
        }
    }
}
