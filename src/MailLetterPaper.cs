/*
 * Full view of one mail. Init fills the reward slot, body text and photos, and OnClaim claims the
 * mail and closes the view through MailManager. The latest instance is published in the static
 * current from Awake until OnDestroy. Photos load one after another in a coroutine, and a frame is
 * shown only when its photo loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MailLetterPaper : PopupPanel {
    public static MailLetterPaper current;
    public GameObject reward;
    public Transform[] photoParent;
    public RawImage[] photo;
    MailData _mailData;
    FlyProp flyProp;

    public Text Text_Content;
    bool _goldIsFlying = false;

    protected override void Awake() {
        base.Awake();
        current = this;
        // Every photo frame starts hidden; DownLoadPhoto reveals each one only after a successful
        // load.
        for (int i = 0; i < photoParent.Length; i++) {
            photoParent[i].gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        current = null;
    }

    protected override void OnShowEffectStart() {
        MailManager.current.OnMailPaperShowFinish();
        base.OnShowEffectStart();
    }

    public void Init(MailData mailData) {
        _mailData = mailData;
        SystemAwardItem awardItem = _mailData.systemAwardItem;
        if (awardItem == null) {
            reward.gameObject.SetActive(false);
        }
        else {
            //加载资源
            Image image = reward.transform.Find("Image").GetComponent<Image>();
            image.sprite = AssetUtility.CreateSystemItem(awardItem.type, awardItem.subType);
            image.SetNativeSize();            

            //设置数量
            Text text = reward.GetComponentInChildren<Text>();
            text.text = "" + awardItem.num;

            //飞行和增加奖品
            flyProp = image.gameObject.AddComponent<FlyProp>();
            flyProp.item = awardItem;
            flyProp.labelCoinReward = text;

            //拓展面板以适应item的长度
            RectTransform Trans_Reward = reward.transform.GetComponent<RectTransform>();
            float imageX = text.GetComponent<RectTransform>().anchoredPosition.x;
            // The width grows to fit the count label, then 30 is taken off. Width 200, label x 60
            // and text width 80 give max(200, 170) - 30 = 170.
            float newWidth = Mathf.Max(Trans_Reward.sizeDelta.x, imageX * 1.5f + text.preferredWidth) - 30;
            Trans_Reward.sizeDelta = new Vector2(newWidth, Trans_Reward.sizeDelta.y);
        }

        Text_Content.text = _mailData.content;
        RectTransform Trans_Content = (Text_Content.transform.transform).GetComponent<RectTransform>();
        // The body's rect height is set to the text's preferred height so the whole message fits.
        Trans_Content.sizeDelta = new Vector2(Trans_Content.sizeDelta.x, Text_Content.preferredHeight);

        StartCoroutine(DownLoadPhoto(mailData));
    }

    public void OnClaim() {
        if (_goldIsFlying) {
            return; //钱正在飞,不让玩家点击领取按钮
        }
        // The mail is claimed first; the rest only decides when the view closes.
        MailManager.current.Claim(_mailData);
        if (flyProp != null) {
            // Other item types close the view at once while they fly. Diamonds keep the view open
            // until the fly callback, and _goldIsFlying blocks repeat claims in the meantime.
            if (flyProp.item.type != SysteItemType.Diamond) {
                flyProp.Fly();
                MailManager.current.HideMailLetterPaper();
            }
            else {
                _goldIsFlying = true;
                flyProp.Fly(() => {
                    _goldIsFlying = false;
                    MailManager.current.HideMailLetterPaper();
                });
            }

        }
        else {
            MailManager.current.HideMailLetterPaper();
        }
    }

    IEnumerator DownLoadPhoto(MailData mailData) {
        string[] urls = mailData.urlList;
        if (urls == null) {
            yield break;
        }
        for (int i = 0; i < urls.Length; i++) {
            // Stops at the shortest of urls, photo and photoParent, so extra urls are ignored.
            if (i >= photo.Length || i >= photoParent.Length) {
                break;
            }
            string url = urls[i];
            url = url.Trim();
            // The prefix match ignores case, so http and https addresses in any letter case
            // download over the network, and anything else loads as a local resource.
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) {
                WWW www = new WWW(url);
                yield return www;
                // A failed download leaves the frame hidden and moves on to the next url.
                if (string.IsNullOrEmpty(www.error)) {
                    photo[i].texture = www.texture;
                    photoParent[i].gameObject.SetActive(true);
                }
            }
            else {
                ResourceRequest rr = AssetUtility.CreateLocalMailPhoto(url);
                yield return rr;

                Texture tex = null;
                // An asset that is not a Texture also leaves tex null and the frame hidden.
                if (rr.isDone) {
                    tex = rr.asset as Texture;
                }
                if (tex != null) {
                    photo[i].texture = tex;
                    photoParent[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
