/*
 * Shows the user's cash in a label and plays the gold arrival effects. The shown number is the
 * real cash minus the values of delay entries that are not yet due, so incoming gold is counted
 * only when it lands. Each time entries complete, the base class calls PlayArrivedAni, which plays
 * the Spine arrival animation and a pooled particle. Update then restores the static icon once the
 * animation time runs out.
 */
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GoldPropertyView : PropertyView<int>
{
    public Text text;
    public Transform icon;

    private SkeletonGraphic _iconAnim;
    private float _animationOverRemainTime;
    [SerializeField]
    private GameObject _iconUI;

    private void Awake()
    {
        // When entries complete, the base Update fires both onDelayComplete and
        // onDelayInfoChanged, so the arrival effects and a recount follow each batch.
        this.onDelayComplete += this.PlayArrivedAni;
        this.onDelayInfoChanged += this.UpdateView;
        this._iconAnim = this.icon.GetComponent<SkeletonGraphic>();
        ModelBinder.BindProp(ModelPropKey.UserCash.ToString(), this.OnInfoChanged);
        this._iconUI.SetActive(true);
        // The static icon shows at rest, and the animated icon appears only during an arrival.
        _iconAnim.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        this.onDelayComplete += this.PlayArrivedAni;
        this.onDelayInfoChanged -= this.UpdateView;
        ModelBinder.UnbindProp(ModelPropKey.UserCash.ToString(), this.OnInfoChanged);
    }

    public void PlayArrivedAni()
    {
        if (this._iconAnim != null)
        {
            _iconAnim.gameObject.SetActive(true);
            // Without an animation state, the animated icon is hidden again and the static one
            // stays.
            if (this._iconAnim.AnimationState == null)//->主要预防动画配置问题
            {
                _iconAnim.gameObject.SetActive(false);
            }
            else
            {
                this._iconUI.SetActive(false);
                this._iconAnim.AnimationState.SetAnimation(0, "gold_arrived", false);
                // Seconds left before Update hides the animation and shows the static icon again.
                this._animationOverRemainTime = 0.667f;
            }
        }
        GameObject particleObj = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true);
        if (particleObj == null)
        {
            return;
        }
        particleObj.transform.position = icon.position;
        // The particle is handed back to the pool after one second.
        AssetUtility.PoolDestroy(particleObj, 1f, false);
    }

    public void OnInfoChanged(object changeValue)
    {
        this.UpdateView();
    }

    public void UpdateView()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user == null)
        {
            return;
        }
        int gold = user.Cash;
        // Amounts still in flight are left out: with 500 cash and one pending entry of 100, the
        // label shows 400.
        foreach (PropertyViewDelayInfo<int> info in this.DelayInfo)
        {
            if (!info.Check())
            {
                gold -= info.Value;
            }
        }
        this.text.text = StringUtil.FormatNum(gold, 6);
    }

    public override void Update()
    {
        base.Update();
        if(this._animationOverRemainTime > 0)
        {
            this._animationOverRemainTime -= Time.deltaTime;
            if(this._animationOverRemainTime <= 0)
            {
                this._iconUI.SetActive(true);
                this._iconAnim.gameObject.SetActive(false);
            }
        }
    }
}
