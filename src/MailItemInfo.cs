/*
 * One row of a mail list. Init copies a MailData's id, title and icon into the row, shows the
 * Facebook head only for mails with a sender id, and shows the refuse button only for friend
 * requests. Accept and Refuse forward the stored id to MailManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailItemInfo : MonoBehaviour {
    public string mailId;

    public Image icon;
    public Text content;
    public GameObject BtnRefuse;

    public HeadIcon headIcon;
    public Sprite[] iconList;
    // Use this for initialization
    void Awake() {
    }
    
    void Start()
    {

    }

    public void Init(MailData md) {
        mailId = md.ID;

        content.text = md.title;
        icon.sprite = GetSprite(md);
        if (string.IsNullOrEmpty(md.FromFbId)) {
            headIcon.gameObject.SetActive(false);
        }
        else {
            headIcon.gameObject.SetActive(true);
            headIcon.SetFaceBookId(md.FromFbId, md.AvatarId);
        }

        if (md.mailType == MailData.EMailType.FriendRequest) {
            BtnRefuse.SetActive(true);
        }
        else {
            BtnRefuse.SetActive(false);
        }
    }

    Sprite GetSprite(MailData md) {
        // The mail type's numeric value indexes iconList directly; -1 is redirected to slot 4.
        int i = (int)md.mailType;
        if (i == -1)
            return iconList[4];
        
        return iconList[i];
    }

    /// <summary>
    /// 接受操作
    /// </summary>
    public void Accept() {
        MailManager.current.Accept(mailId);
    }

    /// <summary>
    /// 拒绝操作
    /// </summary>
    public void Refuse() {
        MailManager.current.Refuse(mailId);
    }
}
