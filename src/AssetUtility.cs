/*
 * Builds the level's visual objects, icons and effect preload lists from prefab and sprite assets.
 * Most creators go through InstantiatePrefab, which first asks GameObjectPoolManager for a pooled
 * instance and only otherwise loads the prefab from an asset bundle or Resources and clones it;
 * PoolDestroy is the matching release. Grid creators usually reset the instantiated Spine object,
 * wrap it in a new container placed at (col, row) and attach a view component that holds the
 * model. Some mask the result against LevelController.Current.gridMask at once, while others store
 * the mask choice on the component. RefreshPreloadList rebuilds currPreloadDict from static
 * name-to-count tables according to what a GridConfig contains.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using CinemaDirector;
using QuabeRex.Utils;
using QuabeRex.Actions;
using UnityEngine;
using Spine;
using Spine.Unity;
using QuabeRex;

/// <summary>
/// Every member is static, so the sprite cache, the preload tables and currPreloadDict are shared
/// by all callers for the life of the process.
/// </summary>
public class AssetUtility
{
	/// <summary>
	/// Returns a pooled instance for assetName when the pool has one, otherwise a new clone. check
	/// decides how failures are handled: when true, an empty name or a failed load is reported
	/// through MTDebug.LogError instead of returning; when false, the method returns null instead.
	/// checkBundle = false skips the bundle lookup and forces Resources.Load, even for names the
	/// bundle manager knows.
	/// </summary>
	public static GameObject InstantiatePrefab(string assetName, bool check = true, bool checkBundle = true)
	{
		if (String.IsNullOrEmpty(assetName))
		{
			if (check)
			{
				MTDebug.LogError("AssetUtility::InstantiatePrefab: assetName = IsNullOrEmpty");
			}
			else
			{
				return null;
			}
		}
		// The pool is asked first, so a released object of the same name is reused. A pooled
		// object is returned as it is, without the PlayParticle call made on fresh clones, which
		// is why the Create methods below reset alpha and transform themselves.
		PooledObj pooledObj = GameObjectPoolManager.instance.Get(assetName);
		GameObject instanceGo = null;
		if (pooledObj == null)
		{
			GameObject perfab = null;
			// AssetBundleManager decides bundle membership per name; names it does not claim go to
			// Resources.Load, which treats the same string as a path relative to a Resources
			// folder.
			if (checkBundle && Singleton<AssetBundleManager>.Instance.IsBundleAsset(assetName))
			{
				perfab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(assetName, null);
				if (perfab == null)
				{
					if (check)
					{
						MTDebug.LogError("AssetUtility::InstantiatePrefab: AssetBundleManager.LoadAsset perfab = null, assetName = " + assetName);
					}
					else
					{
						return null;
					}
				}
			}
			else
			{
				perfab = Resources.Load<GameObject>(assetName);
				if (perfab == null)
				{
					if (check)
					{
						MTDebug.LogError("AssetUtility::InstantiatePrefab: Resources.Load perfab = null, assetName = " + assetName);
					}
					else
					{
						return null;
					}
				}
			}

			// Only this freshly cloned path calls PlayParticle on the new instance.
			instanceGo = GameObject.Instantiate(perfab);
			instanceGo.PlayParticle();
			return instanceGo;
		}
		return pooledObj.gameObject;
	}

	/// <summary>
	/// Counterpart to InstantiatePrefab: hands obj back to the pool so a later InstantiatePrefab
	/// with the same name can reuse it. When no pool manager instance exists, it destroys obj after
	/// delay seconds instead, and checkChildInPool then has no effect.
	/// </summary>
	public static void PoolDestroy(GameObject obj, float delay = 0f, bool checkChildInPool = false)
	{
		if (GameObjectPoolManager.instance != null)
		{
			GameObjectPoolManager.instance.Release(obj, delay, checkChildInPool);
		}
		else
		{
			GameObject.Destroy(obj, delay);
		}
	}
		
	/// <summary>
	/// Wraps the SpineButtonLine prefab in a new root named ButtonLine and returns that root, so
	/// callers move the wrapper and leave the pooled child's transform alone.
	/// </summary>
	public static GameObject CreateButtonLine()
	{
		var boardAcr = new GameObject("ButtonLine");
		var buttonLine = InstantiatePrefab("Level/Elements/SpineButtonLine");
		buttonLine.transform.SetParent(boardAcr.transform);
		return boardAcr.gameObject;
	}


	/// <summary>
	/// Returns the Cutscene component for name. An existing root-level object with that name is
	/// preferred; otherwise the prefab at CutsceneManager.GetPath(name) is instantiated. Returns
	/// null for an empty name, when neither lookup yields an object, or when the object has no
	/// Cutscene component.
	/// </summary>
	public static Cutscene GetCutscene(string name)
	{
		if (String.IsNullOrEmpty(name))
		{
			return null;
		}
		Cutscene cutscene = null;
		// The leading slash limits GameObject.Find to root objects, so a child with the same name
		// elsewhere in the hierarchy is not picked up.
		GameObject cutsceneObj = GameObject.Find("/" + name);
		if (cutsceneObj == null)
		{
			cutsceneObj = AssetUtility.InstantiatePrefab(CutsceneManager.GetPath(name));
		}
		if (cutsceneObj != null)
		{
			// Named as the Find above and CutsceneManager.Get look it up.
			cutsceneObj.name = name;
			cutscene = cutsceneObj.GetComponent<Cutscene>();
		}
		return cutscene;
	}

    /// <summary>
    /// Loads the collection prefab from Level/&lt;name&gt; and masks it against the current level's
    /// grid mask before returning, so LevelController.Current must be set when this is called.
    /// </summary>
    public static GameObject CreateCollection(string name)
    {
        var collectionObj = InstantiatePrefab("Level/" + name);

        LevelController.Current.gridMask.MaskGameObject(collectionObj);

        return collectionObj;
    }
    
    //目标要求
    public static GameObject CreateTargetSpine(TargetType type)
    {
        GameObject targetObj = null;
        switch (type)
        {
            case TargetType.Envelope:
                targetObj = InstantiatePrefab("Level/Require/require_envelope");
                break;
            case TargetType.Waffle:
                targetObj = InstantiatePrefab("Level/Require/require_waffle");
                break;
            case TargetType.Antique:
                targetObj = InstantiatePrefab("Level/Require/require_antique");
                break;
            case TargetType.Mice:
                targetObj = InstantiatePrefab("Level/Require/require_mice");
                break;
            case TargetType.EndlessWall:
                targetObj = InstantiatePrefab("Level/Require/require_musicNote");
                break;
            case TargetType.Button:
                targetObj = InstantiatePrefab("Level/Require/require_button");
                break;
            case TargetType.MusicNote:
                targetObj = InstantiatePrefab("Level/Require/require_Chandelier");
                break;
            case TargetType.Clock:
                targetObj = InstantiatePrefab("Level/Require/require_clock");
                break;
            default:
                string path = "Level/Require/require_element";
                targetObj = InstantiatePrefab(path);
                break;
        }
        return targetObj;
    }

    //传送带
    public static GameObject CreateConveyor(string name, GridPosition pos, Vector2 outDirection, bool isCounterClockWiseTurn, bool lowered)
    {
        var ConveyorObj = InstantiatePrefab("Level/Conveyor/" + name);

        var trans = ConveyorObj.transform;

        // lowered shifts the piece by 0.1 along local Z; this is the only depth difference the
        // method applies.
        float offsetZ = 0.0f;
        if (lowered)
        {
            offsetZ = 0.1f;
        }
        // Grid coordinates map column to X and row to Y, the convention most creators in this
        // class follow.
        trans.localPosition = new Vector3(pos.col, pos.row, offsetZ);

        float perfectDataScale = 1.0060976f;
        trans.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);

        if (isCounterClockWiseTurn)
        {
            // The mirror negates the already scaled X, giving -1.0060976 while Y stays positive.
            trans.localScale = new Vector3(-trans.localScale.x, trans.localScale.y, trans.localScale.z);
        }

        int angle = 0;

        if (outDirection == Vector2.up)
        {
            angle = isCounterClockWiseTurn ? 90 : -90;
        }
        else if (outDirection == Vector2.left)
        {
            angle = isCounterClockWiseTurn ? 180 : 0;
        }
        else if (outDirection == Vector2.right)
        {
            angle = isCounterClockWiseTurn ? 0 : 180;
        }
        else if (outDirection == Vector2.down)
        {
            angle = isCounterClockWiseTurn ? -90 : 90;
        }

        trans.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

        // The conveyor object itself is masked, after its transform is final; no container is
        // created here.
        LevelController.Current.gridMask.MaskGameObject(ConveyorObj);

        return ConveyorObj;
    }

    //地毯
    public static DyeRugView CreateDyeRug(DyeRug model, bool mask = true)
    {
        var path = "Level/Additions/SpineAddition";

        var perfectDataScale = 0.61f;

        var dyeRugObj = InstantiatePrefab(path);
        dyeRugObj.name = "SpineDyeRug";
        // Alpha, position, scale and rotation are all set because InstantiatePrefab may return a
        // pooled object without resetting it.
        dyeRugObj.SetAlpha(1);
        dyeRugObj.transform.localPosition = new Vector3(0, 0, 0);
        dyeRugObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        dyeRugObj.transform.localEulerAngles = new Vector3(0, 0, 0);


        // The grid position is kept on the container, while the Spine child keeps the zeroed local
        // transform set above.
        var addition = new GameObject();
        addition.name = "DyeRug" + model.color.ToString();
        addition.transform.localPosition = new Vector3(model.pos.col, model.pos.row, 0);
        addition.transform.AddChild(dyeRugObj.transform);
        var dyeRugView = addition.AddComponent<DyeRugView>();
        dyeRugView.model = model;
        if (mask)
        {
            LevelController.Current.gridMask.MaskGameObject(dyeRugObj);
        }
        else
        {
            LevelController.Current.gridMask.UnmaskGameObject(dyeRugObj);
        }
        return dyeRugView;
    }

    //道路
    public static RoadNodeView CreateRoadNodeView(RoadNodeModel model)
    {
        string roadPath = null;
        int spriteAngle = 0;
        switch (model.roadNodeType)
        {
            case RoadNodeModel.RoadNodeType.Normal:
                if (model.entrySide == model.exitSide)
                {
                    MTDebug.LogError("road node entry and exit is the same:" + model.row + " " + model.col);
                    return null;
                }
                // Only the sum is used, so swapping entry and exit yields the same piece and
                // angle; a sum not listed here leaves roadPath null.
                switch ((int)model.entrySide + (int)model.exitSide)
                {
                    case 2:
                    case 4:
                    case 6:
                        spriteAngle = 90;
                        roadPath = "Level/Road/RoadNodeNormal";
                        break;
                    case 8:
                    case 16:
                    case 24:
                        roadPath = "Level/Road/RoadNodeNormal";
                        break;
                    case 10:
                        roadPath = "Level/Road/RoadNodeTurn";
                        break;
                    case 12:
                        spriteAngle = 90;
                        roadPath = "Level/Road/RoadNodeTurn";
                        break;
                    case 18:
                        spriteAngle = 270;
                        roadPath = "Level/Road/RoadNodeTurn";
                        break;
                    case 20:
                        spriteAngle = 180;
                        roadPath = "Level/Road/RoadNodeTurn";
                        break;
                }
            break;
            // Head and CheckPointHead share the start platform. None of the non-Normal types sets
            // spriteAngle, so they keep 0.
            case RoadNodeModel.RoadNodeType.Head:
            case RoadNodeModel.RoadNodeType.CheckPointHead:
            roadPath = "Level/Road/PlatformBegin";
            break;
            case RoadNodeModel.RoadNodeType.CheckPointTail:
            roadPath = "Level/Road/PlatformEnd";
            break;
            case RoadNodeModel.RoadNodeType.Destination:
            roadPath = "Level/Road/Destination";
            break;
        }

        var roadNodeObj = InstantiatePrefab(roadPath);
        roadNodeObj.name = "RoadNode";
        // Position, scale and the chosen angle are all assigned because a pooled instance keeps
        // its previous transform.
        roadNodeObj.transform.localPosition = new Vector3(0, 0, 0);
        roadNodeObj.transform.localScale = new Vector3(1, 1, 1);
        roadNodeObj.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, spriteAngle);

        var container = new GameObject();
        container.name = model.name;
        container.transform.localPosition = new Vector3(model.col, model.row, 0);
        container.transform.AddChild(roadNodeObj.transform);
        var roadNodeView = container.AddComponent<RoadNodeView>();
        roadNodeView.model = model;
        // Unlike most creators here, the container is masked instead of the Spine child, and it
        // takes the model's name.
        LevelController.Current.gridMask.MaskGameObject(container);
        return roadNodeView;
    }
    
    //out泡泡
    public static OutBubbleNozzle CreateOutBubbleNozzle(OutBubbleNozzleModel model, bool mask)
    {
        // Same container pattern as CreateDyeRug but with no masking call. The mask choice is
        // stored on the OutBubbleNozzle as isGridMasked, and pooledObj keeps a direct reference to
        // the pooled Spine child.
        var path = "Level/OutElements/SpineOutBubbleNozzle";

        var perfectDataScale = 0.61f;

        var outBubbleNozzleObj = InstantiatePrefab(path);
        outBubbleNozzleObj.name = "SpineOutBubbleNozzle";
        outBubbleNozzleObj.transform.localPosition = new Vector3(0, 0, 0);
        outBubbleNozzleObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        outBubbleNozzleObj.transform.localEulerAngles = new Vector3(0, 0, 0);

        
        var addition = new GameObject();
        addition.name = model.name;
        addition.transform.localPosition = new Vector3(model.col, model.row, 0);
        addition.transform.AddChild(outBubbleNozzleObj.transform);
        var outBubbleNozzle = addition.AddComponent<OutBubbleNozzle>();
        outBubbleNozzle.model = model;
        outBubbleNozzle.isGridMasked = mask;
        outBubbleNozzle.pooledObj = outBubbleNozzleObj;
        
        return outBubbleNozzle;
    }

    //传送门
    public static PortalView CreatePortalIn(CellModel model)
    {
        var portalObj = InstantiatePrefab("Effects/Particle/Teleporters/Teleporters_htn");
        portalObj.name = "Portal." + model.row + "_" + model.col;

        var trans = portalObj.transform;
        trans.localPosition = new Vector3(model.col, model.row, 0);

        var view = portalObj.AddComponent<PortalView>();
        view.model = model;

        return view;
    }

    public static PortalView CreatePortal(CellModel model)
    {
        var portalObj = InstantiatePrefab("Level/OutElements/Teleporters");
        portalObj.name = "Portal." + model.row + "_" + model.col;

        var trans = portalObj.transform;
        trans.localPosition = new Vector3(model.col, model.row, 0);
        trans.localScale = new Vector3(0.61f, 0.61f, 0);

        var view = portalObj.AddComponent<PortalView>();
        view.model = model;

        return view;
    }

    public static PortalView CreatePortalOut(CellModel model)
    {
        var portalObj = InstantiatePrefab("Effects/Particle/Teleporters/Teleporters_top");
        portalObj.name = "Portal." + model.row + "_" + model.col;

        var trans = portalObj.transform;
        trans.localPosition = new Vector3(model.col, model.row, 0);

        var view = portalObj.AddComponent<PortalView>();
        view.model = model;

        return view;
    }

    //出口传送门箭头
    public static GameObject CreateExit(CellModel model)
    {
        // The prefab root must carry the SkeletonAnimation, since GetComponent reads only the
        // root. The looping still animation is set on track 0 at once, replacing whatever a reused
        // instance was playing on that track.
        var exitObj = InstantiatePrefab("Level/OutElements/ArrowDown");
        exitObj.name = "Exit." + model.row + "_" + model.col;
        exitObj.transform.localPosition = new Vector3(model.col, model.row, 0);

        var anim = exitObj.GetComponent<SkeletonAnimation>();
        anim.state.SetAnimation(0, "still", true);
        return exitObj;
    }
    
    //外部小物
    public static Addition CreateAddition(AdditionModel model, bool mask)
    {
        // Cloud uses its own Spine prefab, while IceLayer, Honey and Tiles share SpineAddition;
        // any other type leaves path null. The child is named Spine plus the model name, the
        // container takes the model name, and masking is left to the Addition through
        // isGridMasked, as in CreateObstacle.
        string path = null;
        float perfectDataScale = 0.61f;
        switch (model.type)
        {
            case AdditionType.Cloud:
                path = "Level/Additions/SpineCloud";
                break;
            case AdditionType.IceLayer:
            case AdditionType.Honey:
            case AdditionType.Tiles:
                path = "Level/Additions/SpineAddition";
                break;
        }
    
        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "Spine" + model.name;
        skeletonObj.SetAlpha(1);
        skeletonObj.transform.localPosition = new Vector3(0, 0, 0);
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);
    
        var container = new GameObject();
        container.name = model.name;
        container.transform.localPosition = new Vector3(model.col, model.row, 0);
        container.transform.AddChild(skeletonObj.transform);
        var addition = container.AddComponent<Addition>();
        addition.model = model;
        addition.isGridMasked = mask;
        addition.pooledObj = skeletonObj;
        
        return addition;
    }

    //围墙
    public static BorderView CreateBorderView(BorderModel model, bool mask = true)
    {
        var path = "Level/Elements/BarrierWall";
        var perfectDataScale = 0.61f;

        var borderObj = InstantiatePrefab(path);
        borderObj.name = "SpineBarrierWall";
        borderObj.SetAlpha(1);
        borderObj.transform.localPosition = new Vector3(0, 0, 0);
        // (key2 + 1) % 2 == 0 holds exactly when key2 is odd. For example, key2 = 1 gives 2 % 2 =
        // 0, so the wall stays unrotated; key2 = 2 gives 3 % 2 = 1, so Y is flipped and the wall
        // is rotated -90 degrees.
        if ((model.key2 + 1) % 2 == 0)
        {
            borderObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
            borderObj.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            borderObj.transform.localScale = new Vector3(perfectDataScale, -perfectDataScale, 1);
            borderObj.transform.localEulerAngles = new Vector3(0, 0, -90);
        }

        var container = new GameObject();
        container.name = "Border";
        // Keys are halved in floating point, so key2 = 3 and key1 = 4 put the container at (1.5,
        // 2). An odd key lands between two cells.
        container.transform.localPosition = new Vector3((float)model.key2 / 2.0f, (float)model.key1 / 2.0f, 0);
        container.transform.AddChild(borderObj.transform);

        var border = container.AddComponent<BorderView>();
        border.model = model;
        border.UpdateSkin("BarrierWall");

        if (mask)
        {
            LevelController.Current.gridMask.MaskGameObject(borderObj);
        }
        else
        {
            LevelController.Current.gridMask.UnmaskGameObject(borderObj);
        }
        return border;
    }

    //动画果冻
    public static Transform CreateWaterView()
    {
        var path = "Level/Additions/SpineAddition";
    
        var perfectDataScale = 0.61f;
    
        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "SpineJam";
        skeletonObj.GetComponentInChildren<SkeletonAnimation>().gameObject.InitSpineAnim("Jam_1");
        skeletonObj.SetAlpha(0.7f);
        skeletonObj.transform.localPosition = new Vector3(0, 0, 0);
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);
    
        var container = new GameObject();
        container.name = "Water";
        container.transform.localPosition = Vector3.zero;
        container.transform.AddChild(skeletonObj.transform);
        LevelController.Current.gridMask.MaskGameObject(skeletonObj);
        return container.transform;
    }

    /// <summary>
    /// Cell-bound counterpart of CreateWaterView: full alpha, placed at the cell, with a JamView
    /// that receives the cell model and the Jam_1 skin through UpdateSkin. The Spine child is
    /// masked or unmasked immediately.
    /// </summary>
    public static JamView CreateJamView(CellModel cellModel, bool mask = true)
    {
        var path = "Level/Additions/SpineAddition";

        var perfectDataScale = 0.61f;

        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "SpineJam";
        skeletonObj.SetAlpha(1);
        skeletonObj.transform.localPosition = new Vector3(0, 0, 0);
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);

        var container = new GameObject();
        container.name = "Jam";
        container.transform.localPosition = new Vector3(cellModel.col, cellModel.row, 0);
        container.transform.AddChild(skeletonObj.transform);
        var jam = container.AddComponent<JamView>();
        jam.model = cellModel;
        jam.UpdateSkin("Jam_1");
        if (mask)
        {
            LevelController.Current.gridMask.MaskGameObject(skeletonObj);
        }
        else
        {
            LevelController.Current.gridMask.UnmaskGameObject(skeletonObj);
        }
        return jam;
    }
    
    //方块，卡通，实物物体
    public static Element CreateElement(ElementModel model, bool mask = false)
    {
        string path = null;
        string particlePath = null;
        float perfectDataScale = 0.61f;
        float alpha = 1;
        Vector3 offset = Vector3.zero;
        switch (model.type)
        {
            case ElementType.Jelly:
                path = "Level/Elements/SpineBrick";
            break;
            case ElementType.CupCake:
            case ElementType.HoneyJar:
            case ElementType.AddStep:
            case ElementType.ColorCopier:
            case ElementType.Climber:
            case ElementType.Alternater:
            case ElementType.Mushroom:
            case ElementType.Gift:
            case ElementType.Fish:
                path = GameConfig.Instance.GetSpineElementResName();
                break;
            case ElementType.Bomb:
                // subType 8 selects the 2x2 big bomb prefab with no sparkle setup. Every other
                // bomb subtype sets particlePath, which later triggers InitBombSparkle.
                if (model.subType == 8)
                {
                    path = "Level/Elements/BigBomb2x2";
                }
                else
                {
                    particlePath = "Effects/Particle/bomb_still/bomb_lead";
                    path = "Level/Elements/SpineNewBomb";
                }
                break;
            case ElementType.WaterPot:
                path = "Level/Elements/SpineElements";
                // WaterPot is the only case that lowers the base scale, to 0.4.
                perfectDataScale = 0.4f;
                break;
            case ElementType.MusicNote:
                path = "Level/Elements/SpineChandelier";
                break;
            case ElementType.Button:
                path = "Level/Elements/SpineButtonElement";
                break;
            case ElementType.Clock:
                path = "Level/Elements/SpineAlarmClock";
                break;
            case ElementType.Waffle:
                path = "Level/Elements/SpineWaffle";
                break;
            case ElementType.MiceBox:
                path = "Level/Elements/SpineMiceBox";
                break;
            case ElementType.Treasure:
                path = "Level/Elements/SpineWaffle";
                // Treasure's scale becomes 0.61 × 3 = 1.83, and its Spine child is offset by (1,
                // 1) inside the container, one unit right and up from the model's cell.
                perfectDataScale *= 3f;
                offset.x = offset.y = 1f;
                break;
            case ElementType.Umbrella:
                path = "Level/Elements/SpineWaffle";
                break;
            case ElementType.Table:
                path = "Level/Elements/SpineWaffle";
                break;
            case ElementType.JamJar:
                path = "Level/Elements/JamJar";
                break;
            case ElementType.PopcornBucket:
                path = "Level/Elements/PopcornBucket";
                break;
            case ElementType.BubbleNozzle:
                path = "Level/Elements/SpineBubbleNozzle";
                break;
            case ElementType.CottonCandy:
                path = "Level/Elements/SpineCottonCandy";
                break;
            case ElementType.FlyMob:
                path = "Level/Elements/SpineFlyMob";
                break;
            case ElementType.Fairy:
                path = "Level/Elements/SpineFairy";
                break;
            case ElementType.Lollipop:
                path = "Level/Elements/SpineLollipop";
                break;
            case ElementType.FairyDestination:
                path = "Level/Elements/SpineFairyDestination";
                break;
            case ElementType.Lock:
                path = "Level/Elements/SpineLock";
                break;
            case ElementType.PowerSupply:
                path = "Level/Elements/PowerSupply";
                break;
            case ElementType.Lampe:
                path = "Level/Elements/Lampe";
                break;
            case ElementType.Book:
                path = "Level/Elements/Book";
                break;
            case ElementType.AntiqueBox:
                path = "Level/Elements/SpineAntique";
                break;
            case ElementType.CottonCandyCreator:
                path = "Level/Elements/CottonCandyCreator";
                break;
            case ElementType.Stone:
                path = "Level/Elements/SpineStone";
                break;
            case ElementType.EndlessWell:
                path = "Level/Elements/EndlessWell";
                break;
            case ElementType.FireWork:
                path = "Level/Elements/SpineCandle";
                break;
        }

        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "Spine" + model.name;

        skeletonObj.SetAlpha(alpha);
        // offset is zero for every type except Treasure, so this line both resets a pooled
        // instance and applies the Treasure shift.
        skeletonObj.transform.localPosition = offset;
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);
        skeletonObj.StopAllActions();
        
        var container = new GameObject();
        container.name = model.name;
        container.transform.localPosition = new Vector3(model.col, model.row, 0);
        container.transform.AddChild(skeletonObj.transform);
        Element element = null;
        // Only Fairy gets the ElementFairy subclass; all other types share the base Element
        // component.
        if (model.type == ElementType.Fairy)
        {
            element = container.AddComponent<ElementFairy>();
        }
        else
        {
            element = container.AddComponent<Element>();
        }
        element.model = model;
        element.isGridMasked = mask;
        element.pooledObj = skeletonObj;

        // Book setup relies on the prefab layout: child 0 holds the target-colour skeleton and
        // child 1 holds the count TextMesh. The skin name is brick, then the colour's integer
        // value, then _0, so value 3 gives brick3_0; no skin is set when targetColor is None. The
        // scale is then replaced by span / 3 per axis times the base scale, so colSpan 2 and
        // rowSpan 3 give (0.407, 0.61).
        if (model.isBook)
        {
            var layer2 = skeletonObj.transform.GetChild(0).gameObject;
            var bookAnim = layer2.GetComponentInChildren<SkeletonAnimation>();
            if (bookAnim != null && model.targetColor != ElementColor.None)
            {
                bookAnim.initialSkinName = "brick" + (int)model.targetColor + "_0";
            }

            var layer1 = skeletonObj.transform.GetChild(1).gameObject;
            var text = layer1.GetComponentInChildren<TextMesh>();
            if (text != null)
            {
                text.text = model.targetNum.ToString();
            }
            var scaleX = (float)model.colSpan / 3f;
            var scaleY = (float)model.rowSpan / 3f;
            skeletonObj.transform.localScale = new Vector3(scaleX * perfectDataScale, scaleY * perfectDataScale, 1f);
        }

        // Cotton candy is returned with its whole container inactive, including the Element
        // component, so it stays hidden until something reactivates it.
        if (model.isCottonCandy)
        {
            container.SetActive(false);
        }

        // This runs last because InitBombSparkle reads the container's children and the element's
        // subType.
        if (particlePath != null)
        {
            InitBombSparkle(particlePath, element);
        }

        return element;
    }

    /// <summary>
    /// Rearranges the sparkle objects of a bomb prefab by subtype. Child 0 of the element container
    /// is the Spine object; its children are treated as slots and every grandchild as a sparkle.
    /// All sparkles are collected in slot-then-child order before any is moved, because reparenting
    /// inside the first loop would change the child counts being iterated. Each slot chosen for the
    /// subtype then receives the next collected sparkle and is activated, and every other slot is
    /// deactivated.
    /// </summary>
    private static void InitBombSparkle(string leadPath, Element bombElem)
    {
        // -1 marks an unused entry and never equals a child index. Subtypes needing one slot leave
        // the second entry inert, and a subtype outside the four listed deactivates every slot.
        int[] sparkleIndex = new int[2] { -1, -1 };
        List<Transform> sparkleList = new List<Transform>(2);
        var boardAcr = bombElem.transform.GetChild(0);
        for (int i = 0; i < boardAcr.childCount; i++)
        {
            var column = boardAcr.GetChild(i);
            for (int j = 0; j < column.childCount; j++)
            {
                sparkleList.Add(column.GetChild(j));
            }
        }

        int subtype = bombElem.element.subType;
        // Slots by subtype: Vertical uses 2 and 3, Horizontal 0 and 1, Area3x3 4, and Layer5x5 5.
        // Slots are filled in index order, so for Vertical slot 2 gets the first collected sparkle
        // and slot 3 the second.
        if (subtype == (int)BombType.Vertical)
        {
            sparkleIndex[0] = 2; sparkleIndex[1] = 3;
        }
        else if (subtype == (int)BombType.Horizontal)
        {
            sparkleIndex[0] = 0; sparkleIndex[1] = 1;
        }
        else if (subtype == (int)BombType.Area3x3)
        {
            sparkleIndex[0] = 4;
        }
        else if (subtype == (int)BombType.Layer5x5)// 5x5
        {
            sparkleIndex[0] = 5;
        }

        float zOffset = 0.0f;
        int sparkleCount = 0;
        for (int i = 0; i < boardAcr.childCount; i++)
        {
            Transform cell = boardAcr.GetChild(i);
            if (i == sparkleIndex[0] || i == sparkleIndex[1])
            {
                // Only slot 3 lifts its sparkle to z = 1. The value is not reset afterwards, which
                // would matter only for a selected slot after 3, and no subtype selects one.
                if (i == 3)
                    zOffset = 1f;
                Transform sparkle = sparkleList[sparkleCount++];
                sparkle.SetParent(cell);
                // The local transform is reset so the sparkle sits at its new slot's origin,
                // wherever it was inside its old slot.
                sparkle.localPosition = new Vector3(0, 0, zOffset);
                sparkle.localEulerAngles = Vector3.zero;
                sparkle.localScale = Vector3.one;

                if (!cell.gameObject.activeSelf)
                {
                    cell.gameObject.SetActive(true);
                }
            }
            else
            {
                cell.gameObject.SetActive(false);
            }
        }
    }

    //小物元素
    public static GameObject CreateLightRoad()
    {
        // Same wrapper pattern as CreateButtonLine: a new LightRoad root with the prefab instance
        // nested under it.
        GameObject container = new GameObject();
        container.name = "LightRoad";
        var tip = InstantiatePrefab("Level/Road/LightRoad");
        container.transform.AddChild(tip.transform);
        return container;
    }

    public static GameObject CreateSelectAnim()
    {
        var container = new GameObject();
        container.name = "SelectAnim";

        var highlight = InstantiatePrefab("Level/Grid/SpineSelect");
        // Scale is set on the pooled child, not on the container, so a reused highlight is
        // rescaled on every call; CreateStarStampAnim scales its container instead.
        highlight.transform.localScale = new Vector3(0.61f, 0.61f, 0.61f);
        container.transform.AddChild(highlight.transform);

        return container;
    }

    public static GameObject CreateBubble(bool mask)
    {
        // Creates a standalone bubble from the GameConfig Spine element prefab, set up through
        // InitSpineAnim with Bubble and still, and masked or unmasked at once. It returns the
        // Spine object itself, with no container or model.
        var path = GameConfig.Instance.GetSpineElementResName();
        var alpha = 1f;

        var perfectDataScale = 0.61f;

        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "SpineBubble";
        skeletonObj.SetAlpha(alpha);
        skeletonObj.transform.localPosition = new Vector3(0, 0, 0);
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);

        skeletonObj.InitSpineAnim("Bubble", "still");

        if (mask)
        {
            LevelController.Current.gridMask.MaskGameObject(skeletonObj);
        }
        else
        {
            LevelController.Current.gridMask.UnmaskGameObject(skeletonObj);
        }

        return skeletonObj;
    }

    //镣铐元素
    public static Obstacle CreateObstacle(ObstacleModel model, bool mask)
    {
        // Same container pattern as CreateAddition, for obstacles. Bubble obstacles reuse the
        // GameConfig Spine element prefab, the other listed types have their own prefabs, and an
        // unlisted type leaves path null. Masking is left to the Obstacle through isGridMasked.
        string path = null;

        switch (model.type)
        {
            case ObstacleType.Bubble:
                path = GameConfig.Instance.GetSpineElementResName();
                break;
            case ObstacleType.Pretzel:
                path = "Level/Obstacles/Pretzel";
                break;
            case ObstacleType.Chain:
                path = "Level/Obstacles/SpineChain";
                break;
            case ObstacleType.Container:
                path = "Level/Obstacles/Container";
                break;
            case ObstacleType.IceBlock:
                path = "Level/Obstacles/IceBlock";
                break;
        }

        var perfectDataScale = 0.61f;

        var skeletonObj = InstantiatePrefab(path);
        skeletonObj.name = "Spine" + model.name;
        skeletonObj.SetAlpha(1);
        skeletonObj.transform.localPosition = new Vector3(0, 0, 0);
        skeletonObj.transform.localScale = new Vector3(perfectDataScale, perfectDataScale, 1);
        skeletonObj.transform.localEulerAngles = new Vector3(0, 0, 0);

        var container = new GameObject();
        container.name = model.name;
        container.transform.localPosition = new Vector3(model.col, model.row, 0);
        container.transform.AddChild(skeletonObj.transform);
        var obstacle = container.AddComponent<Obstacle>();
        obstacle.model = model;
        obstacle.isGridMasked = mask;
        obstacle.pooledObj = skeletonObj;

        return obstacle;
    }

    /// <summary>
    /// Sprite cache for CreateRequireImage, keyed by the full Resources path. The property creates
    /// it lazily, and nothing in this class clears it.
    /// </summary>
    private static Dictionary<string, Sprite> s_preloadSpriteDict;
    private static Dictionary<string, Sprite> PreLoadSpriteDict
    {
        get
        {
            if (s_preloadSpriteDict == null)
            {
                s_preloadSpriteDict = new Dictionary<string, Sprite>();
            }
            return s_preloadSpriteDict;
        }
    }
    //需求标志
    public static Sprite CreateRequireImage(string name, bool check=true)
    {
        string path = "Requires/" + name;
        Sprite sprite = null;
        if (PreLoadSpriteDict.TryGetValue(path, out sprite))
        {
            return sprite;
        }

        var perfab = Resources.Load<GameObject>(path);
        if (check)
        {
            if (perfab == null)
            {
                return null;
            }
        }
        sprite = perfab.GetComponent<SpriteRenderer>().sprite;
        PreLoadSpriteDict.Add(path, sprite);
        return sprite;

    }
    
    /// <summary>
    /// Builds a container named after the prefab path with a uniform scale, so scale 0.35 gives
    /// (0.35, 0.35, 0.35), and nests the prefab instance at local zero under it. name is used as
    /// the full path, with no folder prefix.
    /// </summary>
    public static GameObject CreateImageGameObject(string name, float scale)
    {
        var path = "" + name;
        var container = new GameObject();
        container.name = path;
        container.transform.localScale = Vector3.one * scale;
        var image = InstantiatePrefab(path);
        image.transform.localPosition = new Vector3(0, 0, 0);
        
        container.transform.AddChild(image.transform, false);
        return container;
    }

    //教程图片
    public static Sprite CreateTutorImage(string name)
    {
        // Loads Tutorial/<name> on every call, without caching, and returns its SpriteRenderer
        // sprite, or null when the prefab or renderer is absent.
        var path = "Tutorial/" + name;
        var perfab = Resources.Load<GameObject>(path);
        if (perfab == null)
        {
            return null;
        }
        var spriteRenderer = perfab.GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            return null;
        }
        return spriteRenderer.sprite;
    }
    
    //通用图标
    public static Sprite CreateIconImage(string name)
    {
        // Works like CreateTutorImage but loads from IconPrefabs/ and reads a UI Image instead of
        // a SpriteRenderer.
        var path = "IconPrefabs/" + name;

        var perfab = Resources.Load<GameObject>(path);
        if (perfab == null)
        {
            return null;
        }
        var image = perfab.GetComponent<UnityEngine.UI.Image>();
        if (image == null)
        {
            return null;
        }
        return image.sprite;
    }

    /// <summary>
    /// Splits a system id into a main type and subtype through UserModel.GetTypeBySystemId and
    /// forwards both to the overload.
    /// </summary>
    public static Sprite CreateSystemItem(string systemId)
    {
        SysteItemType mainType;
        object subType = null;

        UserModel.GetTypeBySystemId(systemId, out mainType, out subType);
        return CreateSystemItem(mainType, subType);
    }

    /// <summary>
    /// Maps a system item to its icon. Prop and StartProp accept the subtype boxed as an int or as
    /// the enum itself: an int box is unboxed to int and then converted, and an enum box is cast
    /// directly. Skin expects a string key for SkinConfig.Current. Any main type not listed returns
    /// null.
    /// </summary>
    public static Sprite CreateSystemItem(SysteItemType mainType, object subType)
    {
        if (mainType == SysteItemType.Diamond)
        {
            return AssetUtility.CreateDiamondImage();
        }
        else if (mainType == SysteItemType.Prop)
        {
            if (subType is int)
            {
                return AssetUtility.CreateGamePropImage((PropsType)(int)subType);
            }
            else
            {
                return AssetUtility.CreateGamePropImage((PropsType)subType);
            }
        }
        else if (mainType == SysteItemType.StartProp)
        {
            if (subType is int)
            {
                return AssetUtility.CreateStartPropImage((StartPropType)(int)subType);
            }
            else
            {
                return AssetUtility.CreateStartPropImage((StartPropType)subType);
            }
        }
        else if (mainType == SysteItemType.Energy)
        {
            return AssetUtility.CreateHeartImage();
        }
        else if (mainType == SysteItemType.Star)
        {
            return CreateStarImage();
        }
        else if (mainType == SysteItemType.Skin)
        {
            return CreateSkinImage(SkinConfig.Current.GetItem((string)subType).icon);
        }
        else if (mainType == SysteItemType.UnlimitEnergy)
        {
            return AssetUtility.CreateUnlimitedEnergyImage();
        }
        return null;
    }

    public static ResourceRequest CreateLocalMailPhoto(string name)
    {
        // Starts an asynchronous Resources load; the caller reads the asset from the returned
        // request once it has completed.
        return Resources.LoadAsync(string.Format("LocalMailPhotos/{0}", name));
    }

    //商店icons
    public static Sprite CreateIcon(string name)
    {
        // Loads a Sprite asset straight from Icons/ in Resources. The helpers below only choose
        // the file name: Diamond reads Gold, and a PropsType value reads Prop plus its enum name.
        return Resources.Load<Sprite>(string.Format("Icons/{0}", name));
    }

    public static Sprite CreateTaskIcon(string name)
    {
        // Task and skin icons come from asset bundles by full asset path, including the .png
        // extension, instead of from Resources.
        return AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/HopUI/TaskIcons/{0}.png", name));
    }

    public static Sprite CreateDiamondImage()
    {
        return AssetUtility.CreateIcon("Gold");
    }

    public static Sprite CreateHeartImage()
    {
        return AssetUtility.CreateIcon("Heart");
    }

    public static Sprite CreateStarImage()
    {
        return AssetUtility.CreateIcon("Star");
    }

    public static Sprite CreateUnlimitedEnergyImage()
    {
        return AssetUtility.CreateIcon("UnlimitedEnergy");
    }

    public static Sprite CreateSkinImage(string skinName)
    {
        return AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/HopUI/SkinIcons/{0}.png", skinName));
    }

    public static Sprite CreateGamePropImage(PropsType type)
    {
        return AssetUtility.CreateIcon("Prop" + type.ToString());
    }

    public static Sprite CreateStartPropImage(StartPropType type)
    {
        return AssetUtility.CreateIcon("StartProp" + type.ToString());
    }

    public static GameObject CreateComboAnim()
    {
        var container = new GameObject();
        container.name = "ComboAnim";
     
        var combo = InstantiatePrefab("Level/Grid/SpineCombo");
        // Returns null when the combo prefab yields no object; otherwise returns the ComboAnim
        // container with the combo at its origin.
        if (combo != null)
        {
            combo.transform.localPosition = new Vector3(0, 0, 0);
            container.transform.AddChild(combo.transform, false);
            return container;
        }
     
        return null;
    }

    public static GameObject CreateStarStampAnim()
    {
        var container = new GameObject();
        container.name = "StarStamp";
        var highlight = InstantiatePrefab("Level/Grid/StarStamp");
        // The scale is put on the StarStamp container, so the pooled child keeps its own scale.
        container.transform.localScale = new Vector3(0.61f, 0.61f, 0.61f);
        container.transform.AddChild(highlight.transform);

        return container;
    }

    #region 特效预加载

    /// <summary>
    /// Result of the latest RefreshPreloadList call, mapping an asset path to the number of
    /// instances to preload.
    /// </summary>
    public static Dictionary<string, int> currPreloadDict = new Dictionary<string, int>();
    //全局预加载特效名：预加载个数
    public static Dictionary<string, int> globalPreloadDict = new Dictionary<string, int>()
    {
        { "CurveTemplate/window1_in", 10 },
        { "CurveTemplate/window1_out", 10 },
        { "CurveTemplate/window2_in", 3 },
        { "CurveTemplate/window2_out", 3 },
        { "CurveTemplate/YunSlideDown", 1 },
        { "CurveTemplate/YunSlideUp", 1 },
        { "CurveTemplate/popupJellyCurve_in", 1 },
        { "CurveTemplate/popupJellyCurve_out", 1 },
    };

    //蛋糕关卡预加载特效名：预加载个数
    public static Dictionary<string, int> lvPreloadDictCake = new Dictionary<string, int>() {
        { "Effects/Particle/cake/cake_break", 20 },
    };    
    //饼干关卡预加载特效名：预加载个数
    public static Dictionary<string, int> lvPreloadDictCookie = new Dictionary<string, int>() {
        { "Effects/Particle/Pretzel/pretzel_break", 20 },
    };
    //传送门关卡预加载特效名：预加载个数
    public static Dictionary<string, int> lvPreloadDictTeleporter = new Dictionary<string, int>() {
        { "Effects/Particle/Teleporters/Teleporters_htn", 4 },
        { "Effects/Particle/Teleporters/Teleporters_top", 4 },
    };
    //冰块关卡预加载特效名：预加载个数
    public static Dictionary<string, int> lvPreloadDictIce = new Dictionary<string, int>() {
        { "Effects/Particle/ice_layer/ice_layer_break", 20 },
    };
    //envelop元素关卡
    public static Dictionary<string, int> lvPreloadEnvelop = new Dictionary<string, int> {
        { "Effects/Particle/target/target_flying2_xin", 2 },
        { "Effects/Particle/target/target_flying_xin", 2 },
    };
    //华夫饼关卡
    public static Dictionary<string, int> lvPreloadDictWaffle = new Dictionary<string, int>() {
        { "Effects/Particle/Waffle/waffle1_break", 10 },
        { "Effects/Particle/Waffle/waffle4_2_break", 10 },
        { "Effects/Particle/Waffle/waffle5_break", 10 },
        { "Effects/Particle/Waffle/waffle6_break", 10 },
    };
    //MiceHolder关卡
    public static Dictionary<string, int> lvPreloadDictMiceHolder = new Dictionary<string, int>() {
        { "Effects/Particle/MiceBox_broken/MiceBox_broken", 5 },
    };
    /// <summary>
    /// Antique box break effects, merged when the level contains an AntiqueBox element.
    /// </summary>
    public static Dictionary<string, int> lvPreloadDictAntiqueBox = new Dictionary<string, int>() {
        { "Effects/Particle/antiquebox/antiquebox_break1", 5 },
        { "Effects/Particle/antiquebox/antiquebox_break2_has", 5 },
        { "Effects/Particle/antiquebox/antiquebox_break4_3", 5 },
        { "Effects/Particle/antiquebox/antiquebox_break5", 5 },
    };
    //AngryBirds关卡
    public static Dictionary<string, int> lvPreloadDictAngryBirds = new Dictionary<string, int>() {
        { "Effects/Particle/angry_birds/angry_birds_strike", 10 },
        { "Effects/Particle/angry_birds/angry_birds_break", 10 },
        { "Effects/Particle/angry_birds/angry_birds_flying", 10 },
    };
    //地毯关卡
    public static Dictionary<string, int> lvPreloadDictDyerug = new Dictionary<string, int>() {
        { "Effects/Particle/dye_rug/dye_rug_1", 3 },
        { "Effects/Particle/dye_rug/dye_rug_2", 3 },
        { "Effects/Particle/dye_rug/dye_rug_3", 3 },
        { "Effects/Particle/dye_rug/dye_rug_4", 3 },
        { "Effects/Particle/dye_rug/dye_rug_5", 3 },
    };
    //每一个关卡公共的特效配置
    public static Dictionary<string, int> lvPreloadDictCommon = new Dictionary<string, int>() {
        { "Level/Grid/SpineCombo", 1 },
        { "Effects/Particle/bomb/bomb", 5 },
        { "Effects/Particle/move_combination/move_combination_1", 5 },

        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_a", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_b", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_a", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_b", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_2", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_3", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_4", 20 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_4", 20 },
        { @"Effects/Spine/SpecialEffect/ColorBomb_yuansu", 5 },
        { @"Effects/Spine/SpecialEffect/ColorBomb_zha", 5 },
        
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_1_a", 3 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_1_b", 3 },
        { @"Effects/Particle/Color_ColorBomb_hop/ColorBomb_ColorBomb_2", 3 },
        { @"Effects/Spine/SpecialEffect/ColorBomb_ColorBomb", 1 },

        { @"Effects/Particle/target/arrived_target", 3 },
        { @"Effects/Particle/target/target_flying", 6 },
        { @"Effects/Particle/target/target_flying2", 6 },
        { @"Effects/Particle/item_highlight/item_highlight", 1 },
        { @"Effects/Spine/item0", 1 },
        { @"Effects/Particle/item0/item0", 1 },

        { @"Effects/Particle/brick_change/brick_move", 1 },
        { @"Effects/Particle/brick_change/brick_move_0", 1 },

        { @"Effects/Particle/brick_eliminate/brick1_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick2_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick3_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick4_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick5_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick6_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick7_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick8_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick9_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick10_eliminate", 5 },
        { @"Effects/Particle/brick_eliminate/brick11_eliminate", 5 },

        { @"Effects/Particle/number/+5", 1 },
        { @"Effects/Particle/number/fly_number", 1 },
        { @"Effects/Particle/number/arrived_number", 1 },
        { @"Effects/Spine/number", 1 },


        { @"Effects/Particle/Gold/Gold_flying", 5 },
        { @"Effects/Particle/Gold/Gold_arrived", 5 },
        { @"Effects/Spine/Gold", 5 },
        { @"Effects/Spine/Gold2", 10 },


        { @"Effects/Particle/Gold/Star_flying_y", 1 },
        { @"Effects/Particle/Gold/Gold_flying_y", 10 },

        { @"Effects/Particle/explode_striped_hop/zha_shizi", 6 },
        { @"Effects/Particle/explode_striped_hop/zha_5x5_z", 3 },
        { @"Effects/Particle/explode_striped_hop/zha_shu", 4 },
        { @"Effects/Particle/explode_striped_hop/zha_heng", 4 },

        { @"Effects/Particle/progressUI/progress_flying_hua", 1 },
        { @"Effects/Particle/progressUI/progress_hua", 1 },
    };

    /// <summary>
    /// Copies every entry of dict2 into dict1 through Add, so a key already in dict1 throws
    /// ArgumentException. The tables merged by RefreshPreloadList therefore must not share paths.
    /// dict2 is read only.
    /// </summary>
    public static void UnionPreloadListDict(Dictionary<string, int> dict1, Dictionary<string, int> dict2)
    {
        var iter = dict2.GetEnumerator();
        while (iter.MoveNext())
        {
            dict1.Add(iter.Current.Key, iter.Current.Value);
        }
    }

    /// <summary>
    /// Rebuilds currPreloadDict from scratch. The global curve templates are always included, and
    /// with a null config that is all. Otherwise the per-level common set is added, the grid is
    /// scanned once to flag features, the collections are scanned for ToyUnicorn, and each flagged
    /// table is merged. For example, a level with ice layers and pretzels ends with global, common,
    /// ice and cookie entries.
    /// </summary>
    public static void RefreshPreloadList(GridConfig conf, bool opt)
    {
        // Clearing first keeps the Add-based merges from throwing on entries left over from a
        // previous level.
        currPreloadDict.Clear();
        UnionPreloadListDict(currPreloadDict, globalPreloadDict);
        if (conf == null)
        {
            return;
        }
        UnionPreloadListDict(currPreloadDict, lvPreloadDictCommon);

        bool hasIce = false;
        bool hasCookie = false;
        bool hasConveyor = false;
        bool hasTeleporter = false;
        bool hasDyerug = false;
        bool hasAngryBirds = false;
        bool hasWaffle = false;
        bool hasMiceHolder = false;
        bool hasJelly = false;
        bool hasBox = false;
        bool hasCake = false;
        bool hasAntique = false;

        bool hasEnvelopTarget = false;

        var cells = conf.cells;
        for (int i = 0; i < cells.Count; ++i)
        {
            for (int j = 0; j < cells[i].Count; ++j)
            {
                // cells is a list of rows, and a null slot is skipped.
                var cell = cells[i][j];
                if (cell != null)
                {
                    if (cell.addition != null && cell.addition.type == AdditionType.IceLayer)
                    {
                        hasIce = true;
                    }
                    if (cell.conveyor != null)
                    {
                        hasConveyor = true;
                    }
                    if (cell.dyeRug != null)
                    {
                        hasDyerug = true;
                    }
                    if (cell.element != null)
                    {
                        // The flag names differ from the element names: FireWork elements bring in
                        // the angry_birds table and CupCake elements the cake table.
                        if (cell.element.type == ElementType.FireWork)
                        {
                            hasAngryBirds = true;
                        }
                        if (cell.element.type == ElementType.Waffle)
                        {
                            hasWaffle = true;
                        }
                        if (cell.element.type == ElementType.MiceBox)
                        {
                            hasMiceHolder = true;
                        }
                        if (cell.element.type == ElementType.CupCake)
                        {
                            hasBox = true;
                        }
                        if (cell.element.type == ElementType.AntiqueBox)
                        {
                            hasAntique = true;
                        }
                    }
                    if (cell.obstacle != null && cell.obstacle.type == ObstacleType.Pretzel)
                    {
                        hasCookie = true;
                    }
                    // Any positive teleporterId marks the level as using teleporters; zero or a
                    // negative value does not.
                    if (cell.teleporterId > 0)
                    {
                        hasTeleporter = true;
                    }
                }
            }
        }

        for (int i = 0; i < conf.collections.Count; i++)
        {
            // A ToyUnicorn collection brings in the envelop flying effects.
            if (conf.collections[i].type == CollectionType.ToyUnicorn)
            {
                hasEnvelopTarget = true;
            }
        }

        // None of the tables merged below share a key with each other, the global set or the
        // common set, so these Adds cannot collide; the order affects only enumeration order.
        if (hasEnvelopTarget)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadEnvelop);
        }
        if (hasIce)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictIce);
        }
        if (hasDyerug)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictDyerug);
        }
        if (hasAngryBirds)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictAngryBirds);
        }
        if (hasWaffle)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictWaffle);
        }
        if (hasMiceHolder)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictMiceHolder);
        }
        if (hasCookie)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictCookie);
        }
        if (hasTeleporter)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictTeleporter);
        }
        if (hasBox)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictCake);
        }
        if (hasAntique)
        {
            UnionPreloadListDict(currPreloadDict, lvPreloadDictAntiqueBox);
        }
    }

    #endregion

    //hop卡通道具动画
    public static CurveTemplate CreateCurveTemplate(string name)
    {
        // Instantiates CurveTemplate/<name> and renames it to the bare name, such as window1_in,
        // without the folder; returns its CurveTemplate component.
        GameObject go = InstantiatePrefab("CurveTemplate/" + name);
        go.name = name;
        return go.GetComponent<CurveTemplate>();
    }

    //hop混合类客道具
    public static GameObject CreateMixedCartoonCustomerProp(MixedCustomerType type)
    {
        var path = "Level/CartoonCustomer/";
        // The path is built from the enum name in lower case plus Prop, so a member named AbcDef
        // loads Level/CartoonCustomer/abcdefProp.
        var typeName = type.ToString().ToLower() + "Prop";
        path += typeName;
        var go = InstantiatePrefab(path);
        return go;
    }

    //hop飞到收集框的目标物品
    public static GameObject CreateFlyingTargetByTargetModel(TargetModel target)
    {
        // Builds the object that flies to the collection box for a target. An element target
        // becomes a temporary ElementModel with fixed parameters per type, passed through
        // CreateElement unmasked; EndlessWell instead returns the MusicNote prefab directly. A
        // Pretzel obstacle goes through CreateObstacle. A Honey addition builds a HoneyFly image
        // with a flying particle. Any other combination returns null.
        if (target.type == ItemType.Element)
        {
            var elementType = (ElementType)target.subType;
            ElementModel elementModel = null;
            switch (elementType)
            {
                case ElementType.Jelly:
                    elementModel = global::ElementModel.CreateJelly(target.color);
                    break;
                case ElementType.FireWork:
                    elementModel = global::ElementModel.CreateFireWork(0);
                    break;
                case ElementType.FlyMob:
                    elementModel = global::ElementModel.CreateFlyMob(target.color);
                    break;
                case ElementType.CupCake:
                    elementModel = global::ElementModel.CreateCupCake();
                    break;
                case ElementType.Waffle:
                    elementModel = global::ElementModel.CreateWaffle(1);
                    break;
                case ElementType.Button:
                    elementModel = global::ElementModel.CreateButtonElement(1, 0);
                    break;
                case ElementType.Alternater:
                    elementModel = global::ElementModel.CreateAlternater(1);
                    break;
                case ElementType.EndlessWell:
                    GameObject obj = InstantiatePrefab("Level/Elements/MusicNote");
                    return obj;
                case ElementType.MusicNote:
                    // MusicNote builds its model through the constructor rather than a Create
                    // helper.
                    elementModel = new ElementModel(ElementType.MusicNote, 0, ElementColor.None, 1, 1, 1, ElementColor.None);
                    break;
            }
            if (elementModel != null)
            {
                return AssetUtility.CreateElement(elementModel, false).gameObject;
            }
        }
        else if (target.type == ItemType.Obstacle)
        {
            var obstacleType = (ObstacleType)target.subType;
            ObstacleModel obstacleModel = null;
            switch (obstacleType)
            {
                case ObstacleType.Pretzel:
                    obstacleModel = global::ObstacleModel.CreatePretzel();
                    break;
            }
            if (obstacleModel != null)
            {
                return AssetUtility.CreateObstacle(obstacleModel, false).gameObject;
            }
        }
        else if (target.type == ItemType.Addition)
        {
            var additionType = (AdditionType)target.subType;
            switch (additionType)
            {
                case AdditionType.Honey:
                // The honey image container, at 0.35 scale, is moved under
                // EffectController.Current.uiEffectsHolder. Its image child goes on the AboveGrid
                // sorting layer, Z is set to 0, and the particle is parented at the container
                // origin so both move together.
                var container = AssetUtility.CreateImageGameObject("Level/Effect/HoneyFly", 0.35f).transform;
                container.GetChild(0).gameObject.SetSortingLayer("AboveGrid");
                EffectController.Current.uiEffectsHolder.AddChild(container, true);
                container.SetPositionZ(0,true);
                var particle = InstantiatePrefab("Effects/Particle/target/target_flying2");
                particle.transform.SetParent(container);
                particle.transform.localPosition = Vector3.zero;
                return container.gameObject;
            }
        }
        return null;
    }
    
    public static GameObject CreateUsePropAnim(string name)
    {
        // Instantiates Effects/Spine/<name> and plays the animation of the same name through
        // ShowSpineAnim with false as its second argument.
        GameObject perfab = InstantiatePrefab("Effects/Spine/" + name);
        perfab.ShowSpineAnim(name, false);
        return perfab;
    }

    public static GameObject CreateLevelBgCurtains()
    {
        // Curtains and the fairy entry bypass the pool and the bundle lookup: every call does
        // Resources.Load followed by Instantiate.
        GameObject perfab = Resources.Load<GameObject>("Level/Bg/Curtains");
        GameObject curtainsObj = GameObject.Instantiate(perfab);
        return curtainsObj;
    }

    public static GameObject CreateFairyEnter()
    {
        GameObject perfab = Resources.Load<GameObject>("Level/Bg/fairy_Enter");
        GameObject curtainsObj = GameObject.Instantiate(perfab);
        return curtainsObj;
    }

    public static string TestInstantiateList = string.Empty;

    public static Dictionary<string, string> sortingLayerDict = new Dictionary<string, string>();

    public static Dictionary<string, Vector3> scaleDict = new Dictionary<string, Vector3>();

    public static Dictionary<string, Quaternion> rotateDict = new Dictionary<string, Quaternion>();

    #region Cartoon & Real

    public static GameObject CreateSpineRewardAnimationObj(string name)
    {
        // Thin wrapper that adds the UIRewardAnimation folder and goes through the pooled
        // InstantiatePrefab.
        return InstantiatePrefab("UIRewardAnimation/" + name);
    }

    #endregion

    #region MapUIEntryButton

    public static GameObject CreateMapEntryButton(string name)
    {
        // Thin wrapper that adds the MapUIEntryButton folder and goes through the pooled
        // InstantiatePrefab.
        return InstantiatePrefab("MapUIEntryButton/" + name);
    }

    #endregion
    
    public static Sprite CreateMultiLangSprite(string path)
    {
        // Loads a Sprite from Resources at the given path, with no folder prefix and no caching.
        return Resources.Load<Sprite>(path);
    }
}
