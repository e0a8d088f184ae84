/*
 * Holds the parts of a wishing tree used for ribbon effects: a flying ribbon Spine animation under
 * a fly node, and a row of ribbons revealed up to an index. Callers reset the flyer's transform,
 * set its skin, play flying, and can fade in ribbonNeadToShow.
 */
using UnityEngine;
using Spine.Unity;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class MapWishingTreeItem : MonoBehaviour
{
    public const int ROTATION_FORM_ANIM = 60;
    public Transform ui;

    public Transform flyNode;
    public SkeletonAnimation flyRibbonAnim;
    public Transform[] ribbons;
    [HideInInspector]
    public GameObject ribbonNeadToShow;

    public float treeWidth;
    public float treeHeight;

    void OnEnable()
    {
        ui.gameObject.SetActive(false);
        treeWidth = 5f;
        treeHeight = 6f;
    }

    public void SetFlyRibbonAnimation(string leafName)
    {
        flyRibbonAnim.Skeleton.SetSkin(leafName);
        flyRibbonAnim.AnimationState.ClearTracks();
        flyRibbonAnim.AnimationState.SetAnimation(0, "flying", false);
    }

    public void ShowRibbon()
    {
        ribbonNeadToShow.SetAlpha(0f);
        ribbonNeadToShow.SetActive(true);
        ribbonNeadToShow.RunAction(new QuabeRex.Actions.MTFadeIn(0.2f));
    }

    public void ResetFlyRibbonTrans(bool ribbonFliped)
    {
        flyNode.localPosition = Vector3.zero;
        flyNode.localScale = new Vector3(1f, 1f, 1f);
        // ribbonFliped true gives an x scale of 1 and false gives -1, and the ribbon is turned 60
        // degrees around z.
        flyRibbonAnim.transform.localScale = new Vector3(ribbonFliped? 1: -1, 1f, 1f);
        flyRibbonAnim.transform.localRotation = Quaternion.Euler(0f, 0f, MapWishingTreeItem.ROTATION_FORM_ANIM);
    }

    public Transform GetRibbon(int index)
    {
        if (index < 0)
        {
            return null;
        }
        // Negative indexes give null and indexes past the end are clamped, so index 7 with 5
        // ribbons returns ribbons[4].
        if (index >= ribbons.Length)
        {
            index = ribbons.Length - 1;
        }
        return ribbons[index];
    }

    public void SetRibbonIndex(int ribbonIndex)
    {
        for (int i = 0; i < ribbons.Length; i++)
        {
            // Ribbons 0 through ribbonIndex are shown; -1 hides them all.
            ribbons[i].gameObject.SetActive(i <= ribbonIndex);
        }
    }
}
