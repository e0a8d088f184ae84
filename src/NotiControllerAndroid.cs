/*
 * Sends, cancels and clears local notifications on Android by calling static methods of a Java
 * class through a JNI wrapper created in the constructor. Empty titles and tickers fall back to
 * defaults before the call.
 */
using UnityEngine;

public class NotiControllerAndroid
{
    #region Fields
    private static readonly string AndroidClassName = "com.matchington.mansion.AndroidNotificator";
    /// <summary>
    /// Each method checks this for null before calling into Java.
    /// </summary>
    private AndroidJavaObject _notiObject;
    #endregion

    private string defaultTitle
    {
        get
        {
            return "Matchington Mansion";
        }
    }

    #region Constructor
    public NotiControllerAndroid()
    {
        _notiObject = new AndroidJavaObject(AndroidClassName);
    }
    #endregion

    #region Methods
    /// <summary>
    /// delay and id are passed on unchanged. NotificationManager passes the delay as seconds until
    /// firing.
    /// </summary>
    public void SendNotification(int id, int delay, string content, string ticker = "", string title = "")
    {
        // Comparing with string.Empty means only an empty string triggers the default title. A
        // null passed in is forwarded as null.
        if (title == string.Empty)
        {
            title = defaultTitle;
        }
        if (ticker == string.Empty)
        {
            ticker = content;
        }
        if (_notiObject != null)
        {
            // CallStatic invokes a static Java method on the wrapped object's class. The arguments
            // are passed in this order: ticker, title, content, the app identifier, delay and id.
            _notiObject.CallStatic("startAlarm", ticker, title, content, UnityEngine.Application.identifier, delay, id);
        }
    }

    public void CancelNotification(int id)
    {
        if (_notiObject != null)
        {
            _notiObject.CallStatic("cancelNotification", id);
        }
    }

    public void ClearAllNotifications()
    {
        if (_notiObject != null)
        {
            _notiObject.CallStatic("clearAll");
        }
    }
    #endregion

    /// <summary>
    /// Manual test steps chosen by levelid. Step 1 schedules id 1 in 5 seconds. Step 2 schedules id
    /// 2 in an hour. Step 3 cancels id 1. Step 4 replaces id 2 with a 5-second one. Other values do
    /// nothing.
    /// </summary>
    public void Test(int levelid)
    {
        if (levelid == 1)
            SendNotification(1, 5, "c1", "ticker1", "title1");
        if (levelid == 2)
            SendNotification(2, 3600, "c2", "ticker2", string.Empty);
        if (levelid == 3)
            CancelNotification(1);
        if (levelid == 4)
        {
            CancelNotification(2);
            SendNotification(2, 5, "c4", "ticker4", string.Empty);
        }
    }
}
