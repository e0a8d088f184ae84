/*
 * Shows the user's star count minus delay entries that have not yet checked true, and plays an
 * arrival animation, particle and sound each time a delay completes. Decrease shows a "-n" label
 * whose alpha follows dereaseAlphaCurve for two seconds. Update also brings the static icon back
 * once the arrival animation's 0.667 s have run.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;

public class StarPropertyView : PropertyView<int>
{
    public Text text;
    public Transform icon;

    private float _animationOverRemainTime = 0f;

    [SerializeField]
    private SkeletonGraphic _iconAnim;

    [SerializeField]
    private GameObject _iconUI;

    void Awake ()
    {
        this.onDelayComplete += this.PlayArrivedAni;
        this.onDelayInfoChanged += this.UpdateView;

        ModelBinder.BindProp (ModelPropKey.UserStar.ToString (), OnInfoChanged);
        decreaseNumEff.gameObject.SetActive (false);

        this._iconUI.SetActive(true);
        this._iconAnim.gameObject.SetActive(false);
    }

    void OnDestroy ()
    {
        this.onDelayComplete -= this.PlayArrivedAni;
        this.onDelayInfoChanged -= this.UpdateView;

        ModelBinder.UnbindProp (ModelPropKey.UserStar.ToString (), OnInfoChanged);
    }

    public void PlayArrivedAni ()
    {
        if (this._iconAnim != null)
        {
            // The animation object is switched on first so its AnimationState can be checked; with
            // no state, the static icon stays.
            this._iconAnim.gameObject.SetActive(true);

            if (this._iconAnim.AnimationState == null)
            {
                this._iconAnim.gameObject.SetActive(false);
            }
            else
            {
                this._iconUI.SetActive(false);
                this._iconAnim.AnimationState.SetAnimation(0, "star_arrived", false);
                // Update counts this down and then swaps the static icon back in.
                this._animationOverRemainTime = 0.667f;
            }
        }

        GameObject arrivedFX = AssetUtility.InstantiatePrefab ("Effects/Particle/Gold/Gold_arrived", true, true);
        arrivedFX.transform.position = this.icon.position;
        // The particle is released after 1.5 seconds.
        AssetUtility.PoolDestroy (arrivedFX, 1.5f, false);

        SoundManager.Instance.GainStar ();

    }

    public void OnInfoChanged (object changeValue)
    {
        UpdateView ();
    }

    public void UpdateView ()
    {
        UserModel user = GameManager.Instance.User;
        if (user == null)
        {
            return;
        }

        // Each delay entry whose Check is false is subtracted. For example, 50 stars with a
        // pending entry of 10 shows 40 until that entry checks true.
        int star = user.StarInfo.Star;
        foreach (PropertyViewDelayInfo<int> info in DelayInfo)
        {
            if (!info.Check ())
            {
                star -= info.Value;
            }
        }

        this.text.text = StringUtil.FormatNum (star, 2);

    }

    public void Decrease (int num)
    {
        if (num <= 0)
        {
            return;
        }

        this.dereaseTime = 0f;
        this.decreaseNumEff.text = (-num).ToString ();
        this.decreaseNumEff.gameObject.SetActive (true);
        // Alpha starts at 0, and the curve evaluated in Update drives it from there.
        this.decreaseNumEff.color = new Color (this.decreaseNumEff.color.r, this.decreaseNumEff.color.g, this.decreaseNumEff.color.b, 0f);
    }

    private float dereaseTime = 0f;

    public Text decreaseNumEff;

    public AnimationCurve dereaseAlphaCurve;

    public override void Update ()
    {
        base.Update ();
        if (this.decreaseNumEff.gameObject.activeInHierarchy)
        {
            dereaseTime += Time.deltaTime;
            // Time is halved so the curve is sampled over 0..1 across the two-second display; at 1
            // s it reads the curve at 0.5.
            this.decreaseNumEff.color = new Color (this.decreaseNumEff.color.r, this.decreaseNumEff.color.g, this.decreaseNumEff.color.b, dereaseAlphaCurve.Evaluate (dereaseTime / 2));
            if (dereaseTime >= 2)
            {
                this.decreaseNumEff.gameObject.SetActive (false);
            }
        }

        if (_animationOverRemainTime > 0)
        {
            _animationOverRemainTime -= Time.deltaTime;

            if (_animationOverRemainTime <= 0)
            {
                this._iconUI.SetActive(true);
                this._iconAnim.gameObject.SetActive(false);
            }
        }
    }
}
