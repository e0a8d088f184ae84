/*
 * Popup that grants the first Facebook connect diamond reward. Showing it sets up the fly
 * animation with the configured amount. Closing it by either button credits the diamonds, sets the
 * client and server gift flags, locks both buttons, and hides the box when the fly animation
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FB1stLoginAwardBox : PopupPanel {
    [SerializeField]
    private Text _rewardNum;
    [SerializeField]
    private FlyProp _flyProp;
    [SerializeField]
    Button _okButton;
    [SerializeField]
    Button _CloseButton;

    bool _rewardAnimIsPlaying;

    public override bool CanEscape() {
        // While the reward is flying, escape is reported handled without calling OnClose again, so
        // the reward is not granted twice.
        if (_rewardAnimIsPlaying) {
            return true;
        }
        if (!base.CanEscape())
            return false;
        OnClose();
        return true;
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();
        _rewardAnimIsPlaying = false;
        _flyProp.item = new SystemAwardItem(SysteItemType.Diamond, 0, CommonConfig.facebookConnectBoxDiamondAward);
        _rewardNum.text = CommonConfig.facebookConnectBoxDiamondAward.ToString();
    }

    public void OnClose() {
#region update data
        GameManager.Instance.User.AddCash(CommonConfig.facebookConnectBoxDiamondAward, TrackGotSource.FacebookConnect);
        GameManager.Instance.User.got1stConnGiftClient = true;
        GameManager.Instance.User.got1stConnGiftServer = UserModel.Got1stConnGiftState.Got;
#endregion


#region play reward anim
        _rewardAnimIsPlaying = true;
        _CloseButton.interactable = false;
        _okButton.interactable = false;

        _flyProp.Fly(() => {
            PopupPanelManager.Current.HideFB1stLoginAwardBox(this);
        }, null);
        #endregion

    }

    public void OnOk() {
        OnClose();
    }
}
