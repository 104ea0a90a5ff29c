/*
 * Sends startup and gameplay events to Unity Analytics on Android and iOS; on any other platform
 * it only logs what would have been sent. Awake and Start send the startup events, and
 * SendEndOfRaceEvent builds the end-of-race payload from the player preferences singleton. All of
 * them pass through SendCustomEvent, which checks the platform and logs the outcome. ClampToRange
 * turns a float setting into a bucket label, so the payload carries a range instead of the raw
 * value.
 */
using FSG.Analytics;
using FSG.Log;
using FSG.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System.Linq;

public class AnalyticsManager : FSGSingleton<AnalyticsManager>
{    
    protected override void Awake()
    {
        // Start sending this before the first paint is executed
        SendCustomEvent(AnalyticsConstants.DefaultLanguageOnStartup, new Dictionary<string, object> { { 
			AnalyticsConstants.CurrentLanguage, Application.systemLanguage.ToString() } });
    }

    void Start()
    {
		// Should work fine for both android and iOS
		SendCustomEvent(AnalyticsConstants.AppStartedAndroid, new Dictionary<string, object> { { AnalyticsConstants.AppVersion, Application.version } } );

		SendCustomEvent(AnalyticsConstants.AppStartedSource, new Dictionary<string, object> { 
			{ AnalyticsConstants.InstallerName, Application.installerName },
			{ AnalyticsConstants.InstallMode, Application.installMode }
		});

        // XPLevel is the returned level plus one. HoursPlayed floors minutes divided by 60, so 150
        // minutes reports 2.
        SendCustomEvent(AnalyticsConstants.PlayerStats, new Dictionary<string, object> { 
			{ AnalyticsConstants.XPLevel, FSGSingleton<ExperienceManager>.Instance.GetPlayerLevel() + 1 },
            { AnalyticsConstants.HoursPlayed, Mathf.FloorToInt(FSGSingleton<PlayerStatisticsManager>.Instance.GetTimePlayedInMinutes() / 60) }
		} );
    }

    /// <summary>
    /// On Android or iOS the result of Analytics.CustomEvent is checked: anything but Ok logs a
    /// warning with the result, and Ok logs the event with each key-value pair. Other platforms
    /// only log, wrapping each pair in green rich-text color tags for the console. A null data
    /// dictionary logs just the event name.
    /// </summary>
    public void SendCustomEvent(string eventName, IDictionary<string, object> data)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {

            AnalyticsResult result = Analytics.CustomEvent(eventName, data);

            if (result != AnalyticsResult.Ok)
            {
                FSGDebug.LogWarningFormat("Failed sending event: {0} - {1}.", eventName, result);
            }
            else
            {
                if (data == null)
                {
                    AnalyticLog(string.Format("Success sending {0}.", eventName));
                }
                else
                {
                    string dataString = data.Aggregate(string.Empty,
                                                       (current, dictElement) => current + string.Format("{0} - {1} \n", dictElement.Key, dictElement.Value));

                    AnalyticLog(string.Format("Success sending event: {0} - Data: {1}", eventName, dataString));
                }
            }
        }
        else
        {
            if (data == null)
            {
                FSGDebug.LogFormat("Not sending event: {0} as you are on platform {1}.", eventName, Application.platform);
            }
            else
            {
                string dataString = data.Aggregate(string.Empty,
                                                   (current, dictElement) => current + string.Format("\n<color=#00FF41FF>{0}: {1}</color>", dictElement.Key, dictElement.Value));

                FSGDebug.LogFormat("Not sending event: {0} - \nData: {1} \n as you are on platform {2}.",
                                           eventName, dataString, Application.platform);
            }
        }
    }

    public void SendEndOfRaceEvent()
    {
        // Sensitivity comes from the ControlsSensitivity entry at the index of the preferred
        // control mode. This relies on SettingsData adding one entry per mode in enum order. The
        // tilt dead zone is stored as a fraction, so 0.05 is sent as 5, and each volume flag is
        // true for any volume above zero.
        SendCustomEvent(AnalyticsConstants.OnRaceComplete, new Dictionary<string, object> {
			{ AnalyticsConstants.SelectedCameraView, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CameraLocation.ToString() },
            { AnalyticsConstants.SelectedControls, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode.ToString() },
            { AnalyticsConstants.ControlsSensitivity, ClampToRange(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode].Sensitivity, GameConstants.MIN_SENSITIVITY, GameConstants.MAX_SENSITIVITY, 20) },
            { AnalyticsConstants.TiltDeadZoneValue, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.TiltSteering].TiltDeadZonePercentage * 100},
			{ AnalyticsConstants.IsSFXOn, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.SFXVolume > 0 },
			{ AnalyticsConstants.IsMusicOn, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.MusicVolume > 0 }
		});
    }
	
    private void AnalyticLog(string logString)
    {
        FSGDebug.LogFormat(logString);
    }

    /// <summary>
    /// Finds the bucket holding value by stepping up from minValue in steps of (max-min)/splits,
    /// and returns "lower-upper". With min 0, max 4 and splits 4 the step is 1: value 2.5 stops at
    /// 3 and returns "2-3". Value 2 also gives "2-3", because a boundary value belongs to the
    /// bucket above it. Nothing stops the loop at maxValue, so larger values get buckets beyond it.
    /// </summary>
    public static string ClampToRange(float value, float minValue, float maxValue, int splits=20)
    {
        float increment = (maxValue-minValue) / splits;
        float result = minValue - float.Epsilon;

        while( result <= value)
        {
            result += increment;
        }

        return string.Format("{0}-{1}", result - increment, result);
    }
}
