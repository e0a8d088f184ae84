/*
 * Plays the visual effects of a grid puzzle level: particle and Spine prefabs spawned at grid
 * cells, score pop-ups, and items that fly along curves or paths to the level's target panel. Most
 * effect methods pick a prefab path from an element, obstacle or addition model and pass it to
 * ShowEffectAndDestroy. That method loads the prefab, then places, rotates, scales and parents it
 * under gridEffectsHolder (or a given parent) and schedules its removal. Flying items are moved
 * under uiEffectsHolder and handed to AnimCurveManager, an iTween path or a bezier action, while
 * ModelBinder is told about target changes timed to the flight. The one instance is reachable
 * through Current from Awake until OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class EffectController : MonoBehaviour
{
    /// <summary>
    /// Backing field for Current; set in Awake and cleared in OnDestroy, so it is null before the
    /// component wakes and after it is destroyed.
    /// </summary>
    private static EffectController current;
    /// <summary>
    /// Parent of effects that fly to the top bar; ItemFlyByAnimCurve,
    /// CollectionFlyToTargetByAnimCurve and ProgressIconCurveFly move objects here, and isRunning
    /// counts its children.
    /// </summary>
    public Transform uiEffectsHolder;
    /// <summary>
    /// Default parent of grid-space effects, where local x is the column and local y is the row;
    /// Awake pushes it to z = -14.
    /// </summary>
    public Transform gridEffectsHolder;

    /// <summary>
    /// Indexes into commonCurves, in the same order as the array built in Awake; pass one as
    /// curveIndex to ItemFlyToTargetByAnimCurve.
    /// </summary>
    public const int CURVE_ITEM_FLY = 0;
    public const int CURVE_COLLECTION = 1;
    /// <summary>
    /// Index 2 is also the curve that ItemFlyByAnimCurve gives half a second more flight time.
    /// </summary>
    public const int CURVE_MUSIC_BALLOON = 2;


    /// <summary>
    /// Curve names looked up by the CURVE_ constants; an index outside 0 to 2 throws when read.
    /// </summary>
    private string[] commonCurves;

    /// <summary>
    /// Created on the first ShowElimScore call and reused by every later score pop-up.
    /// </summary>
    private Font scoreFont;


    public static EffectController Current
    {
        get
        {
            return current;
        }
    }

    /// <summary>
    /// True while either holder still has a child, so it stays true until every spawned effect has
    /// been destroyed or moved away.
    /// </summary>
    public bool isRunning
    {
        get
        {
            return uiEffectsHolder.childCount > 0 || gridEffectsHolder.childCount > 0;
        }
    }

    void Awake()
    {
        current = this;
        // Sets the grid effect layer's z to -14 while keeping its x and y.
        gridEffectsHolder.transform.localPosition = new Vector3(0, 0, -14);

        // Order must match CURVE_ITEM_FLY, CURVE_COLLECTION and CURVE_MUSIC_BALLOON.
        commonCurves = new string[]
        {
            "ItemFlyCurve1",
            "CollectionFlyCurve",
            "MusicBalloonFlyCurve"
        };
    }

    void OnDestroy()
    {
        current = null;
    }

    /// <summary>
    /// Spawns a score number at a grid spot (col as x, row as y) using a colour-specific prefab,
    /// then returns it to the object pool when its tween ends. Only the six listed colours show
    /// anything; None and any other colour return at once. power picks the intensity child: 1 shows
    /// Power_mini, 2 shows Power_med, and any other value, 0 and negatives included, shows
    /// Power_high.
    /// </summary>
    public void ShowElimScore(float row, float col, int score, ElementColor color = ElementColor.None, int power = 1)
    {
        string prefabName;
        switch (color)
        {
            case ElementColor.Red:
                prefabName = "Effects/Particle/red_score/red_score";
                break;
            case ElementColor.Orange:
                prefabName = "Effects/Particle/orange_score/orange_score";
                break;
            case ElementColor.Yellow:
                prefabName = "Effects/Particle/yellow_score/yellow_score";
                break;
            case ElementColor.Green:
                prefabName = "Effects/Particle/green_score/green_score";
                break;
            case ElementColor.Blue:
                prefabName = "Effects/Particle/blue_score/blue_score";
                break;
            case ElementColor.Purple:
                prefabName = "Effects/Particle/purple_score/purple_score";
                break;
            default:
                return;
        }

        // The prefab must contain the child path below, a TextMesh on it and an iTweenEvent on its
        // root, or the following lookups fail.
        GameObject item = AssetUtility.InstantiatePrefab(prefabName);
        TransformUtil.AddChild(gridEffectsHolder, item.transform, false);
        TextMesh scoreText = item.transform.Find("Score + .../Score").GetComponent<TextMesh>();
        scoreText.text = score.ToString();
        // The dynamic font is built once and kept in scoreFont for all later pop-ups.
        if (scoreFont == null)
        {
            scoreFont = Font.CreateDynamicFontFromOSFont("Arial", 25);
        }
        scoreText.font = scoreFont;
        scoreText.fontSize = 25;
        scoreText.anchor = TextAnchor.MiddleCenter;

        iTweenEvent tweenEvent = item.GetComponent<iTweenEvent>();
        // The pop-up removes itself: the tween's end callback hands the item back to ObjectPool.
        tweenEvent.AddEndCallback(() =>
            {
                ObjectPool.PoolDestroy(item);
            });

        switch (power)
        {
            case 1:
                item.transform.Find("Power_mini").gameObject.SetActive(true);
                break;
            case 2:
                item.transform.Find("Power_med").gameObject.SetActive(true);
                break;
            default:
                item.transform.Find("Power_high").gameObject.SetActive(true);
                break;
        }
        // Random.Range with ints excludes the upper bound, so the spin is a whole degree from 0 to
        // 359.
        Vector3 eulerAngle = new Vector3(0, 0, Random.Range(0, 360));
        item.transform.localRotation = Quaternion.Euler(eulerAngle);
        item.transform.localPosition = new Vector3(col, row, 0);
        // Playing starts only after rotation and position are set, so the tween starts from the
        // final placement.
        tweenEvent.Play();
    }

    /// <summary>
    /// Grid-coordinate form: row 3, col 5 becomes local position (5, 3, 0); no sorting layer and no
    /// rotation are passed on.
    /// </summary>
    public GameObject ShowEffectAndDestroy(string path, int row, int col, float delay = 0, float duration = 1, float scale = 1, Transform parent = null)
    {
        Vector3 curPos = new Vector3(col, row, 0);
        return ShowEffectAndDestroy(path, curPos, delay, duration, scale, parent, null);
    }

    /// <summary>
    /// Entry point for timed effects. With delay 0 or less the effect is built now and returned;
    /// with a positive delay a coroutine builds it later and this returns null, so callers that
    /// need the object must pass no delay. A curRot of 12345 leaves the prefab's rotation
    /// unchanged.
    /// </summary>
    public GameObject ShowEffectAndDestroy(string path,
                                           Vector3 curPos,
                                           float delay = 0,
                                           float duration = 1,
                                           float scale = 1,
                                           Transform parent = null,
                                           string sortingLayer = null,
                                           float curRot = 12345)
    {
        if (delay > 0)
        {
            // The coroutine runs on this component, so destroying or disabling the controller
            // stops pending delayed effects.
            StartCoroutine(DelayShowEffectAndDestroy(path, curPos, delay, duration, scale, parent, sortingLayer, curRot));
            return null;
        }
        return DoShowEffectAndDestroy(path, curPos, duration, scale, parent, sortingLayer, curRot);
    }

    IEnumerator DelayShowEffectAndDestroy(string path,
                                          Vector3 curPos,
                                          float delay = 0,
                                          float duration = 1,
                                          float scale = 1,
                                          Transform parent = null,
                                          string sortingLayer = null,
                                          float curRot = 12345)
    {
        yield return new WaitForSeconds(delay);
        DoShowEffectAndDestroy(path, curPos, duration, scale, parent, sortingLayer, curRot);
    }

    /// <summary>
    /// Loads the prefab and returns null if it cannot be loaded. The steps are: local position,
    /// optional z rotation, optional sorting layer on the first Spine renderer, scaling of the
    /// transform, parenting, and then scaling of particle sizes. When duration is positive, an
    /// action chain waits, undoes both scalings and destroys the object. With duration 0 or less
    /// the effect is returned and stays until someone removes it, for example through
    /// DestroyEffect.
    /// </summary>
    private GameObject DoShowEffectAndDestroy(string path,
                                              Vector3 curPos,
                                              float duration = 1,
                                              float scale = 1,
                                              Transform parent = null,
                                              string sortingLayer = null,
                                              float curRot = 12345)
    {

        GameObject effect = AssetUtility.InstantiatePrefab(path);
        if (effect == null)
        {
            return null;
        }
        effect.transform.localPosition = curPos;
        // 12345 is the value that means no rotation was requested; any other value, 0 included,
        // sets the z angle.
        if (curRot != 12345)
        {
            effect.transform.localRotation = Quaternion.Euler(0, 0, curRot);
        }

        if (sortingLayer != null)
        {
            // Only the first SkeletonRenderer found in the hierarchy and the first Renderer
            // beneath it get the sorting layer; effects without Spine ignore the argument.
            SkeletonRenderer skeletonRen = effect.GetComponentInChildren<SkeletonRenderer>();
            if (skeletonRen != null)
            {
                Renderer ren = skeletonRen.gameObject.GetComponentInChildren<Renderer>();
                if (ren != null)
                {
                    ren.sortingLayerName = sortingLayer;
                }
            }
        }

        // The original scale is kept so the delayed cleanup can put it back exactly.
        Vector3 originScale = effect.transform.localScale;
        if (scale != 1)
        {
            // Scaling is uniform: a prefab at (1, 2, 1) with scale 1.4 becomes (1.4, 2.8, 1.4).
            effect.transform.localScale = new Vector3(originScale.x * scale, originScale.y * scale, originScale.z * scale);
        }

        if (parent == null)
        {
            TransformUtil.AddChild(gridEffectsHolder, effect.transform, false);
        }
        else
        {
            TransformUtil.AddChild(parent, effect.transform, false);
        }
        // The transform scale does not change particle start sizes, so they are multiplied
        // separately; ScaleParticle does nothing when scale is 1.
        ScaleParticle(effect.transform, scale);

        if (duration > 0)
        {
            // Cleanup runs on the effect itself after duration seconds: restore the scale, divide
            // particle sizes by the same factor (1.4 then 1/1.4), then destroy.
            effect.RunActions(new MTDelayTime(duration), new MTCallFunc(() =>
                                                         {
                // The effect may already be gone by the time the delay ends, so the restore is
                // skipped in that case.
                if (effect != null)
                {
                    effect.transform.localScale = originScale;
                    ScaleParticle(effect.transform, 1.0f / scale);
                }
                                                         }), new MTDestroy());
        }

        return effect;
    }

    /// <summary>
    /// Multiplies startSize of every ParticleSystem found under curTransform, walking all
    /// descendants depth-first. The root's own ParticleSystem is not touched, only those on its
    /// children and deeper. Calling again with the reciprocal factor undoes the change.
    /// </summary>
    public void ScaleParticle(Transform curTransform, float scale = 1)
    {
        if (scale == 1)
        {
            return;
        }
        int childNum = curTransform.childCount;
        for (int i = 0; i < childNum; i++)
        {
            Transform child = curTransform.GetChild(i);
            ParticleSystem particle = child.gameObject.GetComponent<ParticleSystem>();
            if (particle != null)
            {
                // Changes are cumulative: two calls with 2 make a size of 0.5 into 2.
                particle.startSize *= scale;
            }

            ScaleParticle(child, scale);
        }
    }

    /// <summary>
    /// Removes an effect that was shown with a scale and no automatic cleanup. It first divides the
    /// transform and particle sizes by scale, which mirrors what DoShowEffectAndDestroy applied,
    /// then returns the object to the pool. scale must be the same value used when showing.
    /// </summary>
    public void DestroyEffect(GameObject effect, float scale = 1.0f)
    {
        if (scale != 1)
        {
            Vector3 effectScale = effect.transform.localScale / scale;
            effect.transform.localScale = effectScale;
            ScaleParticle(effect.transform, 1 / scale);
        }

        ObjectPool.PoolDestroy(effect);
    }

    /// <summary>
    /// Like AddItweenPathEffect, but the caller supplies the already-built effect object and a
    /// callback that runs when the tween time has passed. Hierarchy built here: gridEffectsHolder,
    /// then a new empty object at start, then the path prefab at its origin, then the effect at the
    /// path's origin. Returns the tween's time, or 0 when the path prefab has no iTweenEvent.
    /// </summary>
    public float AddItweenPathEffectToEffectWithCallBack(GameObject effectPathGO, string itweenPath, string flyPath, Vector3 start, Vector3 end, bool refect, MTCallFunc callBack)
    {
        GameObject pathGo = AssetUtility.InstantiatePrefab(itweenPath);
        GameObject effectGo = new GameObject();
        TransformUtil.AddChild(gridEffectsHolder, effectGo.transform, false);
        effectGo.transform.localPosition = start;

        TransformUtil.AddChild(effectGo.transform, pathGo.transform, false);
        pathGo.transform.localPosition = Vector3.zero;

        TransformUtil.AddChild(pathGo.transform, effectPathGO.transform, false);
        effectPathGO.transform.localPosition = Vector3.zero;

        iTweenEvent tweenEvent = pathGo.GetComponent<iTweenEvent>();
        float delay = 0f;
        if ( tweenEvent != null )
        {
            // The tween reads its path name and target from Values, so both must be set before
            // Play.
            tweenEvent.Values["path"] = flyPath;
            tweenEvent.SetTargetPos(end, refect);

            // The tween's own time value also sets how long the wrapper object lives.
            delay = (float)tweenEvent.Values["time"];
            tweenEvent.Play();
        }

        // The callback runs after the flight time and before the wrapper, with the path and effect
        // under it, is destroyed.
        effectGo.RunActions(new MTDelayTime(delay), callBack, new MTDestroy());

        return delay;
    }

    /// <summary>
    /// Builds a fish element of the given colour with no bomb type, placed at the grid cell, and
    /// parents its view to the grid effect layer so it can be animated as a projectile; the caller
    /// owns the returned view.
    /// </summary>
    public Element CreateCloverAsMissile(int row, int col, ElementColor color)
    {
        var missileModel = ElementModel.CreateFish(color, BombType.None);
        missileModel.SetPosition(row, col);
        var view = AssetUtility.CreateElement(missileModel);
        TransformUtil.AddChild(gridEffectsHolder, view.transform, false);
        return view;
    }

    /// <summary>
    /// Flies a particle prefab along a named iTween path from start by the offset end. The effect
    /// rides on the path object, which sits under a temporary wrapper placed at start. The wrapper
    /// is destroyed once the tween time has passed, taking the path and effect with it. Returns
    /// that time, or 0 if the path prefab has no iTweenEvent, in which case the wrapper is
    /// destroyed almost at once.
    /// </summary>
    public float AddItweenPathEffect(string itweenPath, string flyPath, string effectPath, Vector3 start, Vector3 end, bool refect)
    {
        GameObject pathGo = AssetUtility.InstantiatePrefab(itweenPath);
        GameObject effectGo = AssetUtility.InstantiatePrefab(effectPath);

        GameObject tempEffect = new GameObject();
        TransformUtil.AddChild(gridEffectsHolder, tempEffect.transform, false);
        tempEffect.transform.localPosition = start;
        TransformUtil.AddChild(tempEffect.transform, pathGo.transform, false);
        pathGo.transform.localPosition = Vector3.zero;
        TransformUtil.AddChild(pathGo.transform, effectGo.transform, false);
        effectGo.transform.localPosition = Vector3.zero;
        iTweenEvent tweenEvent = pathGo.GetComponent<iTweenEvent>();
        float delay = 0f;
        if ( tweenEvent != null )
        {
            tweenEvent.Values["path"] = flyPath;
            // refect is passed through to the tween; PlayTriggerFlyAnim sets it when the target
            // lies to the left.
            tweenEvent.SetTargetPos(end, refect);
            delay = (float)tweenEvent.Values["time"];
            tweenEvent.Play();
        }

        tempEffect.RunActions(new MTDelayTime(delay), new MTDestroy());

        return delay;
    }

    /// <summary>
    /// Flies a purple jelly element with a popcorn particle attached from startPos to the grid cell
    /// end (col as x, row as y) and returns the flight time.
    /// </summary>
    public float PopcornFlyCurve(Vector2 startPos, GridPosition end)
    {
        // GridPosition is turned into (col, row) so it matches the x/y order of startPos.
        Vector2 endPos = new Vector2(end.col, end.row);
        var popcornStyleModel = ElementModel.CreateJelly(ElementColor.Purple);
        var popcornBg = AssetUtility.CreateElement(popcornStyleModel).gameObject;
        popcornBg.transform.SetParent(gridEffectsHolder);
        popcornBg.transform.localPosition = new Vector3(startPos.x, startPos.y, 0);

        GameObject curEffect = AssetUtility.InstantiatePrefab("Effects/Particle/popcornbucket/PopcornBucket_fiying");
        curEffect.transform.SetParent(popcornBg.transform);
        curEffect.transform.localPosition = Vector3.zero;

        Vector2 flyDis = endPos - startPos;
        // The time grows with squared distance between 1 and 144. For example, an offset of (3, 4)
        // has sqrMagnitude 25, InverseLerp gives 24/143 ≈ 0.168, and the time is 0.8 + 0.2 × 0.168
        // ≈ 0.834 s. Anything at 12 cells or farther takes the full 1.0 s.
        float lerpSpeed = Mathf.InverseLerp(1, 144, flyDis.sqrMagnitude);
        float durationTime = Mathf.Lerp(0.8f, 1.0f, lerpSpeed);
        // Scale deltas of 1 are passed with the x and y offsets; AnimCurveManager drives the
        // movement from this info.
        AnimCurveInfo curveInfo = new AnimCurveInfo(popcornBg, flyDis.x, flyDis.y, 1.0f, 1.0f, durationTime);
        curveInfo.endCallBack = () =>
        {
            // On arrival the first child of the jelly view is hidden, and the whole object is
            // destroyed 0.3 s later.
            popcornBg.transform.GetChild(0).gameObject.SetActive(false);
            popcornBg.RunActions(new MTDelayTime(0.3f), new MTCallFunc(() =>
                {
                    Destroy(popcornBg);
                }));

        };
        string curveName = "PopcornFlyCurve";

        AnimCurveManager.Current.CurveFlyTo(curveInfo, curveName);

        return durationTime;
    }

    /// <summary>
    /// For jam jars and popcorn buckets, flies a particle from the element's cell to endPos and
    /// returns the flight time; other types play nothing and return 0. end is an offset, not an
    /// absolute cell. A target less than 2 columns away uses flying_path2, for example column 3 to
    /// column 4 gives end.x = 1. Farther targets use flying_path1, and a negative end.x turns on
    /// the refect flag.
    /// </summary>
    public float PlayTriggerFlyAnim(ElementModel elementModel, GridPosition endPos)
    {
        float delayTime = 0.0f;
        Vector3 startPos = new Vector3(elementModel.col, elementModel.row, 0);
        Vector3 end = new Vector3(endPos.col - startPos.x, endPos.row - startPos.y, 0);
        string itweenPath = "flying_path1";
        switch (elementModel.type)
        {
            case ElementType.JamJar:
                if (Mathf.Abs(end.x) < 2)
                {
                    itweenPath = "flying_path2";
                }
                delayTime = AddItweenPathEffect("Effects/Path/flying_GameObject_1",
                                                itweenPath,
                                                "Effects/Particle/jam/jam_flying",
                                                startPos,
                                                end,
                                                end.x < 0);
                break;
            case ElementType.PopcornBucket:
                if (Mathf.Abs(end.x) < 2)
                {
                    itweenPath = "flying_path2";
                }
                delayTime = AddItweenPathEffect("Effects/Path/flying_GameObject_1",
                                                itweenPath,
                                                "Effects/Particle/popcorn_flying/popcorn_flying",
                                                startPos,
                                                end,
                                                end.x < 0);
                break;
        }

        return delayTime;
    }

    /// <summary>
    /// Plays the sound and break effect for a hit obstacle at its view position with z set to 0.
    /// Bubbles react only when hp is 1. Pretzels and chains react at any hp and share the pretzel
    /// sound and effect. Other obstacle types play nothing.
    /// </summary>
    public void PlayBreakObstacleEffect(Obstacle view, int hp)
    {
        ObstacleModel model = view.obstacle;
        string effectPath = null;
        if(hp == 1)
        {
            switch(model.type)
            {
                case ObstacleType.Bubble:
                    {
                        SoundManager.Instance.CollectBubble();
                        effectPath = "Effects/Particle/Bubble/bubble_break";
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        // This switch runs whatever hp is, and its cases never overlap the bubble case, so a path
        // chosen above is not replaced.
        switch (model.type)
        {
            case ObstacleType.Pretzel:
                {
                    SoundManager.Instance.BreakPretzel();
                    effectPath = "Effects/Particle/Pretzel/pretzel_break";
                }
                break;
            case ObstacleType.Chain:
                {
                    SoundManager.Instance.BreakPretzel();
                    effectPath = "Effects/Particle/Pretzel/pretzel_break";
                }
                break;
        }

        if(effectPath != null)
        {
            Vector3 effectPos = view.transform.localPosition;
            effectPos.z = 0;
            this.ShowEffectAndDestroy(effectPath, effectPos);
        }
    }

    /// <summary>
    /// Plays the sound and removal effect for an element that is hit, chosen by type and often by
    /// hp. scale stays -1 unless a type sets it, which sends the call through the default scale of
    /// 1. Some types only play a sound, such as PopcornBucket, AddStep and FireWork. Only types
    /// with a path spawn a prefab at the view's position with z set to 0.
    /// </summary>
    public void PlayElimElementEffect(Element view)
    {
        ElementModel model = view.element;
        string effectPath = null;
        float scale = -1;
        switch(model.type)
        {
            case ElementType.Jelly:
                if(model.color == ElementColor.MagicMirror)
                {
                    effectPath = "Effects/Particle/FireworkPillows/FireworkPillows_eliminate";
                }
                else
                {
                    // The colour's enum number is part of the prefab name, so each colour needs
                    // its own brick prefab.
                    effectPath = "Effects/Particle/brick_eliminate/brick" + (int)model.color + "_eliminate";
                }
                    break;
            case ElementType.CupCake:
                SoundManager.Instance.ElimTeaCup();
                effectPath = "Effects/Particle/cake/cake_break";
                scale = 1.4f;
                break;
            case ElementType.Waffle:
                SoundManager.Instance.ElimBook();
                // hp 5 and 6 have their own prefabs, 2 to 4 share one, and every other value, 1, 0
                // and anything above 6 included, uses waffle1_break.
                if(model.hp == 5)
                {
                    effectPath = "Effects/Particle/Waffle/waffle5_break";
                }
                else if(model.hp == 6)
                {
                    effectPath = "Effects/Particle/Waffle/waffle6_break";
                }
                else if(model.hp >= 2 && model.hp <= 4)
                {
                    effectPath = "Effects/Particle/Waffle/waffle4_2_break";
                }
                else
                {
                    effectPath = "Effects/Particle/Waffle/waffle1_break";
                }
                break;
            case ElementType.MiceBox:
                SoundManager.Instance.ElimMiceBox(model.hp);
                // The prefab index is one more than the current hp: hp 2 loads MiceBox_broken_3.
                effectPath = "Effects/Particle/MiceBox_broken/MiceBox_broken_" + (model.hp + 1);
                break;
            case ElementType.HoneyJar:
                SoundManager.Instance.BreakHoneyJar();
                effectPath = "Effects/Particle/honeyJar/honey_jar_break";
                break;
            case ElementType.JamJar:
                SoundManager.Instance.JamJarGrowUp();
                effectPath = "Effects/Particle/jam/jam_jar_strike";
                break;
            case ElementType.PopcornBucket:
                SoundManager.Instance.PopcornBucketGrowUp();
                break;
            case ElementType.FlyMob:
                {
                    // Only a fly mob whose hp reached 0 is moved onto the effect layer and gets a
                    // colour-numbered effect; hits that leave hp above 0 play nothing here.
                    if (model.hp == 0)
                    {
                        TransformUtil.AddChild(gridEffectsHolder, view.transform, false);
                        effectPath = "Effects/Particle/fly_mob/eliminate_effect_" + (int)model.color;
                    }
                }
                break;
            case ElementType.CottonCandy:
                SoundManager.Instance.ElimCotton();
                effectPath = "Effects/Particle/CottonCandy/CottonCandy_eliminate";
                scale = 1.6f;
                break;
            case ElementType.Gift:
                effectPath = "Effects/Particle/gift/gift_eliminate_" + (int)model.color;
                break;
            case ElementType.Lock:
                SoundManager.Instance.ElimTeaCup();
                effectPath = "Effects/Particle/cake/cake_break";
                scale = 1.4f;
                break;
            case ElementType.AddStep:
                SoundManager.Instance.ElimAddStep();
                break;
            case ElementType.ColorCopier:
                effectPath = "Effects/Particle/Mirror/Mirror_1";
                break;
            case ElementType.Stone:
                // The stone effect and sound both take the current hp, so each hp value needs its
                // own prefab.
                effectPath = "Effects/Particle/stone/stone_eliminate_" + model.hp;
                SoundManager.Instance.StoneElim(model.hp);
                break;
            case ElementType.Button:
                // hp 2 uses Button_3_2_0. hp 0 picks by lastHp: above 2 uses Button_3_4_0,
                // otherwise Button_1_2_0. Any other hp uses Button_4_32_1_0.
                if (model.hp == 2)
                {
                    effectPath = "Effects/Particle/Button/Button_3_2_0";
                }
                else if(model.hp == 0)
                {
                    if(model.lastHp > 2)
                    {
                        effectPath = "Effects/Particle/Button/Button_3_4_0";
                    }
                    else
                    {
                        effectPath = "Effects/Particle/Button/Button_1_2_0";
                    }
                }
                else 
                {
                    effectPath = "Effects/Particle/Button/Button_4_32_1_0";
                }
                SoundManager.Instance.ElimButton();
                break;
            case ElementType.AntiqueBox:
                scale = 1.4f;
                effectPath = "Effects/Particle/antiquebox/antiquebox_break";
                // Works with hp + 1. 5 or 1 appends the number (antiquebox_break5). 4 or 3 share
                // antiquebox_break4_3, since 4 + "_" becomes "4_" before 3 is added. 2 appends
                // 2_has only when the grid cell holds an Antique collection. Every other value
                // shows no effect but still plays the sound.
                int hp = model.hp + 1;
                SoundManager.Instance.ElimAntiqueBox(hp);
                if(hp == 5 || hp == 1)
                {
                    effectPath += hp;
                }
                else if(hp == 4 || hp == 3)
                {
                    effectPath += 4 + "_" + 3;
                }
                else if(hp == 2)
                {
                    // Reads the live grid through LevelController, so this branch needs a current
                    // level with a grid view.
                    GridModel gm = LevelController.Current.currGridView.model;
                    CellModel cm = gm.GetCellAt(model.row, model.col);
                    if(cm.collectionModel != null && cm.collectionModel.type == CollectionType.Antique)
                    {
                        effectPath += 2 + "_has";
                    }
                    else
                    {
                        effectPath = null;
                    }
                }
                else
                {
                    effectPath = null;
                }
                break;
            case ElementType.FireWork:
                {
                    // Only chooses the candle sound by hp; no effect prefab is shown.
                    if (model.hp >= 1)
                    {
                        SoundManager.Instance.PlayCandelabraSound(SoundManager.CandelabraSoundType.LitFirstOrSecondCandle);
                    }
                    else
                    {
                        SoundManager.Instance.PlayCandelabraSound(SoundManager.CandelabraSoundType.LitThirdCandle);
                    }
                }
                break;
            default:
                break;
        }

        if(effectPath != null)
        {
            Vector3 effectPos = view.transform.localPosition;
            effectPos.z = 0;
            // The call with a scale also passes 0 for the delay and the default duration of 1
            // before the scale.
            if (scale >= 0)
            {
                this.ShowEffectAndDestroy(effectPath, effectPos, 0, 1, scale);
            }
            else
            {
                this.ShowEffectAndDestroy(effectPath, effectPos);
            }
        }
    }

    /// <summary>
    /// Shows the break effect for an ice layer or honey addition at the view's position with z set
    /// to 0; tiles and other types show nothing.
    /// </summary>
    public void PlayCrushAdditionEffect(Addition view)
    {
        AdditionModel model = view.addition;
        string effectPath = null;
        switch (model.type)
        {
            case AdditionType.IceLayer:
                effectPath = "Effects/Particle/ice_layer/ice_layer_break";
                break;
            case AdditionType.Honey:
                effectPath = "Effects/Particle/honey/honey_break";
                break;
            case AdditionType.Tiles:
                break;
            default:
                break;
        }

        if (effectPath != null)
        {
            Vector3 effectPos = view.transform.localPosition;
            effectPos.z = 0;
            this.ShowEffectAndDestroy(effectPath, effectPos);
        }
    }

    /// <summary>
    /// Only honey spreading has an effect, started 0.2 s late; unlike the crush effect, the view's
    /// z is kept.
    /// </summary>
    public void PlayAddAdditionEffect(Addition view)
    {
        float delay = 0f;
        AdditionModel model = view.addition;
        string effectPath = null;

        switch (model.type)
        {
            case AdditionType.Honey:
                delay = 0.2f;
                effectPath = "Effects/Particle/honey/honey_spread";
                break;
            default:
                break;
        }

        if (effectPath != null)
        {
            this.ShowEffectAndDestroy(effectPath, view.transform.localPosition, delay);
        }
    }

    /// <summary>
    /// Plays the creation sound of a new bomb by its subtype and the bomb-form effect, or only a
    /// sound for fish, then always starts the view's own bomb animation. The bomb effect is
    /// parented to the element view itself at local z -0.001, so it moves with the element and is
    /// destroyed after 1 s.
    /// </summary>
    public void PlayComplexBornEffect(Element view)
    {
        ElementModel elementModel = view.element;
        string effectPath = null;
        switch (elementModel.type)
        {
            case ElementType.Bomb:
                effectPath = "Effects/Particle/bomb/bomb";
                // subType is read as a BombType; a subtype without a case still gets the effect
                // but no sound.
                switch ((BombType)elementModel.subType)
                {
                    case BombType.Horizontal:
                    case BombType.Vertical:
                        SoundManager.Instance.CreateStripedBomb();
                        break;

                    case BombType.Square:
                        SoundManager.Instance.CreateSquareBomb();
                        break;

                    case BombType.Color:
                        SoundManager.Instance.CreateColorBomb();
                        break;

                    case BombType.Cross:
                        SoundManager.Instance.CreateCrossBomb();
                        break;
                }

                break;

            case ElementType.Fish:
                SoundManager.Instance.CreateQuadBomb();
                break;
        }
        if (effectPath != null)
        {
            Vector3 pos = new Vector3(0, 0, -0.001f);
            this.ShowEffectAndDestroy(effectPath, pos, 0, 1, 1, view.transform);
        }
        view.ShowBombAnim();
    }

    /// <summary>
    /// Shows the bomb-form prefab at a cell for 1 s, under parent or under the grid layer when
    /// parent is null.
    /// </summary>
    public void ShowBombFormEffect(int row, int col, Transform parent = null)
    {
        string effectPath = "Effects/Particle/bomb/bomb";
        ShowEffectAndDestroy(effectPath, row, col, 0, 1, 1, parent);
    }

    public void ShowJamSpreadEffect(int row, int col)
    {
        string effectPath = "Effects/Particle/jam/jam_spread";
        // Lasts 5 s, longer than the default 1 s of most grid effects.
        ShowEffectAndDestroy(effectPath, row, col, 0, 5, 1);
        SoundManager.Instance.SprawJam();
    }

    public void ShowJellyElimEffect(ElementColor color, int row, int col)
    {
        string effectPath = "Effects/Particle/brick_eliminate/brick" + (int)color + "_eliminate";
        ShowEffectAndDestroy(effectPath, row, col);
    }

    public void ShowGiftElimEffect(ElementColor color, int row, int col)
    {
        string effectPath = "Effects/Particle/gift/gift_eliminate_" + (int)color;
        ShowEffectAndDestroy(effectPath, row, col);
    }

    /// <summary>
    /// Line-clear effect for a horizontal bomb lasting 2 s. MagicMirror uses the FireworkPillows
    /// prefab; other colours use zha_heng, with _cai appended when madeByColorBomb is set.
    /// </summary>
    public void ShowHBombEffect(ElementColor color, int row, int col, float scale = 1, bool madeByColorBomb = false)
    {
        string effectPath;
        if(color == ElementColor.MagicMirror)
        {
            effectPath = "Effects/Particle/FireworkPillows/FireworkPillows_heng";
        }
        else
        {
            effectPath = "Effects/Particle/explode_striped_hop/zha_heng";
            if (madeByColorBomb)
            {
                effectPath += "_cai";
            }
        }
        ShowEffectAndDestroy(effectPath, row, col, 0, 2, scale);
    }

    /// <summary>
    /// Vertical counterpart of ShowHBombEffect with the same colour and madeByColorBomb rules,
    /// using zha_shu.
    /// </summary>
    public void ShowVBombEffect(ElementColor color, int row, int col, float scale = 1, bool madeByColorBomb = false)
    {
        string effectPath;

        if(color == ElementColor.MagicMirror)
        {
            effectPath = "Effects/Particle/FireworkPillows/FireworkPillows_shu";
        }
        else
        {
            effectPath = "Effects/Particle/explode_striped_hop/zha_shu";
            if (madeByColorBomb)
            {
                effectPath += "_cai";
            }
        }

        ShowEffectAndDestroy(effectPath, row, col, 0, 2, scale);
    }

    /// <summary>
    /// Spawns four 2 s line effects at the same cell with the same scale: horizontal, vertical and
    /// two diagonals.
    /// </summary>
    public void ShowEightDirectionBombEffect(ElementColor color, int row, int col, float scale = 1)
    {
        color = ElementColor.Blue;
        string horEffectPath = "Effects/Particle/explode_striped/brick" + (int)color + "_horizontal";
        ShowEffectAndDestroy(horEffectPath, row, col, 0, 2, scale);

        string verEffectPath = "Effects/Particle/explode_striped/brick" + (int)color + "_vertical";
        ShowEffectAndDestroy(verEffectPath, row, col, 0, 2, scale);

        string seEffectPath = "Effects/Particle/explode_striped/brick1_northEast";
        ShowEffectAndDestroy(seEffectPath, row, col, 0, 2, scale);

        string swEffectPath = "Effects/Particle/explode_striped/brick1_northWest";
        ShowEffectAndDestroy(swEffectPath, row, col, 0, 2, scale);
    }

    /// <summary>
    /// Plays the bomb_square animation once on track 0 of the SpineZhaShizi prefab for 2 s. The
    /// effect is used straight away, so it relies on no delay and on the prefab loading.
    /// </summary>
    public void ShowSBombEffect(ElementColor color, int row, int col)
    {
        string effectPath = "Effects/Spine/Bomb/SpineZhaShizi";
        GameObject effect = ShowEffectAndDestroy(effectPath, row, col, 0, 2);
        SkeletonAnimation anim = effect.GetComponent<SkeletonAnimation>();
        anim.AnimationState.SetAnimation(0, "bomb_square", false);
    }

    /// <summary>
    /// Layers three prefabs at one position: two particle parts living 2.3 s and 2.1 s and a Spine
    /// part living 2.3 s.
    /// </summary>
    public void ShowColorWithColorCombination(Vector3 curPos)
    {
        string effectPath = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_1_a";
        ShowEffectAndDestroy(effectPath, curPos, 0, 2.3f);

        string effectPath1 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_1_b";
        ShowEffectAndDestroy(effectPath1, curPos, 0, 2.1f);

        string effectPath2 = "Effects/Spine/SpecialEffect/ColorBomb_ColorBomb";
        ShowEffectAndDestroy(effectPath2, curPos, 0, 2.3f);
    }

    public void ShowCommonCombination(Vector3 curPos)
    {
        string effectPath = "Effects/Particle/move_combination/move_combination_1";
        ShowEffectAndDestroy(effectPath, curPos, 0, 3);
    }

    public void ShowColorWithColorExplosion(Vector3 curPos)
    {
        string effectPath = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_2";
        // The 2.1 s delay equals the lifetime of the _1_b layer in ShowColorWithColorCombination;
        // this call returns nothing because the effect is built later.
        ShowEffectAndDestroy(effectPath, curPos, 2.1f, 2);
    }

    public void ShowColorWithColorExplosionMagicMirror(Vector3 curPos)
    {
        string effectPath = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_2";
        // Same prefab and 2 s lifetime as ShowColorWithColorExplosion, but shown at once.
        ShowEffectAndDestroy(effectPath, curPos, 0, 2);
    }

    /// <summary>
    /// Plays a Spine square explosion for 1.5 s whose animation grows with power: 1 gives 3x3, 2
    /// gives 5x5, 3 gives 7x7.
    /// </summary>
    public void ShowSquareWithSquare(Vector3 curPos, ElementColor color, int power = 2)
    {
        string effectPath = "Effects/Spine/Bomb/SpineZhaSquare";
        float duration = 1.5f;
        string animName = null;
        if (power == 1)
        {
            animName = "bomb_cross_3x3";
        }
        else if (power == 2)
        {
            animName = "bomb_cross_5x5";
        }
        else if (power == 3)
        {
            animName = "bomb_cross_7x7";
        }
        GameObject goEffect = ShowEffectAndDestroy(effectPath, curPos, 0, duration, 1);
        SkeletonAnimation anim = goEffect.GetComponent<SkeletonAnimation>();
        anim.AnimationState.SetAnimation(0, animName, false);
        // Updating by zero seconds applies the newly set animation to the skeleton before it is
        // next drawn.
        anim.Update(0);
    }

    /// <summary>
    /// Spawns a colour-numbered square explosion at the midpoint of two cells, scaled by 1.67. A
    /// colour of None falls back to Blue. For example, cells (3, 5) and (4, 5) give position (5,
    /// 3.5, 0).
    /// </summary>
    public void ShowSquareWithSquare(int row1, int col1, int row2, int col2, ElementColor color)
    {
        if(color == ElementColor.None)
        {
            color = ElementColor.Blue;
        }
        string effectPath = "Effects/Particle/explode_square/brick" + (int)color + "_square";
        Vector3 curPos = new Vector3((col1 + col2) / 2.0f, (row1 + row2) / 2.0f, 0);

        ShowEffectAndDestroy(effectPath, curPos, 0, 1, 1.67f);
    }

    /// <summary>
    /// Plays the honey burst twice at one cell, each with scale 0.61 and a life of 1.08 s. One copy
    /// is flipped on x, so together they splash both ways. Both are turned by angle degrees about
    /// z, and either copy is skipped if its prefab fails to load.
    /// </summary>
    public void ShowSplashHoneyEffect(int row, int col, int angle)
    {
        GameObject honeyEffectPath1 = ShowEffectAndDestroy("Level/Effect/HoneyExplode", row, col, 0, 1.08f, 0.61f);
        if (honeyEffectPath1 != null)
        {
            honeyEffectPath1.ShowSpineAnim("honey_jar_horizontal");

            Vector3 localScale = honeyEffectPath1.transform.localScale;
            // Negating x keeps the size but flips the sprite horizontally.
            localScale.x = -localScale.x;
            honeyEffectPath1.transform.localScale = localScale;
            honeyEffectPath1.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }

        GameObject honeyEffectPath2 = ShowEffectAndDestroy("Level/Effect/HoneyExplode", row, col, 0, 1.08f, 0.61f);
        if (honeyEffectPath2 != null)
        {
            honeyEffectPath2.ShowSpineAnim("honey_jar_horizontal");
            honeyEffectPath2.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }

    public void ShowShuffleElim(Vector3 pos)
    {
        string effectPath = "Level/Grid/shuffle_top";
        // Uses the AboveGrid sorting layer, 0.6 scale and a 2.5 s life.
        GameObject item = ShowEffectAndDestroy(effectPath, pos, 0, 2.5f, 0.6f, null, "AboveGrid");
        if (item != null)
        {
            SkeletonAnimation sa = item.GetComponentInChildren<SkeletonAnimation>();
            if (sa != null)
            {
            }
        }
    }

    public void ShowShuffleHoleElim(Vector3 pos)
    {
        string effectPath = "Effects/Particle/shuffle_bottom/shuffle_bottom";
        // Same layer and scale as ShowShuffleElim but lives 4 s.
        ShowEffectAndDestroy(effectPath, pos, 0, 4, 0.6f, null, "AboveGrid");
    }

    /// <summary>
    /// Sends item along a 0.8 s bezier curve from its world position to the top bar slot of target
    /// targetIndex. Over the first half the item grows to 1.4 × scaleRate, then settles to 1.1 ×
    /// scaleRate, and at the end it is destroyed. The target change is sent with the same 0.8 s
    /// delay so the counter changes when the item arrives.
    /// </summary>
    public void ItemFlyToTarget(GameObject item, int targetIndex, Transform parent, float scaleRate=1)
    {
        var target = LevelController.Current.level.targets[targetIndex];
        var targetPos = LevelTopBar.Current.GetRequireTargetPos(targetIndex);

        float duration = 0.8f;
        // The two BesizeControlConfig values shape the curve's two control points.
        var bezier = EffectUtil.CreateBesizeAction(parent, item.transform.position, targetPos, duration,
                                                   new BesizeControlConfig(30, 50, -0.3f, -0.2f), 
                                                   new BesizeControlConfig(30, 40, 0.4f, 0.5f)
                                                  );

		var skeletonRenderer = item.GetComponentInChildren<SkeletonRenderer>();
		if(skeletonRenderer != null)
		{
			var renderer = skeletonRenderer.gameObject.GetComponentInChildren<Renderer>();
			if(renderer != null)
			{
				// Moves the first Spine renderer onto AboveGrid so the flying item draws over the
				// grid.
				renderer.sortingLayerName = "AboveGrid";
			}
		}

        // World position is kept when reparenting, and only z is then set to 0.
        item.transform.SetParent(parent, true);
        item.transform.SetPositionZ(0);
        // MTSpawn runs the path and the scale sequence together, and MTDestroy runs only after
        // both finish.
        item.RunActions(
            new MTSpawn(
                bezier,
                new MTSequence(
                    new MTScaleTo(duration * 0.5f, 1.4f* scaleRate),
                    new MTScaleTo(duration * 0.5f, 1.1f* scaleRate)
                )
            ),
            new MTDestroy()
        );

        ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true), duration);
    }

    /// <summary>
    /// Flies a collected object to target targetIndex on a named animation curve, under
    /// uiEffectsHolder. Flight time rises from 1 s to 1.5 s with distance. With scale true the
    /// curve starts from 0.3 scale. On arrival the object is destroyed or pooled after delayTime.
    /// With onPropChanged true the UI is told right away where the item starts, then after the
    /// flight time that the target changed.
    /// </summary>
    public void CollectionFlyToTargetByAnimCurve(GameObject obj, int targetIndex, bool onPropChanged = true, bool scale = true, float delayTime = 0, CollectionType colType = CollectionType.None, bool poolDestroy = false)
    {
        var targetPos = (Vector2)LevelTopBar.Current.GetRequireTargetPos(targetIndex);

        var skeletonRenderer = obj.GetComponentInChildren<SkeletonRenderer>();
        if (skeletonRenderer != null)
        {
            var rendererTemp = skeletonRenderer.gameObject.GetComponentInChildren<Renderer>();
            if (rendererTemp != null)
            {
                rendererTemp.sortingLayerName = "AboveGrid";
            }
        }

        obj.transform.SetParent(uiEffectsHolder, true);
        obj.transform.SetPositionZ(0);
        // After reparenting, the holder's SortingLayerHelper refreshes, which uiEffectsHolder must
        // carry.
        uiEffectsHolder.GetComponent<SortingLayerHelper>().Refresh();

        var flyDis = targetPos - new Vector2(obj.transform.position.x, obj.transform.position.y);
        // Squared distances of 25 or less give 1 s and 250 or more give 1.5 s. For example, an
        // offset of (6, 8) has sqrMagnitude 100, (100 - 25) / 225 ≈ 0.33, giving ≈ 1.17 s.
        var lerpSpeed = Mathf.InverseLerp(25, 250, flyDis.sqrMagnitude);
        var durationTime = Mathf.Lerp(1f, 1.5f, lerpSpeed);

        var startScale = new Vector2(1, 1);

        if (scale)
        {
            startScale = new Vector2(0.3f, 0.3f);
        }

        // The curve receives the difference between the current scale and startScale; a scale of 1
        // with scale on gives 0.7.
        var deltaX = obj.transform.localScale.x - startScale.x;
        var deltaY = obj.transform.localScale.y - startScale.y;
        var curveInfo = new AnimCurveInfo(obj, flyDis.x, flyDis.y, deltaX, deltaY, durationTime);
        curveInfo.startScale = startScale;
        curveInfo.endCallBack = () =>
        {
            if (poolDestroy)
            {
                AssetUtility.PoolDestroy(obj, delayTime, false);
            }
            else
            {
                Destroy(obj, delayTime);
            }
        };



        string curveName = "CollectionFlyCurve";
        // Toy unicorns use CollectionFlyCurve1; every other type uses CollectionFlyCurve.
        if (colType == CollectionType.ToyUnicorn)
        {
            curveName = "CollectionFlyCurve1";
        }

        AnimCurveManager.Current.CurveFlyTo(curveInfo, curveName);


        TargetModel target = LevelController.Current.level.targets[targetIndex];

        if (onPropChanged)
        {
            // The instant event carries the item's world position when the flight begins, read
            // before the curve has moved it.
            var targetPosEvent = new TargetModelInstantChangeInfo((Vector2)obj.transform.position);
            ModelBinder.OnPropChanged(ModelPropKey.LevelTargetsInstantly.ToString(), targetPosEvent, 0);

            ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true), durationTime);
        }
    }

    /// <summary>
    /// Shared core of the target-bound curve flights. It moves item under uiEffectsHolder at z 0,
    /// works out the time from squared distance as in CollectionFlyToTargetByAnimCurve, and starts
    /// the curve. On arrival it destroys or pools the item after destroyDelay and then runs
    /// callBack. Returns the flight time.
    /// </summary>
    float ItemFlyByAnimCurve(GameObject item, Vector2 targetPos, string curveName, float destroyDelay = 0, System.Action callBack = null, bool poolDestroy = false)
    {
        item.transform.SetParent(uiEffectsHolder, true);
        item.transform.SetPositionZ(0);
        uiEffectsHolder.GetComponent<SortingLayerHelper>().Refresh();

        var flyDis = targetPos - new Vector2(item.transform.position.x, item.transform.position.y);
        var minDuration = 1.0f;
        var maxDuration = 1.5f;

        // The music balloon curve gets 0.5 s more at both ends, 1.5 s to 2.0 s.
        if (curveName == commonCurves[2])
        {
            minDuration += 0.5f;
            maxDuration += 0.5f;
        }
        var lerpSpeed = Mathf.InverseLerp(25, 250, flyDis.sqrMagnitude);
        var durationTime = Mathf.Lerp(minDuration, maxDuration, lerpSpeed);

        // The item's current scale is passed as the scale delta, and no startScale is set here.
        var curveInfo = new AnimCurveInfo(item, flyDis.x, flyDis.y, item.transform.localScale.x, item.transform.localScale.y, durationTime);

        curveInfo.endCallBack = () =>
        {
            if (poolDestroy)
            {
                AssetUtility.PoolDestroy(item, destroyDelay, false);
            }
            else
            {
                Destroy(item, destroyDelay);
            }
            if (callBack != null)
            {
                callBack();
            }

        };

        AnimCurveManager.Current.CurveFlyTo(curveInfo, curveName);

        return durationTime;
    }

    /// <summary>
    /// Flies an exiting element to its target slot on ChandelierFlyCurve, which always falls in the
    /// 1 s to 1.5 s range. With inform set it sends the same instant and delayed target events as
    /// the other flights.
    /// </summary>
    public void ExitElementFlyToTargetByCurve(GameObject item, int targetIndex, float destroyDelay = 0, bool inform = true)
    {
        TargetModel target = LevelController.Current.level.targets[targetIndex];
        var targetPos = (Vector2)LevelTopBar.Current.GetRequireTargetPos(targetIndex);
        targetPos = new Vector2(targetPos.x,targetPos.y);

        var durationTime = ItemFlyByAnimCurve(item, targetPos, "ChandelierFlyCurve", destroyDelay);
        if (inform)
        {
            var targetPosEvent = new TargetModelInstantChangeInfo((Vector2)item.transform.position);
            ModelBinder.OnPropChanged(ModelPropKey.LevelTargetsInstantly.ToString(), targetPosEvent, 0);

            ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true), durationTime);
        }
    }

    /// <summary>
    /// Flies item on the common curve at curveIndex to either the target slot or, when moves is
    /// set, the moves panel. targetIndex is still read even in the moves case, so it must index an
    /// existing target. With inform set, the start position is sent at once and the target change
    /// after the flight time.
    /// </summary>
    public void ItemFlyToTargetByAnimCurve(GameObject item, int targetIndex, bool moves = false, float destroyDelay = 0, int curveIndex = 0, System.Action callBack = null, bool inform = true, bool poolDestory = false)
    {
        TargetModel target = LevelController.Current.level.targets[targetIndex];

        Vector2 targetPos;
        if(moves)
        {
            targetPos = (Vector2)LevelTopBar.Current.GetMovesPanelPos();
        }
        else
        {
            targetPos = (Vector2)LevelTopBar.Current.GetRequireTargetPos(targetIndex);
        }

        var durationTime = ItemFlyByAnimCurve(item, targetPos, commonCurves[curveIndex], destroyDelay, callBack, poolDestory);
        if (inform)
        {
            var targetPosEvent = new TargetModelInstantChangeInfo((Vector2)item.transform.position);
            ModelBinder.OnPropChanged(ModelPropKey.LevelTargetsInstantly.ToString(), targetPosEvent, 0);

            ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true), durationTime);
        }
    }

    public void RequireFlyDisposeElim(Vector3 targetPos, float scaleTo = 1)
    {
        // The world point is turned into the grid layer's local space, the space that
        // ShowEffectAndDestroy places effects in, and then flattened to z 0.
        targetPos = gridEffectsHolder.InverseTransformPoint(targetPos);
        targetPos.z = 0;

        string effectPath = "Effects/Particle/cloud/cloud";
        // The cloud effect lives 5 s at the given scale.
        ShowEffectAndDestroy(effectPath, targetPos, 0, 5, scaleTo);
    }
    /// <summary>
    /// Flies a progress particle from start to just below end under uiEffectsHolder at a steady 5
    /// units per second, then pools it with a 0.5 s delay and calls callback with progress. For
    /// example, 10 local units of travel take 2 s.
    /// </summary>
    public void ProgressIconCurveFly(Vector2 end, Vector2 start, System.Action<int> callback, int progress)
    {
        string path = "Effects/Particle/progressUI/progress_flying_hua";
        GameObject flyParticle = AssetUtility.InstantiatePrefab(path);
        flyParticle.transform.SetParent(Current.uiEffectsHolder);
        // start is a world position, while end is turned into the holder's local space so both
        // sides of the distance use the same space.
        flyParticle.transform.position = start;
        Vector3 endTemp =  flyParticle.transform.parent.InverseTransformPoint(end);
        // The end point sits 0.5 units below the converted end.
        endTemp = new Vector3(endTemp.x,endTemp.y - 0.5f,endTemp.z);

        var distance = (Vector2)(endTemp - flyParticle.transform.localPosition);
        float speed = 5;

        // Scale deltas are 0, so the particle keeps the startScale set on the next line for the
        // whole flight.
        AnimCurveInfo curveInfo = new AnimCurveInfo(flyParticle, distance.x, distance.y, 0, 0, distance.magnitude / speed);
        curveInfo.startScale = flyParticle.transform.localScale;
        curveInfo.endCallBack = () =>
        {
            ObjectPool.PoolDestroy(flyParticle, 0.5f);
            // The callback runs in the same arrival step that schedules the pooling, so it fires
            // while the particle is still visible.
            callback(progress);
        };

        string curveName = "Plus5FlyCurve";
        AnimCurveManager.Current.CurveFlyTo(curveInfo, curveName);
    }
}
