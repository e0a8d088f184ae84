/*
 * Holds a reward box's static image and Spine animation and switches between them. It keeps the
 * animation's starting material so it can be restored later. It also starts the box's curve with
 * distances equal to its negated local position.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;

public class RewardBoxConfig : MonoBehaviour {

    public Image image;
    public SkeletonGraphic anim;

    public Transform rewardItemMoveBeginPos;
    public CurveTemplate curve;
    public RewardBoxSourceType sourceType;

    private Material defaultMat;

    public void ShowImage()
    {
        // Both switches check only image, so anim must be assigned whenever image is.
        if(image != null)
        {
            image.gameObject.SetActive(true);
            anim.gameObject.SetActive(false);
        }
    }

    public void ShowAnimation()
    {
        if(image != null)
        {
            image.gameObject.SetActive(false);
            anim.gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        if(curve == null)
        {
            curve = GetComponent<CurveTemplate>();
        }
        if(anim != null)
        {
            // Captured in Awake so UseDefaultMat can undo material swaps such as MapUIGift's
            // highlight.
            defaultMat = anim.material;
        }
    }

    public void UseDefaultMat()
    {
        if(defaultMat != null && anim != null)
        {
            anim.material = defaultMat;
        }
    }

    public void SetupCurveAndExcude()
    {
        curve.info.autoDestroy = false;
        curve.info.distanceX = -this.transform.localPosition.x;
        curve.info.distanceY = -this.transform.localPosition.y;
        curve.isExecute = true;
    }

}
