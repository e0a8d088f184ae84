/*
 * Drives a level's top bar: the moves panel, the target slots, the star score thresholds, an
 * in-level coin counter and a two-step progress icon. Start reads the current level to initialise
 * the view, then subscribes to level model properties and move events, which OnDestroy
 * unsubscribes as the same set. Target changes update the matching slot and play completion
 * effects, instant target changes advance the progress icon, and repeated coin or move effects are
 * throttled so only one plays per effect duration.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Track;
using QuabeRex.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

//顶部的条

public class LevelTopBar : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy so other code can reach the live bar.
    /// </summary>
    public static LevelTopBar Current = null;

    private const float STAR0_FILLAMOUNT = 0.18f;
    private const float STAR2_FILLAMOUNT = 0.85f;
    [SerializeField]
    private ProgressBar scoreSlider;
    [SerializeField]
    private Text stepLeftLabel;
    [SerializeField]
    private TopBarMovesPanel movesPanel;
    /// <summary>
    /// Score thresholds for one, two and three stars, replaced by SetStar.
    /// </summary>
    private int[] stars;
    [SerializeField]
    private GameObject[] requires;
    public SkeletonGraphic CoinGraphic;
    public Transform CoinGO;
    public Text LabelCoinCount;
    public SkeletonGraphic progressIcon;

    public int CoinReward
    {
        get { return m_cashReward; }
    }

    public Text StepLeftLabel
    {
        get { return stepLeftLabel; }
    }

    private int m_score;
    private int m_scoreUpperBound;
    private int m_cashReward;

    /// <summary>
    /// True while the arrived-move effect plays, suppressing repeats.
    /// </summary>
    private bool m_isShowingArrivedMove = false;
    public static string LEVEL_MOVES_VIEW_UPDATE_INSTANT = "Level_Moves_View_Update_Instantly";
    public static string MOVES_START_UPDATE = "Level_Moves_Start_Update";
    /// <summary>
    /// True while the coin-arrived animation plays, suppressing repeats.
    /// </summary>
    private bool m_isShowingGoldArrived = false;

    private int curProgress;
    /// <summary>
    /// Progress icon steps run from 0 up to this value.
    /// </summary>
    private readonly int progressMax = 2;

    void Awake() {
        stars = new int[3];
        Current = this;
    }

    // Use this for initialization
    void Start() {
        Init();
        
        // Each subscription here is matched by an unsubscription in OnDestroy.
        ModelBinder.BindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        ModelBinder.BindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        ModelBinder.BindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        EventManager.RegisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.RegisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public GameObject GetMoveTextObj() {
        return movesPanel.gameObject;
    }

    public GameObject GetTargetObj() {
        // Assumes at least two target slots and returns the parent that holds them.
        return requires[1].transform.parent.gameObject;
    }

    public GameObject GetTargetSubObj(int idx) {
        // Returns null for out-of-range indexes or empty slots.
        if (idx >= 0 && idx < requires.Length && requires[idx] != null) {
            return requires[idx].transform.gameObject;
        }

        return null;
    }

    public GameObject GetRequireObj(int index) {
        return requires[index].gameObject;
    }

    public GameObject GetMovesPanel() {
        GameObject movesPanelObject = movesPanel.gameObject;
        return movesPanelObject;
    }

    void OnDestroy() {
        Current = null;
        ModelBinder.UnbindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        ModelBinder.UnbindProp(ModelPropKey.LevelTargets.ToString(), OnTargetsChanged);
        ModelBinder.UnbindProp(ModelPropKey.LevelTargetsInstantly.ToString(), OnTargetsChangedInstantly);
        EventManager.UnregisterEvent<int>(LEVEL_MOVES_VIEW_UPDATE_INSTANT, OnMovesViewUpdated);
        EventManager.UnregisterEvent<int>(MOVES_START_UPDATE, OnMovesViewStartUpdated);
    }

    public Vector3 GetMovesPanelPos() {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        GameObject go = GetMovesPanel();
        if (go != null) {
            pos = go.transform.position;
        }

        // Offsets 0.45 to the right of the panel's world position; with no panel object the result
        // is (0.45, 0, 0).
        pos = new Vector3(pos.x + 0.45f, pos.y, pos.z);
        return pos;
    }

    public void PlayAdd5Animation(Vector3 position) {
        StartCoroutine(PlayAdd5AnimationCoroutine(position));
    }

    private IEnumerator PlayAdd5AnimationCoroutine(Vector3 position) {
        // The particle returns to the pool after 1.4 s and flies to the moves panel along
        // Plus5FlyCurve in 0.8 s; when the wait ends the moves display starts updating to the
        // level's current moves.
        GameObject flyParticle = AssetUtility.InstantiatePrefab("Effects/Particle/number/fly_number");
        ObjectPool.PoolDestroy(flyParticle, 1.4f);
        flyParticle.transform.position = position;
        Vector3 disVec = GetMovesPanel().transform.position - position;
        AnimCurveInfo info = new AnimCurveInfo(flyParticle, disVec.x, disVec.y, 1f, 1f, 0.8f);
        AnimCurveManager.Current.CurveFlyTo(info, "Plus5FlyCurve");
        yield return new WaitForSeconds(0.8f);
        OnMovesViewStartUpdated(LevelController.Current.level.moves);
    }

    private void Init() {
        m_score = 0;
        scoreSlider.SetValueImmedia(0);
        
        LevelConfig conf = LevelController.Current.conf;
        LevelModel model = LevelController.Current.level;
        // LevelController.Current must already hold the level's model and config when Start runs.
        SetStepLeftNum(model.moves);
        movesPanel.SetMoves(model.moves);
        SetStar(conf.starScores.ToArray());

        InitProgressIcon(conf.id);

        CoinGO.gameObject.SetActive(false);
    }

    #region task related

    public Vector3 GetRequireTargetPos(int index, Transform relativeTo = null) {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        GameObject require = requires[index];
        if (require != null) {
            // Uses the slot's first child as the target point, converted into relativeTo's local
            // space when given.
            pos = require.transform.GetChild(0).position;
        }

        if (relativeTo != null) {
            pos = relativeTo.InverseTransformPoint(pos);
        }

        return pos;
    }

    public Vector3 GetRequireMiddlePos() {
        return Vector3.zero;
    }

    public void SetStar(int[] stars) {
        this.stars = stars;
        // The upper bound is 1.2 times the last threshold, taken before zero entries are replaced:
        // {100, 200, 500} gives 600.
        m_scoreUpperBound = (int) (stars[stars.Length - 1] * 1.2f);
        string s = string.Empty;
        for (int i = 0; i < stars.Length; ++i) {
            if (stars[i] == 0) {
                // A zero threshold becomes its index plus one, so {0, 0, 300} becomes {1, 2, 300}.
                stars[i] = i + 1;
            }
            s = s + "star" + i + ":" + stars[i] + "   ";
        }
    }

    public void AddScore(int addNum) {
        m_score += (addNum);
    }

    #endregion

    public void OnMoveChanged(object changeValue) {
        int curPosition = (int) changeValue;
        SetStepLeftNum(curPosition);
    }

    public void SetLevelNum(int value) {
    }

    public void SetStepLeftNum(int value) {
    }

    public int getStar() {
        // Needs at least three thresholds and checks from the highest down, so with {100, 200,
        // 300} a score of 250 gives 2 stars.
        if (m_score >= stars[2]) {
            return 3;
        } else if (m_score >= stars[1]) {
            return 2;
        } else if (m_score >= stars[0]) {
            return 1;
        } else {
            return 0;
        }
    }

    public int GetStarScore(int index) {
        if (index < 0 || index >= stars.Length) {
            return 0;
        }

        return stars[index];
    }

    public int Score {
        get {
            return m_score;
        }
    }

    void OnTargetsChanged(object changeValue) {
        // Slots in requires are matched by index to level targets, found by reference to the
        // changed target model.
        TargetModelChangeInfo info = (TargetModelChangeInfo) changeValue;
        List<TargetModel> targets = LevelController.Current.level.targets;
        for (int i = 0; i < targets.Count; ++i) {
            if (info.targetModel == targets[i]) {
                GameObject uiRequireObject = requires[i];
                Require uiRequire = uiRequireObject.GetComponent<Require>();
                // Completed slots ignore further changes.
                if (!uiRequire.Completed) {
                    targets[i].NumFlyArrived++;
                    // The completion animation starts only when the last expected fly-in arrives
                    // for a complete target.
                    if (targets[i].isComplete && targets[i].NumFlyArrived == targets[i].numReq) {
                        StartCoroutine(DelayShowCompleteAnim(uiRequire, targets[i]));
                    }

                    // The displayed count moves by the change amount but never below 0.
                    uiRequire.num = Mathf.Max(0,uiRequire.num + info.changeValue);
                    if (info.showAnim) {
                        uiRequire.ShowCollectAnimAndPlaySound();
                    }

                    if (info.targetModel.type == ItemType.Collection) {
                        uiRequire.ShowParticleEffect("Effects/Particle/target/arrived_target", 3f);
                    }
                }
                break;
            }
        }
    }

    private IEnumerator DelayShowCompleteAnim(Require req, TargetModel target) {
        // Reports the target satisfied immediately; the completion animation and sound follow one
        // second later.
        ModelBinder.OnPropChanged(ModelPropKey.LevelTargetSatisfied.ToString(),target, 0f);
        yield return new WaitForSeconds(1f);
        req.ShowCompleteAnim(target);
        SoundManager.Instance.TargetCompleted();
    }

    #region 金币相关

    public void ShowCashReward(int basegold) {
        // Target slots are hidden and replaced by the coin counter, starting at basegold.
        for (int i = 0; i < requires.Length; i++) {
            requires[i].gameObject.SetActive(false);
        }

        CoinGO.gameObject.SetActive(true);
        m_cashReward = basegold;
        LabelCoinCount.text = m_cashReward.ToString();
    }

    public void AddCash(int cash) {
        // Sound and label update on every call; only the animation and particle are held back
        // while the previous one runs for showDuration.
        SoundManager.Instance.GainCoins();
        m_cashReward += cash;
        LabelCoinCount.text = m_cashReward.ToString();
        if (m_isShowingGoldArrived) {
            return;
        }

        CoinGraphic.AnimationState.SetAnimation(0, "Gold_arrived", false);
        Vector2 pos = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(CoinGraphic.transform.position);
        string prefab = "Effects/Particle/Gold/Gold_arrived";
        float showDuration = 1f;
        EffectController.Current.ShowEffectAndDestroy(prefab, pos, 0f, showDuration, 1f, EffectController.Current.uiEffectsHolder);
        m_isShowingGoldArrived = true;
        this.gameObject.RunActions(
            new MTDelayTime(showDuration),
            new MTCallFunc(() => {
                m_isShowingGoldArrived = false;
            })
        );
    }

    #endregion

    #region progress
    private void InitProgressIcon(int levelId) {
        curProgress = 0;
        // Levels without a supply entry use the Unknown icon; the enum name in lower case selects
        // the skin.
        int progressIconID = (int) LevelProgressIconType.Unknown;
        LevelSupplyConfItem item;
        if (LevelSupplyConfig.Current.items.TryGetValue(levelId, out item)) {
            progressIconID = item.progressIconId;
        }
        LevelProgressIconType iconID = (LevelProgressIconType)progressIconID;
        string iconString = iconID.ToString().ToLower();
        progressIcon.Skeleton.SetSkin(iconString);
    }

    private int GetProgress() {
        List<TargetModel> targets = LevelController.Current.level.targets;
        int total = 0;
        int required = 0;
        for (int i = 0; i < targets.Count; ++i) {
            total += targets[i].numElim;
            required += targets[i].numReq;
        }

        // Sum eliminated over sum required, scaled to progressMax, floored, then capped: 7 of 10
        // gives floor(14 / 10) = 1.
        int per_change = Mathf.FloorToInt((float)(total * progressMax) / required);
        return Mathf.Min(per_change, progressMax);
    }

    private void OnTargetsChangedInstantly(object value) {
        int newProgress = GetProgress();
        // Only a strict increase triggers a fly, so each step fires once even if several instant
        // changes arrive at the same progress.
        if (newProgress > curProgress) {
            curProgress = newProgress;
            TargetModelInstantChangeInfo info = (TargetModelInstantChangeInfo)value;
            EffectController.Current.ProgressIconCurveFly(progressIcon.transform.position, info.flySource, OnFlyArrived, newProgress);
        }
    }

    private void OnFlyArrived(int progress) {
        string effectPath = "Effects/Particle/progressUI/progress_hua";
        Vector3 pos = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(progressIcon.transform.position);
        EffectController.Current.ShowEffectAndDestroy(effectPath, pos, 0f, 2.2f, 1f, EffectController.Current.uiEffectsHolder);
        if (progressIcon != null) {
            // The animation name is built from the reached progress; for example, progress 1 plays
            // change_1_2.
            string anim = string.Format("change_{0}_{1}", progress, progress + 1);
            progressIcon.AnimationState.SetAnimation(0, anim, false);
        }
    }
    #endregion
    #region MovesLeft
    private void OnMovesViewUpdated(int leftMoves)
    {
        // Sets the count immediately, while OnMovesViewStartUpdated animates it and shows the
        // arrived effect.
        movesPanel.SetMoves(leftMoves);
    }

    private void OnMovesViewStartUpdated(int moves)
    {
        movesPanel.StartUpdateMovesAnim(moves);
        ShowArrivedNumberEffect();
    }

    private void ShowArrivedNumberEffect()
    {
        // Skipped while a previous arrived effect is still in its 1.2 s window.
        if (m_isShowingArrivedMove)
        {
            return;
        }

        Vector2 currentPos = GetMovesPanelPos();
        Vector2 targetPos = EffectController.Current.uiEffectsHolder.transform.InverseTransformPoint(currentPos);
        string effectPath = "Effects/Particle/number/arrived_number";
        float showDuration = 1.2f;
        EffectController.Current.ShowEffectAndDestroy(effectPath, targetPos, 0f, showDuration, 1f, EffectController.Current.uiEffectsHolder);
        m_isShowingArrivedMove = true;
        this.gameObject.RunActions(
            new MTDelayTime(showDuration),
            new MTCallFunc(() =>
            {
                m_isShowingArrivedMove = false;
            })
        );
    }
    #endregion
}
