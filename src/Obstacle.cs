/*
 * Drives an obstacle's visuals from its model: the skin chosen by type and hit points, directional
 * move animations, break effects, and flights to level targets when it is collected. When a
 * pretzel is hit, it plays a break animation first and a coroutine holds back the base hit-point
 * handling for one second. Other types go straight to the base class.
 */
using UnityEngine;
using System.Collections;
using QuabeRex.Utils;

public class Obstacle : ItemView
{
    public Obstacle()
        : base()
    {
    }

    public ObstacleModel obstacle
    {
        get { return _model as ObstacleModel; }
    }

    public override void UpdateHolder(Grid grid)
    {
        TransformUtil.AddChild(grid.GetHolder(GridHolderType.Obstacles), transform, false);
        AdjustZOrder(grid);
    }


    /// <summary>
    /// Skins that change with damage add the hit points to the name, so a container with hp 2 gets
    /// "Container_2". Types not listed here, such as Chain, leave the current skin in place.
    /// </summary>
    protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0)
    {
        string skinName = null;

        switch (obstacle.type)
        {
            case ObstacleType.Pretzel:
                skinName = "Pretzel_" + obstacle.hp;
                break;
            case ObstacleType.Bubble:
                skinName = "Bubble";
                break;
            case ObstacleType.Container:
                skinName = "Container_" + obstacle.hp;
                break;
            case ObstacleType.IceBlock:
                skinName = "IceBlock_" + obstacle.hp;
                break;
        }

        if (skinName != null)
        {
            SetAnimSkin(skinName, animName, loop, startTime);
        }
    }


    public override void OnHPChange()
    {
        EffectController.Current.PlayBreakObstacleEffect(this, obstacle.hp);
        
        if (obstacle.type == ObstacleType.Pretzel)
        {
            // The name uses one more than the current hp, so with hp 1 this plays
            // "Pretzel2_break".
            ShowAnim("Pretzel" + (obstacle.hp + 1) + "_break", false);

            // The base handling waits one second, which lets the break animation play first.
            StartCoroutine(OnHPChangeAfterSeconds(1.0f));
        }
        else
        {
            base.OnHPChange();
        }

    }

    public override void UpdateView()
    {
        base.UpdateView();
        ShowStillAnim();
    }

    /// <summary>
    /// Returns true only when the base accepts and a flying object is actually created. A bubble
    /// flies as a new bubble. A pretzel flies as the object for the level target at index, scaled
    /// to 0.9. Both flights pass 0.4 and use the UI effects holder.
    /// </summary>
    public override bool ShowCollectAnim(int index)
    {
        if (base.ShowCollectAnim(index)==false) {
            return false;
        }

        if (obstacle.type == ObstacleType.Bubble)
        {
            GameObject go = AssetUtility.CreateBubble(false);
            if (go != null)
            {
                go.transform.position = transform.position;
                EffectController.Current.ItemFlyToTarget(go, index, EffectController.Current.uiEffectsHolder, 0.4f);
                return true;
            }
        }
        else if (obstacle.type == ObstacleType.Pretzel)
        {
            var targetModel = LevelController.Current.level.targets[index];
            GameObject go = AssetUtility.CreateFlyingTargetByTargetModel(targetModel);
            if (go != null)
            {
                go.transform.position = transform.position;
                go.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                EffectController.Current.ItemFlyToTarget(go, index, EffectController.Current.uiEffectsHolder, 0.4f);
                return true;
            }
        }
        return false;
    }

    //只用于 Bubble 破除动画
    public void ShowDisappearAnim()
    {
        if (obstacle.type == ObstacleType.Bubble)
        {
            OnHPChange();
        }
    }

    /// <summary>
    /// Chain and pretzel keep their current animation, and every other type switches to "still".
    /// </summary>
    public void ShowStillAnim()
    {
        switch (obstacle.type)
        {
            case ObstacleType.Chain:
            case ObstacleType.Pretzel:
                {
                    break;
                }
            default:
                {
                    ShowAnim("still");
                    break;
                }
        }
    }

    public void ShowHintAnim(Vector2 direction)
    {
        if (obstacle.type == ObstacleType.Bubble)
        {
            ShowAnim("hint" + GetDirectionalName(direction), true);
        }
    }

    /// <summary>
    /// Bubble moves pass true as the second argument to GetDirectionalName, the same as passive
    /// moves in ShowMoveAnim.
    /// </summary>
    public void ShowBubbleMove(Vector2 direction, float startTime = 0)
    {
        ShowAnim("move2" + GetDirectionalName(direction, true), false, startTime);
    }

    public void ShowBorderBlockAnim(Vector2 direction)
    {
        ShowAnim("move3" + GetDirectionalName(direction), false);
    }

    /// <summary>
    /// An active move plays the "move0" set; a passive move plays "move1" and passes true to
    /// GetDirectionalName.
    /// </summary>
    public void ShowMoveAnim(bool active, Vector2 direction, float startTime = 0)
    {
        if (active == true)
        {
            ShowAnim("move0" + GetDirectionalName(direction), false, startTime);
        }
        else
        {
            ShowAnim("move1" + GetDirectionalName(direction, true), false, startTime);
        }
    }

    public void ShowFallingAnim(Vector2 direction)
    {
        ShowAnim("falling" + GetDirectionalName(direction), false);
    }

    public void ShowDroppedAnim(Vector2 direction)
    {
        ShowAnim("dropped" + GetDirectionalName(direction), false);
    }


    public void OnClick()
    {
        if (obstacle.type == ObstacleType.Pretzel)
        {
            // The click animation uses the current hp, not hp plus one as the break animation
            // does, so hp 2 gives "Pretzel2_click".
            ShowAnim("Pretzel" + obstacle.hp + "_click", false);
        }
    }

    IEnumerator OnHPChangeAfterSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        bom();
    }

    void bom()
    {
        base.OnHPChange();
    }
}
