/*
 * Runs a color bomb as a timed command: it picks one color, sends a laser from the bomb to each
 * target element the engine returns for that color, then eliminates the targets and the bomb
 * itself. The constructors place a separate effect element and view at the bomb's cell and hide
 * the real bomb view. Start picks the color and the targets. Update then moves through its phases:
 * an optional prop intro, one trail every 0.05 s, waiting for the lasers to land, a 0.6 s pause
 * and elimination, and it calls Done once no targets remain. Static state shared by all instances
 * keeps concurrent color bombs on different colors and trail depths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Actions;
using Spine.Unity;
using QuabeRex.Utils;
using QuabeRex.Effects;

public class ElimColorCmd : BaseCommand {
	/// <summary>
	/// Number of color bomb commands between Start and Done; Start uses it to give each running
	/// bomb its own starting trail depth.
	/// </summary>
	public static int ColorBombRunningCount = 0;
    private GridModel _gridModel;
	private Grid _gridView;
	/// <summary>
	/// Cell under the bomb; the constructor sets its drop lock and Done clears it.
	/// </summary>
	private CellModel _colorCell;
	private Element _colorView;
	/// <summary>
	/// Element the bomb was swapped with; null unless the two-element constructor was used.
	/// </summary>
	private ElementModel _otherElem;
	private Element _otherView;
	/// <summary>
	/// Effect-only color bomb model created at the bomb's position. It is written as elimLocker on
	/// every target this bomb claims, which marks the claim, and StartEliminate clears it from them
	/// again.
	/// </summary>
	private ElementModel _effectElem;
    private Element _effectView;
	private int _row;
	private int _col;
	private ElementColor _targetColor;
	/// <summary>
	/// Targets in trail order. Trail callbacks may replace entries. StartEliminate either clears
	/// the list or EliminateNext drains it from the end, and an empty list lets Update finish.
	/// </summary>
	private List<ElementModel> _targetElems;
	/// <summary>
	/// Targets this bomb actually claimed in TrailTargets; only these are eliminated in the
	/// all-at-once path.
	/// </summary>
	private List<ElementModel> _lockedTargetElems;
	/// <summary>
	/// Cells whose drop lock this bomb set, released in Done.
	/// </summary>
	private List<CellModel> _lockCells;
	private List<GameObject> _effects;

	private float _timeCount;
	/// <summary>
	/// Next index into _targetElems for TrailTargets; its value at launch is also the key passed to
	/// the trail callback.
	/// </summary>
	private int _targetIndex;
	private bool _isTrailDone;
	private bool _isDelayDone;
	private bool _isElimOneByOne;
	private float _elimTimeCount;
	/// <summary>
	/// Cell passed to the engine as the source of every elimination this bomb causes.
	/// </summary>
	private CellModel _jamSourceCell;
	private bool _isColorProp;
	private bool _isColorPropDelayDone;
	/// <summary>
	/// Time into the prop intro at which Explode runs; PlayEffect sets it to 1.2 and Update sets it
	/// to -1 after it fires, so it runs once.
	/// </summary>
	private float _timeToExplodeForColorProp;
    private List<MatchInfo> _bombsGen;

    /// <summary>
    /// Lasers launched but not yet landed; the trail phase waits until this is back to zero.
    /// </summary>
    private int _flyCount;
    /// <summary>
    /// Laser records keyed by target index, filled by StartTrailFly and read by OnTrailFlyEnd and
    /// UpdateTrails.
    /// </summary>
    private Dictionary<int, TrailInfo> _trails = new Dictionary<int, TrailInfo>();
    /// <summary>
    /// Depth for the next laser: it starts at minus the running count and rises 0.01 per laser.
    /// With two bombs running, the second starts at -2 while the first started at -1.
    /// </summary>
    private float _startTrailZ;

	/// <summary>
	/// Creates the effect color bomb at (row, col), hides the real bomb view and drop-locks its
	/// cell. When no color is given, it takes the cell's shown color; if the color is still None,
	/// Start picks one.
	/// </summary>
	public ElimColorCmd (int row, int col, ElementColor color = ElementColor.None, bool isColorProp = false, List<MatchInfo> bombsGen = null) {
		_gridModel = LevelController.Current.level.currentGrid;
		_gridView = LevelController.Current.currGridView;

		_effectElem = ElementModel.CreateBomb(BombType.Color);
		_effectElem.SetPosition(row, col);
		_effectView = AssetUtility.CreateElement(_effectElem);

		_isColorProp = isColorProp;
		_colorCell = _gridModel.GetCellAt(row, col);
		if (_colorCell != null) {
			_colorCell.isDropLocked = true;
			_colorView = _gridView.GetElement(_colorCell.element);
			if (_colorView != null) {
				_colorView.gameObject.SetActive(false);
			}
		}

		// In the prop variant the effect's spine children start fully transparent;
		// OnColorPropAnimDone fades them back in after the intro.
		if (_isColorProp) {
			foreach (Transform child in _effectView.transform) {
				SkeletonAnimation skeletonAnimation = child.gameObject.GetComponent<SkeletonAnimation>();
				skeletonAnimation.Skeleton.A = 0;
			}
		}

		_gridView.AddItem(_effectView);
		EffectController.Current.gridEffectsHolder.AddChild(_effectView.transform);

		_row = row;
		_col = col;
		_targetColor = color;
		if (_targetColor == ElementColor.None) {
			CellModel cellModel = _gridModel.GetCellAt(row, col);
			if (cellModel != null) {
				_targetColor = cellModel.showedColor;
			}
		}

		_jamSourceCell = _gridModel.GetCellAt(_row, _col);

        _bombsGen = bombsGen;
        // Complex pieces from the same move are registered with the engine as delayed births;
        // StartEliminate places each one in the cell where its anchor element gets eliminated.
        if (_bombsGen != null) {
            for (int i = 0; i < _bombsGen.Count; i++) {
                if (_bombsGen[i].complex != null) {
                    Engine.Instance.AddDelayBornElement(_bombsGen[i].complexFixedCell.element, _bombsGen[i].complex);
                }
            }
        }
    }

    /// <summary>
    /// Used when the bomb fires on its own: the effect element locks itself and takes the bomb's
    /// place in the cell, so EliminateSelf later empties that cell.
    /// </summary>
    public ElimColorCmd (ElementModel colorElem) : this (colorElem.row, colorElem.col) {
        _colorView = _gridView.GetElement(colorElem);
        _colorView.gameObject.SetActive(false);
        _effectElem.elimLocker = _effectElem;
        CellModel cellModel = _gridModel.GetCellAt(_row, _col);
        cellModel.element = _effectElem;
    }

    /// <summary>
    /// Used when the bomb is swapped with another element: that element's color becomes the target
    /// color.
    /// </summary>
    public ElimColorCmd (ElementModel colorElem, ElementModel otherElem) : this(colorElem.row, colorElem.col, otherElem.color) {
        _colorView = _gridView.GetElement(colorElem);
		_colorView.gameObject.SetActive(false);

        _otherElem = otherElem;
        _otherView = _gridView.GetElement(_otherElem);
    }

    /// <summary>
    /// True only when the other element is a horizontal, vertical, square or cross bomb. It decides
    /// the targeting mode, the effects and the skin, and it keeps that bomb out of the trail list.
    /// </summary>
    private bool IsOtherElemComplex {
        get {
            if (_otherElem == null) {
                return false;
            }
            BombType otherType = (BombType)_otherElem.subType;
            return (_otherElem.type == ElementType.Bomb) && (otherType == BombType.Horizontal || otherType == BombType.Vertical || otherType == BombType.Square || otherType == BombType.Cross);
        }
    }

    /// <summary>
    /// Picks the target color, builds the target list and resets all phase state before the first
    /// Update.
    /// </summary>
    public override void Start () {
        base.Start();
        ColorBombRunningCount+=1;
        // Each running bomb gets a lower starting depth, so the lasers of concurrent bombs start
        // at different depths.
        _startTrailZ = -1 * ColorBombRunningCount;
        // Without a given color, the engine's major color is picked while excluding colors claimed
        // by other running color bombs and colors that are level targets. If that yields None, the
        // major color is picked with no exclusions and is not claimed.
        if (_targetColor == ElementColor.None) {
            LevelModel level = LevelController.Current.level;
            List<TargetModel> targets = level.targets;
            List<ElementColor> exceptColors = new List<ElementColor>(_exceptColors);
            for (int i = 0; i < targets.Count; i++) {
                if (targets[i].type == ItemType.Element && targets[i].color != ElementColor.None) {
                    exceptColors.Add(targets[i].color);
                }
            }
            _targetColor = Engine.Instance.GetMajorColor(exceptColors);
            if (_targetColor != ElementColor.None) {
                _exceptColors.Add(_targetColor);
            } else {
                _targetColor = Engine.Instance.GetMajorColor(null);
            }
        }

        _targetElems = Engine.Instance.GetColorBombTargets(_targetColor, null, IsOtherElemComplex);
        _lockedTargetElems = new List<ElementModel>(_targetElems.Count);
        _lockCells = new List<CellModel>(_targetElems.Count);
        // A partner that is not a line, square or cross bomb is trailed first, at index 0.
        if (!IsOtherElemComplex && _otherElem != null) {
            _targetElems.Insert(0, _otherElem);
        }
        _effects = new List<GameObject>(1 + _targetElems.Count * 2);
        _timeCount = 0f;
        _targetIndex = 0;
        // With no targets the trail phase is skipped and the bomb goes straight to the 0.6 s
        // pause.
        _isTrailDone = (_targetElems.Count == 0);
        _flyCount = 0;
        _trails.Clear();
        _isDelayDone = false;
        _isElimOneByOne = false;
        // Without the prop intro this flag starts true, so Update goes directly to the trails.
        _isColorPropDelayDone = !_isColorProp;

        PlayEffect();
    }

    /// <summary>
    /// Each phase returns while it is active, so a later phase never runs in the same frame as an
    /// earlier, unfinished one.
    /// </summary>
    public override void Update (float deltaTime) {
        base.Update(deltaTime);
        _timeCount += deltaTime;

        if (!_isColorPropDelayDone) {
            // Explode fires once at 1.2 s; at 1.55 s the intro ends and the clock restarts for the
            // trail phase.
            if (_timeToExplodeForColorProp > 0 && _timeCount >= _timeToExplodeForColorProp) {
                Explode();
                _timeToExplodeForColorProp = -1;
            }
            if (_timeCount >= 1.55f) {
                OnColorPropAnimDone();
                _timeCount = 0f;
            }
            return;
        }

        if (!_isTrailDone) {
            if (_targetIndex < _targetElems.Count) {
                // One target is trailed per whole 0.05 s elapsed; a 0.12 s frame starts two trails
                // and carries 0.02 s over.
                while (_timeCount > 0.05f) {
                    TrailTargets();
                    if (_targetIndex == _targetElems.Count) {
                        // When every listed target has been trailed, the engine is asked again
                        // with the current list. If the list did not grow, the loop stops and
                        // leftover time is dropped.
                        Engine.Instance.GetColorBombTargets(_targetColor, _targetElems, IsOtherElemComplex);
                        if (_targetIndex == _targetElems.Count) {
                            _timeCount = 0f;
                            break;
                        }
                    }
                    _timeCount -= 0.05f;
                }
            } else if (_flyCount <= 0) {
                OnTrailDone();
                _timeCount = 0f;
            }
            return;
        }

        // Fixed 0.6 s pause after the lasers; the clock is reset just before StartEliminate.
        if (!_isDelayDone) {
            if (_timeCount >= 0.6f) {
                _isDelayDone = true;
                _timeCount = 0f;
                StartEliminate();
            }
            return;
        }

        // Eliminates one target per whole 0.2 s and stops as soon as the list is empty.
        if (_isElimOneByOne) {
            _elimTimeCount += deltaTime;
            while (_elimTimeCount > 0.2f) {
                EliminateNext();
                if (_targetElems.Count == 0) {
                    break;
                }
                _elimTimeCount -= 0.2f;
            }
        }

        // Done waits until 0.334 s after elimination started and the list is empty, the same 0.334
        // s used as the receive delay on eliminated cells.
        if (_timeCount >= 0.334f && _targetElems.Count == 0) {
            Done();
        }
    }

    /// <summary>
    /// Counts the explosion in the level log, gives up this bomb's running count and releases every
    /// drop lock it set, so those cells can refill.
    /// </summary>
    protected override void Done () {
		ColorBombRunningCount-=1;
		LevelController.Current.levelLog.bombExplode++;
        for (int i = 0, iMax = _lockCells.Count; i < iMax; i++) {
            CellModel cellModel = _lockCells[i];
            cellModel.isDropLocked = false;
        }
        if (_colorCell != null) {
            _colorCell.isDropLocked = false;
        }
        base.Done();
    }

    /// <summary>
    /// Starts the combine effects at once; in the prop variant it only schedules Explode at 1.2 s
    /// into the intro.
    /// </summary>
    private void PlayEffect () {
        if (_isColorPropDelayDone) {
            Combine();
        } else {
			_timeToExplodeForColorProp = 1.2f;
		}

        SoundManager.Instance.RainbowBombBoomStep("Combine");
    }

    /// <summary>
    /// Hides the bomb and the effect view's first child, and fades out a line, square or cross
    /// partner. It then spawns three effects under the effect view, picked by whether the partner
    /// is such a bomb.
    /// </summary>
    private void Combine () {        
        _colorView.gameObject.SetActive(false);
        _effectView.transform.GetChild(0).gameObject.SetActive(false);

        if (IsOtherElemComplex) {
            _otherView.RunActions(new MTSpineFadeOut(0.25f));
        }

        Vector3 pos = new Vector3(0, 0, 1);

        string effectPrefab0;
        string effectPrefab1;
        string effectPrefab2;
        if (IsOtherElemComplex) {
            effectPrefab0 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_a";
            effectPrefab1 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_1_b";
            effectPrefab2 = "Effects/Spine/SpecialEffect/ColorBomb_zha";
        } else {
            effectPrefab0 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_a";
            effectPrefab1 = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_1_b";
            effectPrefab2 = "Effects/Spine/SpecialEffect/ColorBomb_yuansu";
        }

		float ishead = 0.0f;
		_effects.Add(EffectController.Current.ShowEffectAndDestroy(effectPrefab0, pos, 0f, ishead, 1f, _effectView.transform));
		_effects.Add(EffectController.Current.ShowEffectAndDestroy(effectPrefab1, pos, 0f, ishead, 1f, _effectView.transform));

        GameObject degDownEffect2 = EffectController.Current.ShowEffectAndDestroy(effectPrefab2, pos, 0f, ishead, 1f, _effectView.transform);
        
        // The spinning effect is placed 0.1 lower in z than this bomb's first laser.
        degDownEffect2.transform.localPosition = new Vector3(0,0,_startTrailZ-0.1f);
        if (degDownEffect2 != null) {
            _effects.Add(degDownEffect2);
            if (IsOtherElemComplex) {
                SkeletonAnimation skeletonAnimation = degDownEffect2.GetComponent<SkeletonAnimation>();
                string skinName = string.Empty;
                // The skin follows the partner's bomb type.
                switch ((BombType) _otherElem.subType) {
                    case BombType.Horizontal:
                        skinName = "heng";
                        break;
                    case BombType.Vertical:
                        skinName = "shu";
                        break;
                    case BombType.Cross:
                        skinName = "zhadan";
                        break;
                    case BombType.Square:
                        skinName = "shizi";
                        break;
                }
                skeletonAnimation.Skeleton.SetSkin(skinName);
            }
            degDownEffect2.ShowSpineAnim(IsOtherElemComplex ? "xuanzhuan" : "zhuanq", false, 0f);
        }
    }

    /// <summary>
    /// Ends the prop intro by fading the effect's spine children back in from the alpha 0 set in
    /// the constructor.
    /// </summary>
    private void OnColorPropAnimDone () {
        _isColorPropDelayDone = true;
        if (_effectView != null) {
            foreach (Transform child in _effectView.transform) {
                child.gameObject.RunAction(new MTSpineFadeIn(0.1f));
            }
        }
    }

    /// <summary>
    /// Plays the effect view's explode animation and a burst effect at its grid position, with z
    /// flattened to 0. It runs at 1.2 s into the prop intro and again when the trail phase ends.
    /// </summary>
    private void Explode () {
        if (_effectView == null) {
            return;
        }

        _effectView.ShowExplodeColor();
        Vector3 pos = _effectView.transform.localPosition;
        pos.z = 0;
        EffectController.Current.ShowEffectAndDestroy((IsOtherElemComplex ? "Effects/Particle/Color_ColorBomb_hop/ColorBomb_zhadan_4" : "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_4"), pos, 0f, 1.6f);
    }

    /// <summary>
    /// Claims at most one target per call. Dead targets and ones already locked by another
    /// elimination are skipped, but the index still moves past them. A claimed target is locked by
    /// the effect element, its cell is drop-locked and a laser is sent to it.
    /// </summary>
    private void TrailTargets () {
        if (_targetElems.Count == 0) {
            return;
        }
        int trailCount = 1;
        while (trailCount > 0 && _targetIndex < _targetElems.Count) {
            ElementModel targetElem = _targetElems[_targetIndex];
            if (!targetElem.isDead && targetElem.elimLocker == null) {
                targetElem.elimLocker = _effectElem;

				StartTrailFly2(targetElem);
                trailCount--;
                _lockedTargetElems.Add(targetElem);
                CellModel cellModel = _gridModel.GetCellAt(targetElem.position);
                cellModel.isDropLocked = true;
                _lockCells.Add(cellModel);
                SoundManager.Instance.RainbowBombBoomStep("StartTrail");
            }
            _targetIndex++;
        }
    }

  /// <summary>
  /// Sends a spine laser from the effect view to the target in the effect view's local space, then
  /// schedules OnTrailFlyEnd with the current target index after the laser's flight time. A target
  /// with no view gets no laser and no callback, so it never raises _flyCount.
  /// </summary>
  private void StartTrailFly2 (ElementModel targetElem) {
      Element targetElemView = _gridView.GetElement(targetElem);
      if(targetElemView == null)
      {
        return;
      }

      GameObject targetObj = targetElemView.gameObject;
      if (targetObj == null) {
          return;
      }

      Vector3 GOpos = _effectView.transform.localPosition;
      Vector3 sourPos = new Vector3(0, 0, 0);
      // Target offset from the bomb; the laser starts at the effect view's origin.
      Vector3 targPos = targetObj.transform.localPosition;
      
      targPos.x -= GOpos.x;
      targPos.y -= GOpos.y;
      

      GameObject trailFx1 = AssetUtility.InstantiatePrefab("Effects/Spine/SpecialEffect/SpineColorLaser", true, true);
      trailFx1.transform.SetParent(_effectView.transform);
      trailFx1.transform.localScale = Vector3.one;
      trailFx1.transform.localPosition = new Vector3(0,0,_startTrailZ);
      _startTrailZ+=0.01f;
      
      float t_duration = trailFx1.GetComponent<SpineColorLaser>().StartFly((Vector2)targPos);
      
      _effects.Add(trailFx1);
      _flyCount++;

      targetObj.RunActions(
         new MTDelayTime(t_duration),
         new MTCallFuncO(OnTrailFlyEnd, _targetIndex)
      );
      
      // When the partner is a bomb, a target that still counts toward a level goal is collected
      // now and shows its collect animation.
      if(_otherElem != null && _otherElem.isBomb){
          LevelModel level = LevelController.Current.level;
          if(level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)targetElem.type, targetElem.color)>0){
              int collectedNum = level.TryAddElimItemToTargets(ItemType.Element, (int)targetElem.type, targetElem.color);
              Element element = LevelController.Current.currGridView.GetElement(targetElem);
              element.ShowCollectAnim(collectedNum);
          }
      }
  }

	/// <summary>
	/// Particle-and-ray version of the laser with a fixed 0.2 s flight; it records the ray in
	/// _trails, where UpdateTrails and OnTrailFlyEnd can find it.
	/// </summary>
	private void StartTrailFly (ElementModel targetModel) {
        Element targetElement = _gridView.GetElement(targetModel);
        if(targetElement == null)
        {
          return;
        }

        GameObject targetObj = targetElement.gameObject;
        if (targetObj == null) {
            return;
        }
        Vector3 GOpos = _effectView.transform.localPosition;
        Vector3 sourPos = new Vector3(0, 0, 0);
        Vector3 targPos = targetObj.transform.localPosition;
        
        targPos.x -= GOpos.x;
        targPos.y -= GOpos.y;

        GameObject trailFx1 = AssetUtility.InstantiatePrefab("Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_3", true, true);
        
        ParticleSystem ps = trailFx1.GetComponentInChildren<ParticleSystem>();
        ps.Simulate(0);

        GameObject trailFx = LaserRay.CreateRender(_effectView.transform, sourPos, targPos, 0.2f, trailFx1, targetObj);
        _trails.Add(_targetIndex, new TrailInfo(trailFx, targetObj));
        trailFx.transform.SetPositionZ(-4);
        _effects.Add(trailFx);


        targetObj.RunActions(
           new MTDelayTime(0.2f),
           new MTCallFuncO(OnTrailFlyEnd, _targetIndex)
        );

        LevelModel level = LevelController.Current.level;
        if(level.CheckThenGetRemainNumOfTarget(ItemType.Element, (int)targetModel.type, targetModel.color) > 0 && _otherElem != null && _otherElem.isBomb){
            int collectedNum = level.TryAddElimItemToTargets(ItemType.Element, (int)targetModel.type, targetModel.color);
            Element element = LevelController.Current.currGridView.GetElement(targetModel);
            element.ShowCollectAnim(collectedNum);
        }
    }

    /// <summary>
    /// Handles a landed laser. When the partner is complex and the target is jelly, the target is
    /// replaced in the grid and in _targetElems by a new piece: a bomb of the partner's type, with
    /// horizontal or vertical picked 50/50, or a fish of the target color. Elimination later
    /// triggers that piece.
    /// </summary>
    private void OnTrailFlyEnd (object targetIndex) {
        _flyCount--;
        int intIndex = (int)targetIndex;
        
        if(_trails.ContainsKey(intIndex))
            _trails[intIndex].isDone = true;
        
        ElementModel targetElem = _targetElems[intIndex];
        if (_otherElem != null && _otherElem.isComplex && targetElem.isJelly) {
            ElementModel complexElem = null;
            if (_otherElem.isBomb) {
                BombType bombType = (BombType)_otherElem.subType;
                if (bombType == BombType.Horizontal || bombType == BombType.Vertical) {
                    bombType = UnityEngine.Random.Range(0f, 1f) < 0.5f ? BombType.Horizontal : BombType.Vertical;
                }
                complexElem = ElementModel.CreateBomb(bombType, ElementColor.None);
                complexElem.isMadeByRainbow = true;
            } else if (_otherElem.isFish) {
                complexElem = ElementModel.CreateFish(_targetColor);
            }

            if (complexElem != null) {
                // Make sure the bomb won't become floating
                Engine.Instance.ReplaceElement(targetElem, complexElem, true, true);
                targetElem = complexElem;
                _targetElems[intIndex] = complexElem;
            }
        }

        Element targetElement = _gridView.GetElement(targetElem);
        if (targetElement != null) {
            EffectController.Current.PlayComplexBornEffect(targetElement);
        }

        CellModel model = _gridModel.GetCellAt(targetElem.row, targetElem.col);

        // The shake and hit effect play only on non-bomb targets in cells with no obstacle, or
        // with one that lets eliminations pass.
        if (model.obstacle == null || model.obstacle.isPassElim) {
            if (!targetElem.isBomb && targetElement != null) {
                targetElement.ShowShakeAnim();
                Vector3 pos = new Vector3(0, 0, 0);
                string degDownPrefab = "Effects/Particle/Color_ColorBomb_hop/ColorBomb_yuansu_2";
                _effects.Add(EffectController.Current.ShowEffectAndDestroy(degDownPrefab, pos, 0f, 0f, 1f, targetElement.transform));
            }
        }
    }

  /// <summary>
  /// Gives up this bomb's claim on its color so later color bombs may pick it, then explodes.
  /// </summary>
  private void OnTrailDone () {
      _exceptColors.Remove(_targetColor);
      _isTrailDone = true;
      Explode();
  }

  /// <summary>
  /// For each landed ray: hides it if its target object is gone, otherwise snaps it to full length.
  /// </summary>
  private void UpdateTrails () {
	  foreach (TrailInfo info in _trails.Values) {
		  if (info.Trail == null || !info.isDone) {
			  continue;
		  }
		  if (info.Target == null) {
			  info.Trail.SetActive(false);
		  } else {
			  LaserRay laserRay = info.Trail.GetComponent<LaserRay>();
			  laserRay.Progress = 1;
		  }
      }
  }

    /// <summary>
    /// Hands every tracked effect that still exists to the effect controller for destruction and
    /// empties the list.
    /// </summary>
    private void DestroyEffects () {
        for (int i = 0, iMax = _effects.Count; i < iMax; i++) {
            GameObject go = _effects[i];
            if (go != null) {
                EffectController.Current.DestroyEffect(go, 1);
            }
        }
        _effects.Clear();
    }

    /// <summary>
    /// Removes the bomb and partner views and releases this bomb's elimLocker on its targets. It
    /// then either eliminates all claimed targets at once or, when the partner is complex, switches
    /// to one-at-a-time elimination.
    /// </summary>
    private void StartEliminate () {
        DestroyEffects();
        SoundManager.Instance.RainbowBombBoomStep("StartEliminate");

        EliminateSelf();
        // With no targets, Update reaches Done 0.334 s later.
        if (_targetElems.Count == 0) {
            return;
        }

        // Locks held by this bomb are cleared, so its targets are no longer marked as claimed when
        // the engine eliminates them.
        for (int i = 0, iMax = _targetElems.Count; i < iMax; i++) {
            ElementModel targetElem = _targetElems[i];
            if (targetElem.elimLocker == _effectElem) {
                targetElem.elimLocker = null;
            }
        }

        if (_otherElem == null || !_otherElem.isComplex) {
            // Only claimed targets are eliminated here; each of their cells also gets a side shake
            // and a 0.334 s receive delay.
            for (int i = 0, iMax = _lockedTargetElems.Count; i < iMax; i++) {
                ElementModel targetElem = _lockedTargetElems[i];
                CellModel cellModel = _gridModel.GetCellAt(targetElem.row, targetElem.col);
                Engine.Instance.TryAddSideShake(cellModel.pos, null, 0.1f, 0.2f);
                int elimScore = Engine.Instance.EliminateCell (cellModel, ElimSource.Bomb | ElimSource.ColorBomb, false, _jamSourceCell);
                Engine.Instance.SetCellRecvDelayTime(cellModel, 0.334f);
                EffectController.Current.ShowElimScore(cellModel.row, cellModel.col, elimScore, _targetColor, 1);

                // Current version: this must be after the target was eliminated, otherwise some behaviour like jelly might not be correct
                ElementModel delayElement = Engine.Instance.GetDelayBornElement(targetElem);
                if(delayElement!=null)
                {
                    // The cell is kept from receiving drops, and the delayed piece is placed there
                    // with a new view.
                    cellModel.ForbidToReceive();
                    delayElement.SetPosition(targetElem.row, targetElem.col);
                    Element delayElementView = AssetUtility.CreateElement(delayElement);
                    _gridView.AddItem(delayElementView);
                    cellModel.element = delayElement;                    
                }                
            }
            Engine.Instance.StartSideEliminate();
            Engine.Instance.StartSideShake();
            // Emptying the list lets Update call Done.
            _targetElems.Clear();

        } else {
            // With a complex partner the first target goes now and the rest follow one per 0.2 s
            // from Update.
            _isElimOneByOne = true;
            _elimTimeCount = 0f;
            EliminateNext();
        }
    }

    /// <summary>
    /// Pops targets from the end, so elimination runs in reverse trail order. It eliminates the
    /// first popped target that is still alive and not locked; any skipped targets are dropped for
    /// good.
    /// </summary>
    private void EliminateNext () {
        while (_targetElems.Count > 0) {
            int lastIdx = _targetElems.Count - 1;
            ElementModel elem = _targetElems[lastIdx];
            _targetElems.RemoveAt(lastIdx);
            if (!elem.isDead && !elem.isElimLocked) {
                CellModel cellModel = _gridModel.GetCellAt(elem.row, elem.col);
                int elimScore = Engine.Instance.EliminateCell (cellModel, ElimSource.Bomb | ElimSource.ColorBomb, false, _jamSourceCell);
                Engine.Instance.SetCellRecvDelayTime(cellModel, 0.334f);
                Engine.Instance.StartSideEliminate();
                EffectController.Current.ShowElimScore(cellModel.row, cellModel.col, elimScore, _targetColor, 1);

                break;
            }
        }
    }

	/// <summary>
	/// Destroys the effect view. If a bomb view exists, it also clears the bomb's cell or destroys
	/// the partner's view, and it delays refilling of those cells by 0.334 s.
	/// </summary>
	private void EliminateSelf () {
        _gridView.DestroyItem(_effectView, true);

        if (_colorView == null) {
            return;
        }

        CellModel cellModel = _gridModel.GetCellAt(_effectElem.row, _effectElem.col);   
        // With no partner the effect element sits in the cell, so it is unlocked, given zero hp
        // and removed from the cell.
        if (_otherElem == null) {
            _effectElem.elimLocker = null;
            _effectElem.hp = 0;
            cellModel.element = null;
        } else {
            Engine.Instance.StartSideEliminate();
            CellModel otherModel = _gridModel.GetCellAt(_otherElem.row, _otherElem.col);
            Engine.Instance.SetCellRecvDelayTime(otherModel, 0.334f);
            _gridView.DestroyItem(_otherView, true);
        }

        Engine.Instance.SetCellRecvDelayTime(cellModel, 0.334f);
        _gridView.DestroyItem(_colorView, true);
    }

    /// <summary>
    /// Colors claimed by running color bombs, shared by all instances; Start adds a color and
    /// OnTrailDone removes it, so two bombs active together pick different colors when they can.
    /// </summary>
    private static List<ElementColor> _exceptColors = new List<ElementColor>();

    /// <summary>
    /// A laser object and its target object; isDone is set when the laser lands.
    /// </summary>
    private class TrailInfo {
	    public TrailInfo (GameObject trail, GameObject target) {
            Trail = trail;
            Target = target;
            isDone = false;
        } 

        public GameObject Trail { get; set; }
        public GameObject Target { get; set; }
        public bool isDone { get; set; }
    }
}
