/*
 * Runs one prop button in the level's bottom bar. UpdateView shows the button as locked, with a
 * count, or with a plus icon when none are owned. A click does nothing when the button is hidden,
 * the level is not operable, or the prop is locked. With none owned, a click opens the buy box.
 * Otherwise Add5Moves is applied at once, and the bar is pressed unless the tutorial forbids it.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelBottomBarItem : MonoBehaviour
{
    
    public GameObject lockFrame;

    public Image LockedBG;
	public GameObject numBg;
    public Text numText;
    public GameObject plusIcon;
    public Image daojuImage;

    private bool _show;
    public PropsType type;

    /// <summary>
    /// Write-only property. Setting it redraws at once, and false deactivates the whole object.
    /// </summary>
    public bool Show
    {
        set
        {
            _show = value;
            UpdateView();
        }
    }

    public void UpdateView()
    {
        gameObject.SetActive(_show);
        if (!_show)
        {
            return;
        }

        // Unlocking depends on the highest level reached, not the level being played.
        bool locked = !CommonConfig.Instance.IsPropUnlock(type, GameManager.Instance.User.CurrMaxLevel);
        int num = GameManager.Instance.User.GetProp(type);
        if (locked)
        {
            // A locked prop shows its lock frame and background; count, plus and icon are hidden.
            lockFrame.SetActive(true);
			numBg.SetActive(false);
            plusIcon.SetActive(false);
            LockedBG.gameObject.SetActive(true);
            daojuImage.gameObject.SetActive(false);
        }
        else
        {
            lockFrame.SetActive(false);
            LockedBG.gameObject.SetActive(false);
            daojuImage.gameObject.SetActive(true);
            if (num > 0)
            {
                plusIcon.SetActive(false);
				numBg.SetActive(true);
                numText.text = num.ToString();
            }
            else
            {
				numBg.SetActive(false);
                plusIcon.SetActive(true);
            }
        }
    }

    public void OnCliked()
    {
        if (!_show)
        {
            return;
        }
		LevelController lc = LevelController.Current;
		if (lc != null && !lc.IsOperatable ()) {
			return;
		}
        if (!CommonConfig.Instance.IsPropUnlock(type, GameManager.Instance.User.CurrMaxLevel))
        {
            return;
        }
        if (GameManager.Instance.User.GetProp(type) <= 0)
        {
            // With none owned, the buy box opens and the current tutorial step is marked done.
            PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int)type,2,null),PopupPanelWayType.Normal);
            TutorManager.Instance.TutoDone();
        }
        else
        {
            // Add5Moves takes effect right away: five moves are added and one prop is removed. It
            // still goes on to Press when the tutorial check allows it.
            if (type == PropsType.Add5Moves)
            {
                LevelController.Current.level.moves += 5;
                GameManager.Instance.User.ReduceProp(PropsType.Add5Moves, 1, TrackGotSource.none);
            }
            else
            {
                if (LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
                {
                    TutorManager.Instance.TutoDone();
                }
            }
            // While a tutorial is active, the press goes through only if the level allows props
            // during the tutorial.
            if (LevelController.Current.CanUsePropWhenShowTutor || !TutorManager.isTutorAct())
            {
                LevelBottomBar.Current.Press(this);
            }
        }
    }
}
