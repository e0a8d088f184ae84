using Helpshift;
using UnityEngine;

/// <summary>
/// Wraps the Helpshift support SDK: the FAQs, the conversation with support, and whether support
/// has replied with messages not read yet, asked for at start and whenever the game comes back to
/// the foreground.
/// </summary>
public class HopHelpshift : MonoBehaviour
{
    private HelpshiftSdk _sdk;

    public static HopHelpshift Instance { get; private set; }

    public bool hasNewMessage { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        _sdk = HelpshiftSdk.getInstance();
        _sdk.install("YOUR_HELPSHIFT_API_KEY", "YOUR_HELPSHIFT_DOMAIN", "YOUR_HELPSHIFT_APP_ID");
        RefreshNewMessage();
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            RefreshNewMessage();
        }
    }

    private void RefreshNewMessage()
    {
        hasNewMessage = _sdk.getNotificationCount(false) > 0;
    }

    public void ShowConversation()
    {
        _sdk.showConversation();
        RefreshNewMessage();
    }

    public void ShowFAQs()
    {
        _sdk.showFAQs();
    }
}
