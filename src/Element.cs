/*
 * Drives the on-board view of one board element. It picks a skin and a Spine animation for each
 * element type from the ElementModel's type, color, subtype, hp and trigger countdown, and plays
 * them for still, idle, hint, move, fall, drop, click, trigger and eliminate events. InitView sets
 * a per-type animation prefix and two flags, and OnAnimCompleteDelegate reads those flags to
 * return to the still animation after drop or click animations. Hp and countdown changes play a
 * break animation first and defer follow-up work through timed actions tagged with a number, which
 * later calls cancel by that tag. Collecting a target creates or reuses a flying view, plays its
 * show animation, then sends it and a particle trail along a curve to the target slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;
using Spine;
using Spine.Unity;

public class Element : ItemView
{
	// 将带表现的元素加进来
	private static HashSet<ElementType> _elemCollectWithEffect = new HashSet<ElementType>() {
		ElementType.CupCake,
		ElementType.Waffle,
		ElementType.Climber,
		ElementType.Alternater,
		ElementType.Clock,
	};

	/// <summary>
	/// Types whose flying view gets a trailing target_flying2 particle in ShowCollectFlyEffect.
	/// Unlike the collect set, this set also holds Button.
	/// </summary>
	private static HashSet<ElementType> _elemFlyWithEffect = new HashSet<ElementType>() {
		ElementType.CupCake,
		ElementType.Waffle,
		ElementType.Climber,
		ElementType.Alternater,
		ElementType.Button,
		ElementType.Clock,
	};

	/// <summary>
	/// Tag on the deferred base.OnHPChange call scheduled in OnHPChange. StopAction with this tag
	/// drops a call that is still pending, as the waffle, firework, button, mouse box, falling and
	/// mouse-move paths do.
	/// </summary>
	private static readonly int OnHpChangeTag = 1024;
	/// <summary>
	/// Tag on the PopcornBucket's delayed UpdateView. It is kept distinct from OnHpChangeTag, so
	/// cancelling one kind of pending action leaves the other running.
	/// </summary>
	private static readonly int ActionStillLater = 1023;
	private const float _CollectItemTimeCupUp = 0.333333343f;
	private const float _CollectItemTimeCupDown = 0.333333313f;
	private const float _CollectItemTimeCup = 0.5f;

	private const float _CollectItemTimeAddStepUp = 0.16666667f;
	private const float _CollectItemTimeAddStepDown = 0.19999999f;
	private const float _CollectItemTimeAddStep = 0.633333325f;

	private const float _CollectItemTimeBookUp = 0.333333343f;
	private const float _CollectItemTimeBookDown = 0.333333313f;
	private const float _CollectItemTimeBook = 0.533333361f;

	private const float _CollectItemTimeBearUp = 0.16666667f;
	private const float _CollectItemTimeBearDown = 0.19999999f;
	private const float _CollectItemTimeBear = 0.633333325f;

	private const float _CollectItemTimeMiceUp = 0.2f;
	private const float _CollectItemTimeMiceDown = 0.2f;
	private const float _CollectItemTimeMice = 0.43333334f;

    /// <summary>
    /// Set per type in InitView and read in OnAnimCompleteDelegate, to return to the still
    /// animation when a click or drop animation ends.
    /// </summary>
    protected bool _needToPlayStillAfterClick = false;
    protected bool _needToPlayStillAfterDrop = false;

	private AlarmClockNumber _clockNumber;
	public ElementModel element
	{
		get { return _model as ElementModel; }
	}

	/// <summary>
	/// Looked up among the children on first use and then cached, so later calls skip the search.
	/// </summary>
	public AlarmClockNumber ClockNumber
	{
		get
		{ 
			if (_clockNumber == null)
			{
				_clockNumber = gameObject.GetComponentInChildren<AlarmClockNumber>();
			}
			return _clockNumber;
		}
	}

	/// <summary>
	/// Locks go into their own holder and every other type shares the elements holder. Z order is
	/// adjusted after the reparenting.
	/// </summary>
	public override void UpdateHolder(Grid grid)
	{
		GridHolderType holderType = GridHolderType.Elements;
		if (element.type == ElementType.Lock)
		{
			holderType = GridHolderType.Locks;
		}
		grid.GetHolder(holderType).AddChild(transform, false);
		AdjustZOrder(grid);
	}

	/// <summary>
	/// Runs the base setup first, then resets the z offset and applies the per-type prefix and
	/// flags. Types not listed get only the zero z offset and keep the flags' field defaults.
	/// </summary>
	protected override void InitView()
	{
		base.InitView();
		_zOffset = 0f;
		switch (element.type)
		{
		case ElementType.ColorCopier:
			_animPrefix = "Mirror_";
			_needToPlayStillAfterDrop = true;
			break;
        case ElementType.CottonCandyCreator:
            _zOffset = -0.01f;
            break;
		case ElementType.EndlessWell:

            _needToPlayStillAfterClick = true;
			break;
		case ElementType.Climber:
			_animPrefix = "Balloon_";
            _needToPlayStillAfterClick = true;
            _needToPlayStillAfterDrop = true;
			break;
        case ElementType.CupCake:
            _animPrefix = "Cake_";
            break;
        case ElementType.Bomb:
            _animPrefix = "Bomb_";
            _needToPlayStillAfterDrop = true;
            break;
        case ElementType.Alternater:
            _animPrefix = "safe_";
            _needToPlayStillAfterClick = true;
            _needToPlayStillAfterDrop = true;
            break;
        case ElementType.MusicNote:
        case ElementType.FireWork:
            _needToPlayStillAfterDrop = true;
            break;
		}
	}

	/// <summary>
	/// Builds a skin name from the model and applies it through SetAnimSkin with the given
	/// animation. When no case sets a name, SetAnimSkin is not called and the current skin stays,
	/// e.g. a Waffle at hp 0 or an Alternater with subType 2.
	/// </summary>
	protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f)
	{
		string skin = null;
		switch (element.type)
		{
		case ElementType.Jelly:
			if (element.color == ElementColor.MagicMirror)
			{
				skin = "FireworkPillows";
			}
			else
			{
				// The color index picks the brick skin, e.g. color 2 gives brick2_0.
				skin = "brick" + (int)element.color + "_0"; 
			}
			break;
		case ElementType.Bomb:
			switch ((BombType)element.subType)
			{
			case BombType.Horizontal:
				skin = "brick0_heng";
				break;
			case BombType.Vertical:
				skin = "brick0_shu";
				break;

			case BombType.Square:
				skin = "bomb_square";
				break;

			case BombType.Color:
				skin = "brick_color"; 
				break;

			case BombType.Cross:
				skin = "bomb_cross";
				break;

            case BombType.BigBomb2x2:
                skin = "BigBomb2x2_" + element.hp;
                break;
			}

			// Rainbow-made bombs use the _cai variant, e.g. Horizontal becomes brick0_heng_cai.
			if (element.isMadeByRainbow)
			{
				skin += "_cai";
			}
			break;
		case ElementType.CupCake:
			skin = "Cake";
			break;
		case ElementType.Waffle:
			if (_model.hp > 0)
				skin = "Waffle" + element.hp;
			break;
		case ElementType.MiceBox:
			if (_model.hp > 0)
			{
				GridModel currentGrid = LevelController.Current.level.currentGrid;
				CellModel cell = currentGrid.GetCellAt(row, col);
				// While a mouse is moving through the cell no skin is set, so the current one
				// stays. Otherwise hp and mouse presence pick it, e.g. hp 2 with a mouse gives
				// MiceBox_2_has.
				if (cell.MouseState != MouseState.MouseMoving)
				{
					skin = "MiceBox_" + element.hp;
					if(cell.HasMice)
					{
						skin += "_has";
					} else {
						skin += "_none";
					}
				}
			}
			break;
		case ElementType.Treasure:
			if (_model.hp > 0)
				skin = "Waffle" + element.hp;
			break;
		case ElementType.Clock:
			skin = "AlarmClock_" + (int)element.color;
			// Besides the skin, the clock's number display is set up from subType.
			ClockNumber.InitNumber(element.subType);
			break;
		case ElementType.Umbrella:
			if (_model.hp > 0)
				skin = "Waffle" + element.hp;
			break;
		case ElementType.Table:
			if (_model.hp > 0)
				skin = "Waffle" + element.hp;
			break;
		case ElementType.FireWork:
            // The skin index counts hits taken from 3: hp 3 gives candlelabra_0 and hp 1 gives
            // candlelabra_2.
            skin = "candlelabra_" + (3 - element.hp);
			break;
		case ElementType.HoneyJar:
			skin = "HoneyJar";
			// Subtype 1 or below uses the plain HoneyJar skin, while subtype 2 gives HoneyJar2.
			if (element.subType > 1)
			{
				skin += element.subType;
			}
			break;
		case ElementType.JamJar:
            // The countdown maps to a stage from 0 to 3, with out-of-range values clamped. CD 5
            // gives JamJar_0, CD 2 gives JamJar_1 and CD -1 gives JamJar_3.
            if (element.triggerCD > 3)
            {
                skin = "JamJar_0";
            }
            else if (element.triggerCD < 0)
            {
                skin = "JamJar_3";
            }
            else
            {
                skin = "JamJar_" + (3 - element.triggerCD);
            }
			break;
		case ElementType.PopcornBucket:
            // This is the jam jar's mapping done with Clamp. CD 5 clamps to 3 and gives
            // PopcornBucket_0, and CD -2 clamps to 0 and gives PopcornBucket_3.
            int tmpCd = Mathf.Clamp(element.triggerCD, 0, 3);
			skin = "PopcornBucket_" + (3 - tmpCd);
			break;
		case ElementType.BubbleNozzle:
			// Only three stages exist here: CD 3 or more gives BubbleNozzle_0, CD 2 gives _1, and
			// CD 1 or less gives _2.
			if (element.triggerCD >= 3)
			{
				skin = "BubbleNozzle_0";
			}
			else if(element.triggerCD <= 0)
			{
				skin = "BubbleNozzle_2";
			}
			else
			{
				skin = "BubbleNozzle_" + (3-element.triggerCD);
			}
			break;
		case ElementType.CottonCandy:
			skin = "CottonCandy";
			break;
		case ElementType.Gift:
			skin = "Gift_" + (int)element.color;
			break;
		case ElementType.FlyMob:
			skin = "FlyMob" + (int)element.color;
			break;
		case ElementType.Fish:
			skin = "clover" + (int)element.color + "_0";
			break;
		case ElementType.WaterPot:
			skin = "Gift_" + (int)element.color;
			break;
		case ElementType.Lock:
			skin = "ColorLock_" + (int)element.color;
			break;
		case ElementType.AntiqueBox:
			skin = "antiquebox_" + element.hp;
			// At hp 1 the skin also shows whether the cell's collection is an Antique item, e.g.
			// antiquebox_1_has. At hp 0 it switches to the plain antique skin.
			if(element.hp == 1){
				GridModel currentGrid = LevelController.Current.currGridView.model;
				CellModel cell = currentGrid.GetCellAt(row, col);
				if (cell.collectionModel != null && cell.collectionModel.type == CollectionType.Antique)
				{
					skin = skin + "_has";
				}
				else
				{
					skin = skin + "_none";
				}
			} else if (element.hp == 0)
			{
				skin = "antique";
			}
			break;
		case ElementType.CottonCandyCreator:
			skin = "CottonCandyCreator";
			break;
		case ElementType.AddStep:
			skin = "AddStep_" + element.subType;
			break;
		case ElementType.ColorCopier:
			skin = "Mirror";
			break;
		case ElementType.Climber:
			skin = "Balloon_" + (int)element.color;
			break;
		case ElementType.Stone:
			skin = "Stone_" + element.hp;
			break;
		case ElementType.Alternater:
			// Subtypes 0 and 1 pick a layer skin under the safe_ prefix set in InitView. Other
			// subtypes leave the skin unchanged.
			if (element.subType == 0)
			{
				skin = _animPrefix + "layer1";
			}
			else if(element.subType == 1)
			{
				skin = _animPrefix + "layer2";
			}
			break;
		case ElementType.Mushroom:
			if (element.subType == 0)
			{
				skin = "Mushroom_normal";
			}
			else
			{
				skin = "Mushroom_little";
			}
			break;
		}

		if (skin != null)
		{
			SetAnimSkin(skin, animName, loop, startTime);
        }
    }

	/// <summary>
	/// Re-applies the base view, then starts the still animation that matches the current state.
	/// The delayed UpdateView calls in this class use this to return an element to rest.
	/// </summary>
	public override void UpdateView()
	{
		base.UpdateView();
		ShowStillAnim();
	}

	#region Animations
	/// <summary>
	/// Only JamJar and PopcornBucket react here. Each plays its trigger animation and calls
	/// UpdateView after a fixed delay to restore the skin and the still animation.
	/// </summary>
	public void ShowTriggerAnim(CellModel[] triggers = null, float flyTime = 0f)
	{
		if (element.type == ElementType.JamJar)
		{
			ShowAnim("launch");

			this.RunActions(new MTDelayTime(0.74f), new MTCallFunc(() => {
					UpdateView();
				}));

			// The launch particle appears at the jar's cell and is removed after 1.5 seconds.
			EffectController.Current.ShowEffectAndDestroy("Effects/Particle/jam/jam_launch", _model.row, _model.col, 0f, 1.5f);
		}
		else if (element.type == ElementType.PopcornBucket)
		{
            SoundManager.Instance.PopcornBucketEruption();
			// Cancels a pending still refresh queued by OnTriggerCDChange, so it cannot replace
			// the eruption animation early.
			this.StopAction(ActionStillLater);
			ShowAnim("broken_3_0");
			this.RunActions(new MTDelayTime(0.87f), new MTCallFunc(() => {
				UpdateView();
				}));
		}
	}

	/// <summary>
	/// Picks the resting animation from type and state. Types not listed play "still" once without
	/// looping.
	/// </summary>
	public virtual void ShowStillAnim()
	{
		switch (element.type)
		{
		case ElementType.PopcornBucket:
			// A bucket that is still counting down plays still once. At CD 0 or below it loops
			// still_3.
			if (element.triggerCD > 0)
			{
				ShowAnim("still");
			}
			else
			{
				ShowAnim("still_3", true);
			}
			break;
		case ElementType.JamJar:
		case ElementType.BubbleNozzle:
			// CD 2 or more loops still_0, CD 1 loops still_2, and CD 0 or below loops still_3.
			if(element.triggerCD > 1)
			{
				ShowAnim("still_0", true);
			}
			else if (element.triggerCD > 0)
			{
				ShowAnim("still_2", true);
			}
			else
			{
				ShowAnim("still_3", true);
			}
			break;
		case ElementType.FlyMob:
			// A FlyMob at hp 1 loops its stun animation. Otherwise Range(0, 100) yields 0 to 99,
			// so about 15 in 100 calls play idle instead of still.
			if (element.hp == 1)
			{
				ShowAnim("stun_A", true);
			}
			else
			{
				int flag = UnityEngine.Random.Range(0, 100);

				if (flag < 15)
				{
					ShowAnim("idle");
				}
				else
				{
					ShowAnim("still");
				}
			}
			break;
		case ElementType.Climber:
		case ElementType.Alternater:
		case ElementType.Bomb:
			ShowAnim(_animPrefix + "still", true);
			break;
        case ElementType.MiceBox:
            GridModel currentGrid = LevelController.Current.currGridView.model;
            CellModel cell         = currentGrid.GetCellAt(element.position);
            // The still is skipped while a mouse is moving in the cell, which leaves the running
            // animation in place.
            if (cell != null && cell.MouseState != MouseState.MouseMoving)
            {
                ShowAnim("still");
            }
            break;
		case ElementType.Button:		// 静态图
			// The frame name follows hp, e.g. hp 2 plays still_2.
			ShowAnim("still_" + _model.hp);
			break;
		case ElementType.ColorCopier:
			// Every ColorCopier starts its looping still at the level's shared time count instead
			// of zero. Mirrors started at different moments are therefore at the same point in the
			// loop.
			float time = LevelController.Current.TimeCount;
			ShowAnim("Mirror_still", true, time);
			break;
		case ElementType.CottonCandyCreator:
		case ElementType.EndlessWell:
        case ElementType.MusicNote:
        case ElementType.Fairy:
        case ElementType.Lollipop:
        case ElementType.FairyDestination:
        case ElementType.FireWork:
			ShowAnim("still", true);
			break;
		default:
			ShowAnim("still");
			break;
		}
	}

	/// <summary>
	/// Coroutine that waits the given seconds and plays the Spine animation. It then restarts each
	/// child Animator's current layer-0 state from normalized time 0, so they begin together with
	/// it.
	/// </summary>
	private IEnumerator DelayShowAnim(float time, string anim, bool loop, float startTime)
	{
		yield return new WaitForSeconds(time);
		ShowAnim(anim, loop, startTime);
		Animator[] anims = transform.GetComponentsInChildren<Animator>();
		foreach(var aAnim in anims)
		{
			aAnim.Play(aAnim.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, 0f);
		}
	}

	/*
	 * 实现动画几种状态
	 * 1. 默认静帧 	 - 播放默认动画
	 * 2. 从坠落到静帧   - 坠落动画播完后接上默认动画
	 * 3. 从坠落到坠落   - 继续播坠落动画
	 * 4. 从静到坠落帧   - 坠落动画播完后回到静帧
	 * 
	 */
	public override void OnAnimCompleteDelegate(TrackEntry trackEntry)
	{
		bool shouldStill = false;
		// A dropped animation matches anywhere in its name, but a click animation matches only as
		// a suffix, e.g. Balloon_click. Other completions leave the animation as it is.
		if (_needToPlayStillAfterDrop && trackEntry.Animation.Name.IndexOf("dropped") > -1)
		{
			shouldStill = true;
		}
		else if (_needToPlayStillAfterClick && trackEntry.Animation.Name.EndsWith("click"))
		{
			shouldStill = true;
		}
		if (shouldStill)
		{
			ShowStillAnim();
		}
    }

    public void ShowHintAnim(Vector2 direction)
	{
		string name = "hint";
		// Bombs use the prefixed name, e.g. Bomb_hint plus the direction suffix. Every other type
		// uses hint plus the suffix, and the hint loops.
		if (element.type == ElementType.Bomb)
		{
			name = _animPrefix + name;
		}

		ShowAnim(name + GetDirectionalName(direction), true);
	}

	public void ShowBubbleMove(Vector2 direction, float startTime = 0f)
	{
		string name = "Balloon_fly_up";
		ShowAnim(name, false, startTime);
	}

	public void ShowBorderBlockAnim(Vector2 direction)
	{
		ShowAnim("move3" + GetDirectionalName(direction), false);
	}

	public void ShowIdleAnim()
	{
		string name = "idle";
		// The Button suffix counts down from 5, e.g. hp 2 gives idle_3. Jelly draws Range(1, 4),
		// which is 1 to 3, giving brick_idle1 to brick_idle3.
		switch (element.type)
		{
		case ElementType.Button:
			name += "_" + (5 - element.hp);
			break;
		case ElementType.Jelly:
			int randNum = UnityEngine.Random.Range(1, 4);
			name = "brick_" + name + randNum;
			break;
		}
		
		ShowAnim(name);
	}

	public void ShowMoveAnim(bool active, Vector2 direction, float startTime = 0f)
	{
		string name = "move1";
		var reverse = true;
		// The active element plays move0 with the direction as given, and the other plays move1
		// with the direction reversed. FlyMob adds B at hp 1 and A otherwise, e.g. move0B.
		if(active)
		{
			name = "move0";
			reverse = false;
		}
		
		if(element.type == ElementType.FlyMob)
		{
			if (element.hp == 1)
			{
				name = name + "B";
			}

			else
			{
				name = name + "A";
			}
		}
		
		ShowAnim(name + GetDirectionalName(direction, reverse), false, startTime);
	}

	public void ShowCombineAnim(Vector2 direction)
	{
		ShowAnim("move_combination" + GetDirectionalName(direction), false);
	}

	public void ShowFallingAnim(Vector2 direction)
	{
		string name = string.Empty;
		switch (element.type)
		{
		case ElementType.ColorCopier:
        case ElementType.Climber:
        case ElementType.Alternater:
        case ElementType.CupCake:
			name = _animPrefix;
			break;
		case ElementType.FireWork:
			// A firework that starts falling drops any deferred hp update and runs base.OnHPChange
			// at once.
			gameObject.StopAction(OnHpChangeTag);
			base.OnHPChange();
			break;
		default:
			break;
		}

		name += "falling" + GetDirectionalName(direction);
		ShowAnim(name, false);
	}

    public void ShowDroppedAnim(Vector2 direction)
    {
        string name = string.Empty;

        switch (element.type)
        {
            // The same prefixed types as falling, plus Bomb. The prefix yields names like
            // Bomb_dropped..., which OnAnimCompleteDelegate detects by the dropped substring.
            case ElementType.ColorCopier:
            case ElementType.Climber:
            case ElementType.Alternater:
            case ElementType.Bomb:
            case ElementType.CupCake:
            name = _animPrefix;
            break;
        }

        name += "dropped" + GetDirectionalName(direction);
        ShowAnim(name, false);
    }


	public void ShowExplodeColor()
	{
		ShowAnim("explode_color", true);
	}

	public void ShowClockElimAnim(string name)
	{
		// Shifts the clock slightly in z before the animation, and hides its number after 0.4
		// seconds.
		QuickChangeZ(-0.01f);
		ShowAnim(name, false);
		_clockNumber.Hide(0.40f);
	}

	public void ShowElimAnim()
	{
		string name = string.Empty;
		switch (element.type)
		{
		case ElementType.ColorCopier:
        case ElementType.Climber:
        case ElementType.Alternater:
        case ElementType.CupCake:
			name = _animPrefix + "eliminate";
			break;
		case ElementType.Waffle:
			// Hp is already lowered, so the number names the stage being left: hp 1 plays
			// Waffle_broken_2.
			name = "Waffle_broken_" + (_model.hp + 1).ToString();
			break;
		default:
			name = "eliminate";
			break;
		}

		ShowAnim(name, false);
	}

	public void ShowAntiqueBoxElimAnim()
	{
		// Uses the same hp + 1 numbering as the waffle. At hp 1, the _has or _none suffix follows
		// the cell's Antique collection, as in the skin choice.
		string name = "antiquebox_broken_" + (_model.hp + 1).ToString();
		if(_model.hp == 1){
			GridModel currentGrid = LevelController.Current.currGridView.model;
			CellModel cell = currentGrid.GetCellAt(row, col);
			if (cell.collectionModel != null && cell.collectionModel.type == CollectionType.Antique)
			{
				name = name + "_has";
			}
			else
			{
				name = name + "_none";
			}
		}
		ShowAnim(name, false);
	}

	public void ShowShakeAnim()
	{
		ShowAnim("shake", true);
	}

	public void ShowGroup()
	{
		ShowAnim("group", false);
	}

	public void ShowBombAnim()
	{
		ShowAnim("bomb");

        if (element.type == ElementType.Bomb)
        {
		    // The bomb's own still is queued after the bomb animation rather than replacing it.
		    AddAnim("Bomb_still", true);
        }
	}

	public void ShowSecondrySquare()
	{
        ShowAnim("explode_square_2", true);
	}

	public void ShowMouseMoveAnim(string suffix)
	{
		// Drops the pending deferred hp update before the move animation starts.
		gameObject.StopAction(OnHpChangeTag);
		ShowAnim("MiceBox_move" + suffix);
	}

	public void StopAnim()
	{
        // Clears every track of the skeleton state, leaving no animation playing.
        anim.state.ClearTracks();
	}

	private void QuickChangeZ(float offset)
	{
		var pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, pos.y, pos.z + offset);
	}
	#endregion

	#region Animator Handlers
	public override void OnHPChange()
	{
		// Only a drop in hp plays a per-type animation and then defers base.OnHPChange by that
		// type's delay through a tagged sequence. A rise or equal hp calls the base handler at
		// once, as does a drop for an unlisted type. The elimination effect plays for every drop,
		// listed or not.
		var delay = 0f;

		if (_model.hp < _model.lastHp)
		{
			switch (element.type)
			{
			case ElementType.AddStep:
			case ElementType.ColorCopier:
			case ElementType.Climber:
			case ElementType.Jelly:
			case ElementType.Lock:
            case ElementType.Fish:
				delay = 0.334f;
				ShowElimAnim();
				break;
			case ElementType.Clock:
				delay = 0.57f;
				ShowClockElimAnim("eliminate");
				break;
			case ElementType.Waffle:
				// Cancels a deferred base call from an earlier hit before the new one is
				// scheduled.
				this.StopAction(OnHpChangeTag);
				delay = 0.7f;
				ShowElimAnim();
				break;
			case ElementType.FlyMob:
				if (element.hp == 0)
				{
					delay = 0.767f;
					ShowElimAnim();
					SoundManager.Instance.ElimMonster();
				}
				else
				{
					delay = 0.467f;
					ShowAnim("hit");
					SoundManager.Instance.MonsterDizzy();
				}
				break;
			case ElementType.FireWork:
				this.StopAction(OnHpChangeTag);
				// Stages count hits from 3, so going from lastHp 3 to hp 2 plays break_0_1.
				int from = 3 - _model.lastHp;
				int to = 3 - _model.hp;
				string anim = "break_" + from + "_" + to;
				ShowAnim(anim);
				delay = 1.2f;
				break;
			case ElementType.Button:
				this.StopAction(OnHpChangeTag);
				// Names use the raw hp values, e.g. lastHp 3 to hp 2 plays Button_break_3_2.
				string usedAnim = "Button_break_" + _model.lastHp + "_" + _model.hp;
				ShowAnim(usedAnim);
				//名字上加了last是为了不让elementView被销毁。没有需求场景即可改回去了
				delay = 0.97f;
				break;
			case ElementType.AntiqueBox:
				delay = 0.633f;
				ShowAntiqueBoxElimAnim();
				break;
			case ElementType.Alternater:
				delay = 0.4f;
				ShowElimAnim();
				break;
            case ElementType.CupCake:
                delay = 0.4f;
                ShowElimAnim();
                break;
			case ElementType.MiceBox:
				this.StopAction(OnHpChangeTag);
				delay = 0.833f;
				ShowAnim("MiceBox_broken_" + (_model.hp + 1).ToString());
				break;
			case ElementType.CottonCandy:
				// The object is reactivated before the break animation plays.
				gameObject.SetActive(true);
				ShowAnim("cottin_break");
				delay = 0.3f;
				break;
			}

			EffectController.Current.PlayElimElementEffect(this);
		}

		if (delay > 0f)
		{
			gameObject.RunAction(new MTSequence(new MTDelayTime(delay), new MTCallFunc(base.OnHPChange))
				{
					Tag = OnHpChangeTag
				});
		}
		else
		{
			base.OnHPChange();
		}
	}

	public void OnTriggerCDChange()
	{
		// Jars and nozzles re-apply their skin with the strike animation and return to still after
		// 0.4 seconds. The elimination effect plays for every type, including ones with no branch
		// here.
		if (element.type == ElementType.JamJar)
		{
			UpdateAnimSkin("strike");
			this.RunActions(new MTDelayTime(0.4f), new MTCallFunc(() => {
				ShowStillAnim();
				}));
		}
		else if (element.type == ElementType.PopcornBucket)
		{
			// A countdown of CD plays broken from stage (2 - CD) to (3 - CD), e.g. CD 2 plays
			// broken_0_1 and CD 0 plays broken_2_3. A negative countdown plays nothing here.
			if (element.triggerCD >= 0)
			{
				this.StopAction(ActionStillLater);
				var trigStep = element.triggerCD + 1;
				var showStep = 3 - element.triggerCD;
				var anim = "broken_" + (showStep - 1) + "_" + showStep;
				var time = 0.9f;
				ShowAnim(anim);
				// The refresh after 0.9 seconds is tagged, so a further countdown step or the
				// eruption in ShowTriggerAnim can cancel it.
				var action = new MTSequence(new MTDelayTime(time), new MTCallFunc(UpdateView));
				action.Tag = ActionStillLater;
				this.RunAction(action);
			}
		}
		else if (element.type == ElementType.BubbleNozzle)
		{
				UpdateAnimSkin("strike");
				this.RunActions(new MTDelayTime(0.4f), new MTCallFunc(() => {
					ShowStillAnim();
					}));
		}

		EffectController.Current.PlayElimElementEffect(this);
	}

	public void ShowInPlatform(int index)
	{
		if (element.type == ElementType.FlyMob)
		{
			// Index 0 plays entrance_1.
			ShowAnim("entrance_" + (index + 1));
		}
	}

	#endregion

	public bool CanShowFallingOrDroppedAnim()
	{
		// Returns true exactly when elimination is not locked.
		if (!element.isElimLocked)
		{		
			return true;
		}

		return false;
	}

	/*
	 * 坠落 - 称重 - 收取动画
	 */
	public override bool ShowCollectAnim(int index)
	{
		// Builds a flying view for the collected target and plays its show animation at the
		// element's position. After actionTime it sends the view along an animation curve toward
		// target slot index. Returns false only when no flying view could be made.
		GameObject flyView = null;
		bool enableFlyViewSrcInHolder = true;
		TargetModel targetModel = LevelController.Current.level.targets[index];
		if (element.type == ElementType.Clock)
		{
			// A clock flies itself. Its number is hidden, it is recycled and removed from the grid
			// map, and it is not parked offscreen.
			flyView = this.gameObject;
			ClockNumber.Hide(0f);
			OnRecycled();
			LevelController.Current.currGridView.RemoveFromMap(this);
			enableFlyViewSrcInHolder = false;
		}
		else if (element.type == ElementType.Climber)
		{
			// 创建可以飞的气球
			var elementClimbedModel = new ElementModel(element.type, 0, element.color);
			// A climber gets a new element view built from a model with the same type and color.
			var climberView = AssetUtility.CreateElement(elementClimbedModel);
			flyView = climberView.gameObject;
		}
		else
		{
			flyView = AssetUtility.CreateFlyingTargetByTargetModel(targetModel);
		}

		if (flyView != null)
		{
			// 隐藏目标，有的目标的特效刚CreatFlyingTargetByTargetModel有播放，创建后要隐藏掉
			if (enableFlyViewSrcInHolder)
			{
				// The view is parked far offscreen until the delay ends, then moved to the element
				// position captured below.
				flyView.transform.position = new Vector3(-9999f, -9999f, 0f);
			}

			Vector3 flyViewPos = transform.position;
			SkeletonAnimation flyAnim = flyView.gameObject.GetComponentInChildren<SkeletonAnimation>();
			float actionTime = 0f;
			float delayTime = 0f;
			// Without a SkeletonAnimation both times stay 0, so the view appears and starts flying
			// at once. Only Button also waits 0.4 seconds first and is reset to still_0.
			if (flyAnim != null)
			{
				// 对于物体飞的速度和曲线，如果方便同策划配合调的话，可以单独配置每个元素，如果不方便的话，还是直接填到代码里比较直观
				switch (element.type)
				{
				case ElementType.CupCake:
                    actionTime = 0.6666666f;
					break;
                case ElementType.Alternater:
                    actionTime = 0.833f;
                    break;
                case ElementType.Waffle:
                    actionTime = 0.6666666f;
                    break;
				case ElementType.Climber:
				case ElementType.FireWork:
					actionTime = 0.967f;
					break;
				case ElementType.EndlessWell:
					actionTime = 0.933f;
					break;
				case ElementType.Button:
					flyAnim.AnimationState.SetAnimation(0, "still_0", false);
					actionTime = 0.967f;
					delayTime = 0.4f;
					break;
                case ElementType.Clock:
                    actionTime = 0.84f;
                    break;
				}
			}

			// 一定要覆盖orderLayer，飞行到最高层
			SkeletonRenderer flyRenderer = flyView.GetComponentInChildren<SkeletonRenderer>();
			if (flyRenderer != null)
			{
				Renderer renderer = flyRenderer.gameObject.GetComponentInChildren<Renderer>();
				if (renderer != null)
				{
					renderer.sortingLayerName = "AboveGrid";
				}
			}
			ShowCollectEffect();

			// Curve 1 is used for CupCake, Waffle, Alternater and Clock, curve 2 for Climber and
			// EndlessWell, and curve 0 for the rest. The trail effect uses the same curve.
			int curveIndexUsed = 0;
			if (element.type == ElementType.CupCake 
				|| element.type == ElementType.Waffle
				|| element.type == ElementType.Alternater
				|| element.type == ElementType.Clock)
			{
				curveIndexUsed = 1;
			}
			else if (element.type == ElementType.Climber
				|| element.type == ElementType.EndlessWell)
			{
				curveIndexUsed = 2;
			}
			// The sequence waits delayTime, places the view and starts its show animation, waits
			// actionTime, then flies the view and starts its trail.
			flyView.RunActions(new MTDelayTime(delayTime), new MTCallFunc(() => {
				if (flyView != null)
				{
					flyView.transform.position = flyViewPos;
					ShowCollectSpineAnim(element.type, flyAnim);
				}
				}),
					new MTDelayTime(actionTime), new MTCallFunc(() => {
							if (flyView != null)
							{
								EffectController.Current.ItemFlyToTargetByAnimCurve(flyView, index, false, 0f, curveIndexUsed, null, true, false);
								ShowCollectFlyEffect(flyView, index, curveIndexUsed);
							}
						})
							);
			return true;
		}

		return false;
	}

	private void ShowCollectSpineAnim(ElementType elemType, SkeletonAnimation anim)
	{
		// Climber, EndlessWell, Button and FireWork queue a looping flying animation after show.
		// The others end on show.
		if (anim == null)
		{
			return;
		}

		switch (elemType)
		{
		case ElementType.CupCake:
			anim.state.SetAnimation(0, "Cake_show", false);
			break;
        case ElementType.Alternater:
            anim.state.SetAnimation(0, _animPrefix + "show", false);
            break;
        case ElementType.Waffle: 
            anim.state.SetAnimation(0, "Waffle_show", false);
            break;
        case ElementType.Climber:
			anim.state.SetAnimation(0, "Balloon_show", false);
            anim.state.AddAnimation(0, "Balloon_flying", true, 0f);
			break;
        case ElementType.EndlessWell:
        case ElementType.Button:
        case ElementType.FireWork:
			anim.state.SetAnimation(0, "show", false);
			anim.state.AddAnimation(0, "flying", true, 0f);
			break;
        case ElementType.Clock:
            anim.state.SetAnimation(0, "show", false);
            break;
		}
	}

	private void ShowCollectEffect()
	{
		// Shows a 2 second particle at the element's cell, given as (col, row). Types outside both
		// branches get none.
		string particleName = null;
		float effTime = 2f;
		if (_elemCollectWithEffect.Contains(element.type))
		{
			particleName = "Effects/Particle/target/target_flying";
		}
		else if(element.type == ElementType.EndlessWell)
		{
			particleName = "Effects/Particle/music/Music_target_flying";
		}
		if (particleName != null)
		{
			EffectController.Current.ShowEffectAndDestroy(particleName, new Vector2(element.col, element.row), 0f, effTime);
		}
	}

	private void ShowCollectFlyEffect(GameObject flyView, int index, int curveIndex)
	{
		// The trail is created beside the flying view under the same parent, and flown to the same
		// target on the same curve.
		string effName = null;
		if (_elemFlyWithEffect.Contains(element.type))
		{
			effName = "Effects/Particle/target/target_flying2";
		}
		else if (element.type == ElementType.EndlessWell)
		{
			effName = "Effects/Particle/music/Music_target_flying2";
		}
		if (effName != null)
		{
			var flyEff = AssetUtility.InstantiatePrefab(effName);
			// 特效直接挂接flyView上，可能会由于动画曲线中途有旋转，导致效果不同步
			flyEff.transform.SetParent(flyView.transform.parent);
			flyEff.transform.localPosition = flyView.transform.localPosition;
			EffectController.Current.ItemFlyToTargetByAnimCurve(flyEff, index, false, 1f, curveIndex, null, false, true);
		}
	}

	public void ShowClickAnim()
	{
		// Some click reactions depend on state: an antique box reacts only at hp 1 while holding
		// an Antique item, and a mouse box only when its cell has mice.
		switch (element.type)
		{
		case ElementType.AntiqueBox:
			GridModel currentGrid = LevelController.Current.currGridView.model;
			CellModel cell = currentGrid.GetCellAt(row, col);
			if (cell.collectionModel != null && cell.collectionModel.type == CollectionType.Antique && element.hp == 1)
			{
				ShowAnim("antiquebox_click");
			}
			break;
		case ElementType.MiceBox:
			GridModel currentGrid_1 = LevelController.Current.currGridView.model;
			CellModel cell_1 = currentGrid_1.GetCellAt(row, col);
			if (cell_1.HasMice)
			{
				ShowAnim("MiceBox_click");
			}
			break;
		case ElementType.Climber:
        case ElementType.EndlessWell:
        case ElementType.Alternater:
        case ElementType.CupCake:
        case ElementType.PopcornBucket:
			ShowAnim(_animPrefix + "click");
			break;
		case ElementType.Clock:
		case ElementType.Lock:
			ShowAnim("click");
			break;
		}
	}

	public void PrepareForMask()
	{
		// Runs the skeleton's LateUpdate twice right away before masking. A clock also prepares
		// its number.
		_anim.LateUpdate();
		_anim.LateUpdate();
		if (element.type == ElementType.Clock)
		{
			ClockNumber.PrepareForMask();
		}
	}

	private bool _isElementShaking = false;
	/// <summary>
	/// True from the start of ShakeSlightly until its final callback runs.
	/// </summary>
	public bool isElementShaking { get{ return _isElementShaking; } }
	private GameObject _childView; // 设计上来说应该只存在一个chidlView，这里做小搓一手

	public void ShakeSlightly(ElementShakeInfo[] infos)
	{
		// Builds infos.Length + 1 actions on the first child. All but the last info become
		// relative moves, the last becomes a move back to the local origin, and a final callback
		// clears the shaking flag. For example, 3 infos give 2 MoveBy actions, 1 MoveTo zero and
		// the callback.
		if( _childView == null)
		{
			_childView = gameObject.transform.GetChild(0).gameObject;
		}

		_isElementShaking = true;
		MTFiniteTimeAction[] actions = new MTFiniteTimeAction[infos.Length + 1];
		int lastIndex = infos.Length - 1;
		for (int i = 0; i < lastIndex; i++)
		{
			actions[i] = new MTMoveBy(infos[i].time, infos[i].direction * infos[i].magnitude);
		}
		actions[lastIndex] = new MTMoveTo(infos[lastIndex].time, Vector2.zero);

		actions[actions.Length - 1] = new MTCallFunc( () => {
			_isElementShaking = false;
		});

		_childView.RunActions(actions);
	}
}
