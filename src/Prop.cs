/*
 * Renders one start-prop slot from a StartPropModel. It toggles the locked and unlocked views, and
 * when unlocked it shows exactly one of the selected mark, the add button or the count badge.
 * Clicks go to a single registered handler, which receives the prop itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Prop : MonoBehaviour
{
    [SerializeField] GameObject lockedView;
    [SerializeField] GameObject unlockedView;
    [SerializeField] GameObject selectedView;
    [SerializeField] GameObject numView;
    [SerializeField] GameObject addView;
    [SerializeField] Text numLabel;
    [SerializeField] Image itemRender;

    private StartPropType propType;

    private Action<Prop> touchHander;

    private void SetType(StartPropType type)
    {
        if (propType == type)
        {
            return;
        }

        // A new sprite is created only when none is set or the current sprite's name differs from
        // the type's name.
        if (itemRender.sprite == null || itemRender.sprite.name != type.ToString())
        {
            itemRender.sprite = AssetUtility.CreateStartPropImage(type);
        }
    }

    public void SetModel(StartPropModel model)
    {
        // A locked slot toggles only the outer views; the inner views keep whatever state they
        // last had.
        if (model.locked)
        {
            lockedView.SetActive(true);
            unlockedView.SetActive(false);
        }
        else
        {
            lockedView.SetActive(false);
            unlockedView.SetActive(true);

            SetType(model.type);
            
            if (model.isUsed)
            {
                selectedView.SetActive(true);
                addView.SetActive(false);
                numView.SetActive(false);
            }
            else
            {
                selectedView.SetActive(false);
                // A count of 0 or below shows the add view; a count of 3 shows the badge with "3".
                if (model.num <= 0)
                {
                    addView.SetActive(true);
                    numView.SetActive(false);
                }
                else
                {
                    numView.SetActive(true);
                    addView.SetActive(false);
                    numLabel.text = model.num.ToString();
                }
            }
        }
    }

    public void RegistTouchHander(Action<Prop> onTouch)
    {
        // Replaces any earlier handler, since only one is kept.
        touchHander = onTouch;
    }

    public void OnClick()
    {
        if (touchHander != null)
        {
            touchHander(this);
        }
    }
    
}
