/*
 * Bottom bar of prop buttons in a level, reachable through a static Current that is set in Awake
 * and cleared in OnDestroy. Press enters or leaves a prop-selected state, which shows a mask, a
 * highlight effect and an intro box. UsingProps then receives the tapped cell and applies or
 * cancels the selected prop, following the tutorial flags on LevelController. All item views
 * refresh whenever the UserProps model value changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class LevelBottomBar : MonoBehaviour
{
    private static LevelBottomBar current;

    public static LevelBottomBar Current
    {
        get
        {
            return current;
        }
    }

    public GameObject PropIntroBox;

    public Text PropContent;

    public GameObject PropMask;

    private PropsType activeProp = PropsType.None;

    void Awake ()
    {
        current = this;

        // Items are keyed by their type, so two children with the same type make Dictionary.Add
        // throw.
        LevelBottomBarItem[] ibList = this.gameObject.GetComponentsInChildren <LevelBottomBarItem> ();

        for (int i = 0; i < ibList.Length; ++i)
        {
            this.items.Add (ibList [i].type, ibList [i]);
        }

        ModelBinder.BindProp (ModelPropKey.UserProps.ToString (), this.OnPropsChanged);
    }

    void OnDestroy ()
    {
        current = null;
        ModelBinder.UnbindProp (ModelPropKey.UserProps.ToString (), this.OnPropsChanged);
    }

    private Dictionary<PropsType, LevelBottomBarItem> items = new Dictionary<PropsType, LevelBottomBarItem> ();

    public void Init ()
    {
        this.PropMask.SetActive (false);

        if (this.PropIntroBox != null)
		{
            this.PropIntroBox.SetActive(false);
		}

        // 勺子start时就可用
        this.items [PropsType.Spoon].Show = true;
    }

    public GameObject GetItem (PropsType type)
    {
        if (this.items.ContainsKey (type))
        {
            return this.items [type].gameObject;
        }

        return null;
    }

    /// <summary>
    /// Returns true when a prop was selected and the tap was handled here, whether applied or
    /// cancelled. Returns false when no prop is selected, when the tutorial blocks props, or when a
    /// forced tutorial step rejects the tap.
    /// </summary>
    public bool UsingProps (CellModel cell)
    {
        //教程环节过程中道具不能使用
       if (!LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
        {
            return false;
        }

        if (this.activeProp != PropsType.None)
        {
            // A tap with no cell cancels the selection, except when the tutorial requires a prop
            // use; then the selection is kept.
            if (cell == null)
            {
                if (!LevelController.Current.MustUsePropWhenShowTutor)
                {
                    this.CancelPropState ();
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // 被教程强制要求使用时，格子不在高亮区域则不能使用道具
                if (LevelController.Current.MustUsePropWhenShowTutor &&
                    !Singleton<TutorManager>.Instance.CheckCellHighlight(cell))
                {
                        return false;
                }
                
                //教程中道具可使用的话在使用后关闭教程
                if (LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
                {
 
                  Singleton<TutorManager>.Instance.TutoDone();
                }
                this.OnPropsUse (cell);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pressing any item while a prop is selected only cancels, so switching to another prop takes
    /// two presses.
    /// </summary>
    public void Press (LevelBottomBarItem item)
    {
        if (!LevelController.Current.IsOperatable(true))
        {
            return;
        }

        SoundManager.Instance.PropButtonSelect();

        // 取消道具使用状态
        if (this.activeProp != PropsType.None)
        {
            this.CancelPropState ();
            return;
        }

        // 进入道具释放状态
        LevelController.Current.currGridView.toucher.CancelTouch ();

        this.PropMask.SetActive (true);

        this.activeProp = item.type;

        this._activeHolo = AssetUtility.InstantiatePrefab ("Effects/Particle/item_highlight/item_highlight", true, true);
        TransformUtil.AddChild (EffectController.Current.uiEffectsHolder, this._activeHolo.transform, false);
        this._activeHolo.transform.position = new Vector3 (item.transform.position.x, item.transform.position.y, -22);

        this.PropIntroBox.SetActive (true);

        this.PropContent.text = this.GetPropNoticeText (this.activeProp);
    }

    private GameObject _activeHolo;

    string GetPropNoticeText (PropsType type)
    {
        return "";
    }

    void OnPropsChanged (object changeValue)
    {
        foreach (var item in this.items)
        {
            item.Value.UpdateView ();
        }
    }

    /// <summary>
    /// An unusable cell cancels the selection. If Engine.UseProps fails, the selection stays for
    /// another try; only a success takes one prop from the user and clears the state.
    /// </summary>
    void OnPropsUse (CellModel curCell)
    {
        if (curCell == null || !curCell.CanUseProp (this.activeProp))
        {
            this.CancelPropState ();
            return;
        }

        if (Engine.Instance.UseProps (this.activeProp, curCell))
        {
            GameManager.Instance.User.ReduceProp (activeProp, 1, TrackGotSource.none);
            this.CancelPropState ();
        }
    }

    private void CancelPropState ()
    {
        this.activeProp = PropsType.None;
        this.PropMask.SetActive (false);

        if (this._activeHolo != null)
        {
            // The reference is cleared so later cancels skip the release.
            ObjectPool.PoolDestroy (this._activeHolo);
            this._activeHolo = null;
        }

        Current.PropIntroBox.SetActive (false);
    }

}
