/*
 * Schedules the game's local notifications for full energy, daily login and finished builds. Each
 * kind has a string key and an int id. Every method forwards to whichever platform controllers are
 * non-null: the iOS controller takes a key and an absolute date, and the Android controller takes
 * an id and a delay in seconds. Each scheduling method cancels its previous notification first, so
 * at most one of each kind is pending. Awake creates the Android controller and then tries to
 * register for iOS notifications.
 */
using QuabeRex.Utils;
using UnityEngine;

public class NotificationManager : QuabeRex.Singleton<NotificationManager>
{
    #region fields

    NotiControllerIOS _iosNotifier;
    NotiControllerAndroid _androidNotifier;

    /// <summary>
    /// Each key pairs with the id of the same kind below. CancelScheduledLocalNotification relies
    /// on this pairing.
    /// </summary>
    public const string LIFE_FULL_NOTI_KEY = "fullLife";
    public const string LOGIN_DAILY_NOTI_KEY = "dailyLogin";
    public const string TASK_BUILD_NOTI_KEY = "taskBuild";

    public const int LIFE_FULL_NOTI_ID = 10;
    public const int LOGIN_DAILY_NOTI_ID = 11;
    public const int TASK_BUILD_NOTI_ID = 12;

    /// <summary>
    /// Localisation keys. One is picked at random each time a notification is scheduled.
    /// </summary>
    string[] fullLifeNotificationKeys = {
        "notification_fullEnergy1",
        "notification_fullEnergy2",
        "notification_fullEnergy3",
    };

    string[] loginNotificationKeys =
    {
        "notification_login1",
        "notification_login2",
    };

    string[] taskBuildNotificationKeys =
    {
        "notification_build1",
        "notification_build2",
    };
    #endregion

    protected NotificationManager()
    {

    }

    /// <summary>
    /// The Android controller must exist before any schedule or cancel call, otherwise those calls
    /// skip Android.
    /// </summary>
    void Awake()
    {
        _androidNotifier = new NotiControllerAndroid();
        TryRegisterLocalNotification();
    }

    #region init local notifications

    /// <summary>
    /// Updates the life notification.
    /// </summary>
    public void UpdateLifeLocalNotification(EnergyStatus status)
    {
        CancelScheduledLocalNotification(LIFE_FULL_NOTI_KEY);

        if (! status.IsFull)
        {
            // aTime is seconds until energy is full. For example, with lastEnergyCount 600,
            // MaxEnergyTime 1800, MaxEnergy 5 and Energy 2, the result is 600 + 1800 * 2 = 4200
            // seconds.
            int aTime = status.lastEnergyCount + status.MaxEnergyTime * (status.MaxEnergy - (status.Energy + 1));
            var aTimeSpan = new System.TimeSpan(0, 0, aTime);

            // Random.Range with ints excludes its maximum, so any index from 0 to Length - 1 can
            // be chosen.
            string contentKey = fullLifeNotificationKeys[Random.Range(0, fullLifeNotificationKeys.Length)];
            string contentText = LangConfig.Current.GetLangByKey(contentKey);

            if (_iosNotifier != null)
            {
                // iOS gets an absolute local time, while Android below gets the same span as a
                // delay in seconds.
                var aDate = System.DateTime.Now.Add(aTimeSpan);
                _iosNotifier.NotifyMessageLocally(contentText, aDate , LIFE_FULL_NOTI_KEY);
            }

            if (_androidNotifier != null)
            {
                _androidNotifier.SendNotification(LIFE_FULL_NOTI_ID, aTime, contentText);
            }
        }
    }

    /// <summary>
    /// Clears delivered notifications and reschedules the daily login reminder.
    /// </summary>
    public void OnUserLogin()
    {
        CleanNotificationsIcon();
        NotifyDailyLogin();
    }

    public void NotifyTaskBuild(int buildTime)
    {
        CancelScheduledLocalNotification(TASK_BUILD_NOTI_KEY);
        // A non-positive build time only cancels the pending build notification.
        if (buildTime <= 0)
        {
            return;
        }
        var aDate = System.DateTime.Now.AddSeconds(buildTime);

        string contentKey = taskBuildNotificationKeys[Random.Range(0, taskBuildNotificationKeys.Length)];
        string contentText = LangConfig.Current.GetLangByKey(contentKey);

        if(_iosNotifier != null)
        {
            _iosNotifier.NotifyMessageLocally(contentText, aDate, TASK_BUILD_NOTI_KEY);
        }
        if(_androidNotifier != null)
        {
            _androidNotifier.SendNotification(TASK_BUILD_NOTI_ID,buildTime ,contentText);
        }
    }

    /// <summary>
    /// Schedules the reminder for the next day. If now is strictly between 06:00 and 22:00, it uses
    /// the current time of day. Otherwise it uses 22:00. For example, a login at 10:15 schedules
    /// one day plus 10:15 past GetDayStart(now). A login at 23:30 schedules one day plus 22:00.
    /// </summary>
    void NotifyDailyLogin()
    {
        CancelScheduledLocalNotification(LOGIN_DAILY_NOTI_KEY);
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan nowTime = now.TimeOfDay;
        System.TimeSpan setTime_8 = new System.TimeSpan(6,0,0);
        System.TimeSpan setTime_10 = new System.TimeSpan(22,0,0);
        System.TimeSpan daySpan = new System.TimeSpan(1,0,0,0);
        System.DateTime nowDay = QuabeRex.Utils.TimeUtil.GetDayStart(now);
        if (nowTime > setTime_8 && nowTime < setTime_10)
        {
            daySpan = daySpan.Add(nowTime);
        }
        else
        {
            daySpan = daySpan.Add(setTime_10);
        }
        System.DateTime date = nowDay.Add(daySpan);

        string contentKey = loginNotificationKeys[Random.Range(0, loginNotificationKeys.Length)];
        string contentText = LangConfig.Current.GetLangByKey(contentKey);

        if(_iosNotifier != null)
        {
            _iosNotifier.NotifyMessageLocally(contentText, date, LOGIN_DAILY_NOTI_KEY);
        }
        if (_androidNotifier != null)
        {
            // The span is cut to whole seconds by the int cast.
            _androidNotifier.SendNotification(LOGIN_DAILY_NOTI_ID,(int)(date - now).TotalSeconds,contentText);
        }        
	}

    /// <summary>
    /// iOS cancels by key. Android cancels by the id that matches the key. A key outside the three
    /// constants cancels nothing on Android.
    /// </summary>
    void CancelScheduledLocalNotification(string iosKey)
    {
        if (_iosNotifier != null)
        {
            _iosNotifier.CancelScheduledNotifications(iosKey);
        }

        if (_androidNotifier != null)
        {
            if(iosKey == LIFE_FULL_NOTI_KEY)
            {
                _androidNotifier.CancelNotification(LIFE_FULL_NOTI_ID);
            }
            else if(iosKey == LOGIN_DAILY_NOTI_KEY)
            {
                _androidNotifier.CancelNotification(LOGIN_DAILY_NOTI_ID);
            }
            else if (iosKey == TASK_BUILD_NOTI_KEY)
            {
                _androidNotifier.CancelNotification(TASK_BUILD_NOTI_ID);
            }
        }
    }

    /// <summary>
    ///  清除推送图标上的数字
    /// </summary>
    void CleanNotificationsIcon()
    {        
        if (_iosNotifier != null)
        {
            _iosNotifier.CleanNotifications();
        }
        if (_androidNotifier != null)
        {
            _androidNotifier.ClearAllNotifications();
        }
    }

    /// <summary>
    /// Asks iOS for permission only when no permission has been granted yet.
    /// </summary>
    public void TryRegisterLocalNotification()
    {
        if (IsLocalNotificationOpened())
            return;

        if(_iosNotifier != null)
        {
            _iosNotifier.RegisterLocalNotification();
        }
    }

    /// <summary>
    /// Without an iOS controller this returns true, so TryRegisterLocalNotification does nothing.
    /// </summary>
    bool IsLocalNotificationOpened()
    {
        if (_iosNotifier != null)
            return _iosNotifier.IsNotificationEnabled();

        return true;
    }
#endregion

    /// <summary>
    /// Forwards the test id to each platform controller that exists.
    /// </summary>
    public void TestNotification(int id)
    {
        if (_iosNotifier != null)
            _iosNotifier.Test(id);
        if (_androidNotifier != null)
            _androidNotifier.Test(id);
    }
}
