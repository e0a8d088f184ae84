/*
 * Holds two map behaviours. MapSortingOrderItem derives an effect's sorting order from the
 * collider directly above its position. It is a base class: subclasses supply the probe position
 * through CheckPositon and apply the result through SetOrder, and UpdateOrder connects the two.
 * MapFish keeps a Spine skeleton cycling through randomly chosen animations.
 */
using UnityEngine;

using QuabeRex.Utils;

/// <summary>
/// 特效类类；
/// 处理特效的层级问题
/// </summary>
public class MapSortingOrderItem : MonoBehaviour 
{
	public int orderOffset;
    private Collider _currentOrderTag = null;
    private int _currentOrder = 0;

    public virtual void SetOrder(int order)
    {
        // override this
    }

    public virtual Vector3 CheckPositon()
    {
        return Vector3.zero;
    }

    public void UpdateOrder()
    {
        this.SetOrder(this.CurrOrder());
    }

    public int CurrOrder()
    {
        Vector3 position = this.CheckPositon();
        
        // The probe starts at height 98 and casts upward 9 units, so only colliders between y 98
        // and 107 are found.
        position.y = 98f;

        Ray ray = new Ray(position, Vector3.up);
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit, 9f))
        {
            // The name is parsed only when a different collider is hit. The number after the last
            // underscore is the order: a collider named area_12 gives 12. A name that ends without
            // a number gives 0, because TryParse writes 0 on failure.
            if (_currentOrderTag != hit.collider)
            {
                _currentOrderTag = hit.collider;
                string[] words = _currentOrderTag.name.Split('_');
                string orderStr = words.Length >= 1 ? words[words.Length - 1] : "null";
                int.TryParse(orderStr, out _currentOrder);
            }
        }
        else
        {
            _currentOrder = 0;
            _currentOrderTag = null;
        }

        // With orderOffset 5 and a collider named area_12, the result is 17. With no hit, the
        // result is just orderOffset.
        return _currentOrder + this.orderOffset;        
    }
}

/// <summary>
/// 鱼的特效类；
/// 加载完成报做动作后，播放下一个动作
/// </summary>
public class MapFish : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation _fishAnim;
    private string _currFishAnim;
    public string[] AnimName = {
        "moren_1",
        "moren_2",
        "moren_3",
        "moren_4",
        "tiaoyue"
    };

    void Start()
    {
        this._fishAnim = this.gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
        if (null == this._fishAnim)
            return;

        // Each completed animation triggers another random pick.
        this._fishAnim.AnimationState.Complete += OnAnimComplete;
        this.PlayFishAnim();
    }

    public void PlayFishAnim()
    {
        // Makes up to AnimName.Length random picks, looking for one that differs from the current
        // animation. If every pick repeats it, the animation is left unchanged.
        for (int i = 0; i < AnimName.Length; i++)
        {
            int ind = UnityEngine.Random.Range(0, AnimName.Length);
            if (this._currFishAnim != AnimName[ind])
            {
                this._fishAnim.AnimationName = AnimName[ind];
                this._currFishAnim = AnimName[ind];
                break;
            }
        }
    }

    public void OnAnimComplete(Spine.TrackEntry trackEntry)
    {
        this.PlayFishAnim();
    }
}
