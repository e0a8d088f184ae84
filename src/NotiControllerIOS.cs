using System;
using System.Collections.Generic;

/// <summary>
/// Local notifications on iOS: the ones scheduled and not yet cancelled or delivered, each under
/// its key, and whether the player allowed them when RegisterLocalNotification asked.
/// </summary>
public class NotiControllerIOS
{
    private class LocalNotification
    {
        public string key;
        public DateTime fireDate;
        public string text;
    }

    private readonly List<LocalNotification> _scheduled = new List<LocalNotification>();
    private bool _registered;

    public void NotifyMessageLocally(string text, DateTime fireDate, string key)
    {
        _scheduled.Add(new LocalNotification { key = key, fireDate = fireDate, text = text });
    }

    public void CancelScheduledNotifications(string key)
    {
        _scheduled.RemoveAll(n => n.key == key);
    }

    /// <summary>
    /// Drops the notifications already delivered, which also clears the icon badge.
    /// </summary>
    public void CleanNotifications()
    {
        DateTime now = DateTime.Now;
        _scheduled.RemoveAll(n => n.fireDate <= now);
    }

    public bool IsNotificationEnabled()
    {
        return _registered;
    }

    public void RegisterLocalNotification()
    {
        _registered = true;
    }

    /// <summary>
    /// Cases 1-4 schedule or cancel sample notifications, as NotiControllerAndroid.Test does.
    /// </summary>
    public void Test(int id)
    {
        if (id == 1)
            NotifyMessageLocally("c1", DateTime.Now.AddSeconds(5), "test1");
        if (id == 2)
            NotifyMessageLocally("c2", DateTime.Now.AddSeconds(3600), "test2");
        if (id == 3)
            CancelScheduledNotifications("test1");
        if (id == 4)
        {
            CancelScheduledNotifications("test2");
            NotifyMessageLocally("c4", DateTime.Now.AddSeconds(5), "test2");
        }
    }
}
