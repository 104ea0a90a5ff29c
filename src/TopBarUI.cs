/*
 * Top bar with home, restart and settings buttons and a blinking offline icon. Show picks which
 * buttons are visible and sets IsShowing, which gates the per-frame Update, and button listeners
 * exist only while the object is enabled. Home and restart both stop the countdown sound, hand
 * control to ApplicationManager and leave the Photon room, while settings only opens its screen.
 * Game-wide services are reached through FSGSingleton instances.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class TopBarUI : UIScreen
{
    public Image WifiIcon;
    public Button HomeButton;
    public Button RestartRaceButton;
    public Button AppSettingsButton;
    public CanvasGroup TopBarCanvasGroup;

    private Color _wifiImageStartColor;
    private const float _glowSpeed = .6f;
    /// <summary>
    /// The icon's alpha is PingPong(t / 0.6, 0.4) + 0.5, so it runs from 0.5 to 0.9, one sweep
    /// every 0.24 s.
    /// </summary>
    private const float _glowAlphaAddition = .5f;

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, WifiIcon);
        MonobehaviourHelpers.CheckReferenceSet(this, HomeButton);
        // Saved before any blinking so Update keeps the icon's original RGB and replaces only
        // alpha.
        _wifiImageStartColor = WifiIcon.color;
        MonobehaviourHelpers.CheckReferenceSet(this, RestartRaceButton);
        MonobehaviourHelpers.CheckReferenceSet(this, AppSettingsButton);
        MonobehaviourHelpers.CheckReferenceSet(this, TopBarCanvasGroup);
    }

    private void OnEnable()
    {
        HomeButton.onClick.AddListener(OnHomeButtonClicked);
        RestartRaceButton.onClick.AddListener(OnRestartRaceButtonClicked);
        AppSettingsButton.onClick.AddListener(OnAppSettingsButtonClicked);
    }

    private void Update()
    {
		if (!IsShowing) return;

        // The whole bar goes fully transparent while the scrollable main menu is being dragged and
        // returns to full alpha otherwise.
        TopBarCanvasGroup.alpha = FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.IsDragging ? 0 : 1;
        var netIsVerified = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
        // The icon is visible only while the reachability status is not NetVerified.
        WifiIcon.gameObject.SetActive(!netIsVerified);
        if (!netIsVerified)
        {
            var alphaOffset = Mathf.PingPong(Time.time / _glowSpeed, .4f);
            WifiIcon.color = new Color(_wifiImageStartColor.r, _wifiImageStartColor.g, _wifiImageStartColor.b, alphaOffset + _glowAlphaAddition);
        }
    }

    private void OnDisable()
    {
        HomeButton.onClick.RemoveListener(OnHomeButtonClicked);
        RestartRaceButton.onClick.RemoveListener(OnRestartRaceButtonClicked);
        AppSettingsButton.onClick.RemoveListener(OnAppSettingsButtonClicked);
    }

    public void Show(bool state, bool showHome = false, bool showAppsettings = false, bool showRestartRace = false)
    {
        IsShowing = state;
        HomeButton.gameObject.SetActive(showHome);
        AppSettingsButton.gameObject.SetActive(showAppsettings);
        // Restart is offered only when a PlayerAPI instance exists, even if showRestartRace is
        // true.
        RestartRaceButton.gameObject.SetActive(showRestartRace && FSGSingleton<PlayerAPI>.Instance != null);
        MainBackgroundButton.gameObject.SetActive(state);
    }

    private void OnHomeButtonClicked()
    {
		// Stops the startRace321 sound so it does not keep playing after leaving.
		FSGSingleton<AudioManager>.Instance.StopSound(SoundNames.startRace321);

        // With a PlayerAPI instance present the race is unpaused and exited through
        // ApplicationManager; otherwise the home screen is shown directly.
        if (FSGSingleton<PlayerAPI>.Instance != null)
        {
            FSGSingleton<ApplicationManager>.Instance.IsPaused = false;
            FSGSingleton<ApplicationManager>.Instance.ExitRace(false, false, true);
        }
        else
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
        }

        // Reports the early quit with the last race mode, car type and AI difficulty read from
        // saved preferences.
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnRaceEarlyQuit, new System.Collections.Generic.Dictionary<string, object>()
                                                                                                    {
                                                                                                        {AnalyticsConstants.RaceMode, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode.ToString()},
                                                                                                        {AnalyticsConstants.SelectedCarType, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType.ToString()},
                                                                                                        {AnalyticsConstants.SelectedAIDifficulty, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIDifficultyLevel.ToString()}
                                                                                                    });

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        // The Photon room is left after the screen change and analytics, in both branches.
        FSGPunSingleton<PhotonManager>.Instance.LeaveRoom();
    }

    private void OnAppSettingsButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.AppSettingsScreen);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        // The event carries no parameters.
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AccessAppSettings, null);
    }

    private void OnRestartRaceButtonClicked()
    {
		FSGSingleton<AudioManager>.Instance.StopSound(SoundNames.startRace321);
		// Same countdown stop and room exit as the home button, but no analytics event is sent.
		FSGSingleton<ApplicationManager>.Instance.RestartGame();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        FSGPunSingleton<PhotonManager>.Instance.LeaveRoom();
    }
}
