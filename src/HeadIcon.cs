/*
 * Shows a player avatar. It uses the cached Facebook picture for the assigned id when there is
 * one, and a numbered default sprite otherwise. It subscribes to picture-change notifications in
 * Awake and unsubscribes in OnDestroy. If a picture arrives after SetFaceBookId, it replaces the
 * default once the changed id matches.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class HeadIcon : MonoBehaviour {

    [SerializeField]
    private Image _iconImgFaceBook;
    [SerializeField]
    private Image _iconImgFaceBookEmpty;
    [SerializeField]
    private Image _iconImgMM;
    private string facebookId;

    public Text _fbIdText;
	// Use this for initialization
	void Awake () {
        facebookId = string.Empty;
        ModelBinder.BindProp(ModelPropKey.Picture.ToString(), FaceBookIconDownloaded);
        EventManager.RegisterEvent(UserModel.FACEBOOK_TAG_CHANGED, FaceBookTagChanged);
	}

    void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.Picture.ToString(), FaceBookIconDownloaded);
        EventManager.UnregisterEvent(UserModel.FACEBOOK_TAG_CHANGED, FaceBookTagChanged);
    }

    /// <summary>
    /// An avataId outside 1..10 falls back to 0, so 12 loads "Avata0". The MM image always gets the
    /// default sprite but stays hidden in both branches.
    /// </summary>
    public void SetFaceBookId(string facebookId, int avataId = 0)
    {
        if(_fbIdText != null)
        {
            _fbIdText.text = facebookId;
        }
        this.facebookId = facebookId;

        if (avataId <= 0 || avataId > 10) avataId = 0;

        _iconImgFaceBookEmpty.sprite = AssetUtility.CreateIconImage("Avata" + avataId);
        _iconImgMM.sprite =  _iconImgFaceBookEmpty.sprite;
        Sprite spr = GameManager.Instance.User.GetPicture(facebookId);
		
        if (spr == null)
        {    
            _iconImgFaceBook.gameObject.SetActive(false);
            _iconImgFaceBookEmpty.gameObject.SetActive(true);
            _iconImgMM.gameObject.SetActive(false);
        }else
        {
			_iconImgFaceBook.gameObject.SetActive(true);
            _iconImgFaceBookEmpty.gameObject.SetActive(false);
            _iconImgMM.gameObject.SetActive(false);
            UpdateHeadImage(spr);
        }
    }

    void UpdateHeadImage(Sprite newImage)
    {
        _iconImgFaceBook.sprite = newImage;
    }

    void FaceBookIconDownloaded(object changeValue)
    {
        // Ignored until an id has been set and while this object is inactive.
        if (string.IsNullOrEmpty(facebookId) || !gameObject.activeSelf)
        {
            return;
        }
        // The change value is treated as the id whose picture changed; notifications for other ids
        // are dropped.
        string changedId = (string)changeValue;
        if (changedId == facebookId)
        {
            Sprite spr = GameManager.Instance.User.GetPicture(facebookId);
            _iconImgFaceBookEmpty.gameObject.SetActive(false);
            _iconImgFaceBook.gameObject.SetActive(true);
            UpdateHeadImage(spr);
        }
    }

    void FaceBookTagChanged()
    {
    }

}
