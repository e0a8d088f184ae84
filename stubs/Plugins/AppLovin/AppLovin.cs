// Stand-in for the AppLovin SDK: no ad is ever loaded here, so loads fail and shows do nothing, unless a test makes an ad ready with
// TestSetAdReady; events reach the listener object's onAppLovinEventReceived on the next frame, as the SDK's Unity messages do.
using UnityEngine;

public static class AppLovin
{
    private static string _listenerName;
    private static bool _adReady;

    public static void TestSetAdReady(bool ready)
    {
        _adReady = ready;
    }

    public static void SetSdkKey(string sdkKey)
    {
    }

    public static void InitializeSdk()
    {
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        _listenerName = gameObjectName;
    }

    public static void LoadRewardedInterstitial()
    {
        Send(_adReady ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static bool IsIncentInterstitialReady()
    {
        return _adReady;
    }

    public static void ShowRewardedInterstitial()
    {
        ShowRewardedInterstitial(null);
    }

    public static void ShowRewardedInterstitial(string placement)
    {
        if (!_adReady)
        {
            return;
        }
        Send("REWARDAPPROVED");
        Send("HIDDENREWARDED");
    }

    private static void Send(string message)
    {
        string listenerName = _listenerName;
        EngineLoop.Post(() =>
        {
            GameObject listener = listenerName == null ? null : GameObject.Find(listenerName);
            if (listener != null)
            {
                listener.SendMessage("onAppLovinEventReceived", message);
            }
        });
    }
}
