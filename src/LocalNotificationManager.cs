using System;
using Unity.Notifications.Android;
using UnityEngine;

/// <summary>
/// The notifications setting, kept in PlayerPrefs. While it is on, a come-back reminder is scheduled
/// LOCALNOTIFICATION_COMEBACKTIMER_TIMESPAN after the current session started; off cancels it.
/// </summary>
public class LocalNotificationManager : FSGSingleton<LocalNotificationManager>
{
    private const string ENABLED_KEY = "LocalNotificationsEnabled";
    private const string CHANNEL_ID = "comeback";

    public bool LocalNotificationsEnabled
    {
        get { return PlayerPrefs.GetInt(ENABLED_KEY, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(ENABLED_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            ScheduleComeBackReminder();
        }
    }

    private void Start()
    {
        ScheduleComeBackReminder();
    }

    private void ScheduleComeBackReminder()
    {
        AndroidNotificationCenter.CancelAllScheduledNotifications();
        if (LocalNotificationsEnabled)
        {
            AndroidNotificationCenter.SendNotification(new AndroidNotification("Sprint cars are waiting", "Your car is on the grid. Come back and race!",
                                                                               DateTime.Now + GameConstants.LOCALNOTIFICATION_COMEBACKTIMER_TIMESPAN), CHANNEL_ID);
        }
    }
}
