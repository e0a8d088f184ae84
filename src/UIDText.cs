/*
 * Shows the current user's device id and Facebook id in the Text on the same object. It refreshes
 * on Start and whenever the UID change event fires, and unsubscribes when destroyed.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class UIDText : MonoBehaviour {

    public Text uidText;

    void Awake()
    {
        uidText = GetComponent<Text>();
        EventManager.RegisterEvent(UserModel.UIDChangeEvent, UpdateText);
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(UserModel.UIDChangeEvent, UpdateText);
    }

    void Start () {
        UpdateText();

	}

    void UpdateText()
    {
        // Skips the refresh while no user exists yet or the object has no Text.
        if (GameManager.Instance.User != null && uidText!=null)
        {
            uidText.text = string.Format("DevId:{0}\nFBId:{1}",GameManager.Instance.User.devId, GameManager.Instance.User.fbId);
        }
    }
}
