using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives counter of the top bar: the lives and, below them, the time to the next life, or the
/// full-lives label when they are full. While unlimited lives run, their remaining time shows
/// instead. Delayed lives and unlimited time are held back from the display until their delay
/// expires.
/// </summary>
public class EnergyPropertyView : PropertyView<EnergyStruct>
{
    public Text text;
    public Text coolDown;
    public GameObject fullView;
    public GameObject energyIcon;
    public GameObject unlimitedIcon;

    private void Awake()
    {
        this.onDelayInfoChanged += this.UpdateView;
        ModelBinder.BindProp(ModelPropKey.UserEnergy.ToString(), this.OnInfoChanged);
        ModelBinder.BindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), this.OnInfoChanged);
    }

    private void OnDestroy()
    {
        this.onDelayInfoChanged -= this.UpdateView;
        ModelBinder.UnbindProp(ModelPropKey.UserEnergy.ToString(), this.OnInfoChanged);
        ModelBinder.UnbindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), this.OnInfoChanged);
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
        EnergyStatus status = user.EnergyStatus;
        int energy = status.Energy;
        int unlimitedTime = status.UnLimitEnergyRemainTime;
        foreach (PropertyViewDelayInfo<EnergyStruct> info in this.DelayInfo)
        {
            if (!info.Check())
            {
                energy -= info.Value.num;
                unlimitedTime -= info.Value.time;
            }
        }

        bool unlimited = unlimitedTime > 0;
        bool full = !unlimited && energy >= status.MaxEnergy;
        this.energyIcon.SetActive(!unlimited);
        this.unlimitedIcon.SetActive(unlimited);
        this.text.gameObject.SetActive(!unlimited);
        this.text.text = Mathf.Max(energy, 0).ToString();
        this.fullView.SetActive(full);
        this.coolDown.gameObject.SetActive(!full);
        this.coolDown.text = unlimited ? StringUtil.FormatTime(unlimitedTime) : StringUtil.FormatTime(status.lastEnergyCount);
    }
}
