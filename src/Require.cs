/*
 * Shows the counter for one level target. InitView binds a TargetModel, sets the shown number and
 * icon sprite, and sets the tick state. Later, ShowCollectAnimAndPlaySound and ShowCompleteAnim
 * punch the icon, and ShowCompleteAnim also switches to the tick. SetCompleted always shows either
 * the tick or the number, never both.
 */
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The counter of one level target: its icon, the number still to collect (or, in the previews,
/// the number asked for) and a tick once it is done.
/// </summary>
public class Require : MonoBehaviour
{
    public Image icon;

    public Text numText;

    public GameObject completeMark;

    /// <summary>
    /// Set by InitView. ShowCompleteAnim compares against it by reference, so it only reacts to
    /// this exact target instance.
    /// </summary>
    private TargetModel _target;

    private int _num;

    private bool _completed;

    public bool Completed
    {
        get { return _completed; }
    }

    public int num
    {
        get { return _num; }
        set
        {
            // The field is written even when numText is unset, so the value is kept without a
            // text.
            _num = value;
            if (numText != null)
            {
                numText.text = value.ToString();
            }
        }
    }

    public void InitView(RequireType type, TargetModel target)
    {
        _target = target;
        bool preview = type == RequireType.LevelStartPreview || type == RequireType.LevelRequirePreview;
        // Previews show the requested total (numReq); other types show what remains to be
        // collected.
        num = preview ? target.numReq : target.GetRemainNum();
        if (icon != null)
        {
            icon.sprite = AssetUtility.CreateRequireImage(GetImageName(target));
        }
        // Only non-preview counters, other than the top bar, start ticked, and only if the target
        // is already complete. For example, a complete target in LevelTopBar starts with its
        // number visible.
        SetCompleted(!preview && type != RequireType.LevelTopBar && target.isComplete);
    }

    /// <summary>
    /// Mirrors the counter for the slots that face the other way, keeping its number readable.
    /// </summary>
    public void ReverseUI()
    {
        Vector3 scale = transform.localScale;
        // Negating x mirrors the whole counter. The text is negated again below, so its net x
        // scale keeps its sign and it stays readable. A second call restores both.
        transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
        if (numText != null)
        {
            Vector3 textScale = numText.transform.localScale;
            numText.transform.localScale = new Vector3(-textScale.x, textScale.y, textScale.z);
        }
    }

    public void ShowCollectAnimAndPlaySound()
    {
        Punch();
        SoundManager.Instance.ElimElement();
    }

    public void ShowCompleteAnim(TargetModel target)
    {
        // Every counter may be told of any completed target; all but the one bound to it return
        // here.
        if (target != _target)
        {
            return;
        }
        SetCompleted(true);
        Punch();
    }

    public void ShowParticleEffect(string path, float duration)
    {
        GameObject effect = AssetUtility.InstantiatePrefab(path);
        if (effect == null)
        {
            return;
        }
        // Passing false keeps the prefab's local values, so zeroing localPosition places the
        // effect at the counter's origin. The effect is then handed to PoolDestroy with the given
        // duration.
        effect.transform.SetParent(transform, false);
        effect.transform.localPosition = Vector3.zero;
        AssetUtility.PoolDestroy(effect, duration);
    }

    private void SetCompleted(bool completed)
    {
        _completed = completed;
        if (completeMark != null)
        {
            completeMark.SetActive(completed);
        }
        if (numText != null)
        {
            numText.gameObject.SetActive(!completed);
        }
    }

    private void Punch()
    {
        if (icon != null)
        {
            // Stopping running actions and resetting the scale keeps quick repeated punches from
            // compounding. Each punch scales 1 to 1.2 to 1 over 0.2 seconds.
            icon.gameObject.StopAllActions();
            icon.transform.localScale = Vector3.one;
            icon.gameObject.RunActions(new MTScaleTo(0.1f, 1.2f), new MTScaleTo(0.1f, 1f));
        }
    }

    private static string GetImageName(TargetModel target)
    {
        switch (target.type)
        {
            case ItemType.Element:
                string name = ((ElementType)target.subType).ToString();
                // Elements are named by their ElementType; any colour other than None adds "_" and
                // the colour's enum name.
                return target.color == ElementColor.None ? name : name + "_" + target.color;
            case ItemType.Obstacle:
                return ((ObstacleType)target.subType).ToString();
            case ItemType.Addition:
                return ((AdditionType)target.subType).ToString();
            case ItemType.Collection:
                return ((CollectionType)target.subType).ToString();
            default:
                // Types without a subtype enum use the ItemType's own name.
                return target.type.ToString();
        }
    }
}
