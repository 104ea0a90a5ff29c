/*
 * Runs a settings screen whose controls are wired to handlers in OnEnable and unwired in
 * OnDisable, and whose Show fills every control from the preferences, PlayFab, Facebook and
 * notification managers reached through FSGSingleton. Volume sliders save to the preferences
 * manager on every change, and the mute-style buttons only move the slider so that the same slider
 * handler does the saving. The Facebook button and the customer-support form start asynchronous
 * work and restore their controls later through coroutines run by Timing. The support form follows
 * a fixed cycle: ShowCustomerSupport resets and opens it, Submit builds a log request and sends it
 * after a short wait, and the callbacks replace the form with a success or error panel that the
 * close buttons dismiss through the same reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using PlayFab.ClientModels;
using FSG.Log;
using FSG.Log.Requests;
using FSG.Log.Responses;
using FSG.Util.Helpers;
using MovementEffects;


/// <summary>
/// IsShowing and MainBackgroundButton are not declared here, so they come from UIScreen.
/// </summary>
public class AppSettingsUI : UIScreen
{
    [Header("Login and Name")]
    public Button ApplyButton;
    public Button FBLoginButton;
    public Text FBLoginButtonText;
    public Button ChangeNameButton;
    public Text PlayerNameText;
    public Image ProfilePictureImage;

    [Header("Music and SFX")]
    public Sprite MusicOnSprite;
    public Sprite MusicOffSprite;
    public Slider MusicVolumeSlider;
    public Button MusicVolumeButton;
    public Text MusicVolumeSliderText;
    public Slider SFXVolumeSlider;
    public Button SFXVolumeButton;
    public Text SFXVolumeSliderText;

    [Header("Misc Buttons")]
    public Text PlayFabID;
    /// <summary>
    /// Show passes this object and CreditsGameObject to GameConstants.ScaleTransfromIfIphoneX each
    /// time the screen is shown or hidden.
    /// </summary>
    public GameObject BlueBgGo;
    public Text AppVersionText;
    public Button CreditsButton;
    public Button SendLogsButton;
    public Button FSGLogoButton;
    public Button AlmenexLogoButton;
    public Button RestartCareerButton;

    [Header("Notifications Toggle")]
    public Toggle NotificationToggle;

    [Header("Customer Support")]
    public Text SendingLogsText;
    public GameObject CustomerSupportBackgroundScreen;
    public GameObject CustomerSupportSendLogsScreen;
    public GameObject CustomerSupportOnSuccessBackground;
    public GameObject CustomerSupportOnErrorBackground;
    /// <summary>
    /// The text of the selected option in each dropdown goes into the report subject, so each
    /// dropdown needs at least one option because reset selects index 0.
    /// </summary>
    public Dropdown CustomerSupportReasonDropdown;
    public Dropdown CustomerSupportFeatureDropdown;
    public InputField CustomerSupportCommentsField;
    public InputField CustomerSupportEmailField;
    public Button CustomerSupportSubmitButton;
    public Button CustomerSupportQuitButton;
    public Button FailedSendCloseButton;
    public Button SuccessSendCloseButton;
    public Button CloseCSBackgroundButton;

    [Header("Credits")]
    public GameObject CreditsGameObject;
    public Button CreditsCloseButton;

    private void Awake()
    {
        this.CheckReferenceSet(ApplyButton);
        this.CheckReferenceSet(FBLoginButton);
        this.CheckReferenceSet(FBLoginButtonText);
        this.CheckReferenceSet(ChangeNameButton);
        this.CheckReferenceSet(PlayerNameText);
        this.CheckReferenceSet(ProfilePictureImage);
        this.CheckReferenceSet(MusicVolumeSlider);
        this.CheckReferenceSet(MusicVolumeButton);
        this.CheckReferenceSet(MusicVolumeSliderText);
        this.CheckReferenceSet(MusicOnSprite);
        this.CheckReferenceSet(MusicOffSprite);
        this.CheckReferenceSet(SFXVolumeSlider);
        this.CheckReferenceSet(SFXVolumeButton);
        this.CheckReferenceSet(SFXVolumeSliderText);
        this.CheckReferenceSet(BlueBgGo);
        this.CheckReferenceSet(PlayFabID);
        this.CheckReferenceSet(AppVersionText);
        this.CheckReferenceSet(CreditsButton);
        this.CheckReferenceSet(SendLogsButton);
        this.CheckReferenceSet(NotificationToggle);
        this.CheckReferenceSet(FSGLogoButton);
        this.CheckReferenceSet(AlmenexLogoButton);
        this.CheckReferenceSet(RestartCareerButton);
        this.CheckReferenceSet(SendingLogsText);
        this.CheckReferenceSet(CloseCSBackgroundButton);
        this.CheckReferenceSet(CustomerSupportBackgroundScreen);
        this.CheckReferenceSet(CustomerSupportSendLogsScreen);
        this.CheckReferenceSet(CustomerSupportOnSuccessBackground);
        this.CheckReferenceSet(CustomerSupportOnErrorBackground);
        this.CheckReferenceSet(CustomerSupportReasonDropdown);
        this.CheckReferenceSet(CustomerSupportFeatureDropdown);
        this.CheckReferenceSet(CustomerSupportCommentsField);
        this.CheckReferenceSet(CustomerSupportEmailField);
        this.CheckReferenceSet(CustomerSupportSubmitButton);
        this.CheckReferenceSet(CustomerSupportQuitButton);
        this.CheckReferenceSet(CreditsGameObject);
        this.CheckReferenceSet(CreditsCloseButton);
        this.CheckReferenceSet(FailedSendCloseButton);
        this.CheckReferenceSet(SuccessSendCloseButton);

        // The range is fixed in code at 0 to 100, and the labels print the raw slider value on
        // that scale, for example "Music: 75".
        SFXVolumeSlider.minValue = 0;
        MusicVolumeSlider.minValue = 0;
        SFXVolumeSlider.maxValue = 100;
        MusicVolumeSlider.maxValue = 100;
    }

    private void OnEnable()
    {
        // Every listener added here is removed in OnDisable, so disabling and re-enabling the
        // screen does not stack duplicate handlers that would fire twice per click.
        ApplyButton.onClick.AddListener(OnApplyButtonClick);
        // Clicking the background outside the panel does the same thing as Apply.
        MainBackgroundButton.onClick.AddListener(OnApplyButtonClick);
        FBLoginButton.onClick.AddListener(OnFBLoginButtonClick);
        ChangeNameButton.onClick.AddListener(OnChangeNameButtonClick);
        NotificationToggle.onValueChanged.AddListener(OnNotificationToggleValueChanged);

        SFXVolumeButton.onClick.AddListener(OnSFXButtonClicked);
        MusicVolumeButton.onClick.AddListener(OnMusicVolumeButtonClicked);
        SFXVolumeSlider.onValueChanged.AddListener(OnSFXVolumeSliderChanged);
        MusicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeSliderChanged);
        CreditsButton.onClick.AddListener(OnCreditsButtonClicked);
        FSGLogoButton.onClick.AddListener(OnFSGLogoButtonClicked);
        SendLogsButton.onClick.AddListener(OnSendLogsButtonClicked);
        AlmenexLogoButton.onClick.AddListener(OnAlmenexLogoButtonClicked);
        CreditsCloseButton.onClick.AddListener(OnCreditsCloseButtonClicked);
        RestartCareerButton.onClick.AddListener(OnRestartCareerButtonClicked);
        FailedSendCloseButton.onClick.AddListener(OnCustomerSupportQuitClicked);
        SuccessSendCloseButton.onClick.AddListener(OnCustomerSupportQuitClicked);
        CustomerSupportQuitButton.onClick.AddListener(OnCustomerSupportQuitClicked);
        CustomerSupportSubmitButton.onClick.AddListener(OnCustomerSupportSubmitClicked);
        CloseCSBackgroundButton.onClick.AddListener(OnCustomerSupportQuitClicked);
        
        CustomerSupportReasonDropdown.onValueChanged.AddListener(OnSupportReasonValueChanged);
        CustomerSupportFeatureDropdown.onValueChanged.AddListener(OnFeatureReasonValueChanged);
    }

    private void OnDisable()
    {
        // This must mirror OnEnable exactly, because a listener left out here would be registered
        // again on the next enable.
        ApplyButton.onClick.RemoveListener(OnApplyButtonClick);
        MainBackgroundButton.onClick.RemoveListener(OnApplyButtonClick);
        FBLoginButton.onClick.RemoveListener(OnFBLoginButtonClick);
        ChangeNameButton.onClick.RemoveListener(OnChangeNameButtonClick);
        NotificationToggle.onValueChanged.RemoveListener(OnNotificationToggleValueChanged);
        SFXVolumeButton.onClick.RemoveListener(OnSFXButtonClicked);
        MusicVolumeButton.onClick.RemoveListener(OnMusicVolumeButtonClicked);
        SFXVolumeSlider.onValueChanged.RemoveListener(OnSFXVolumeSliderChanged);
        MusicVolumeSlider.onValueChanged.RemoveListener(OnMusicVolumeSliderChanged);
        FSGLogoButton.onClick.RemoveListener(OnFSGLogoButtonClicked);
        CreditsButton.onClick.RemoveListener(OnCreditsButtonClicked);
        SendLogsButton.onClick.RemoveListener(OnSendLogsButtonClicked);
        AlmenexLogoButton.onClick.RemoveListener(OnAlmenexLogoButtonClicked);
        CreditsCloseButton.onClick.RemoveListener(OnCreditsCloseButtonClicked);
        RestartCareerButton.onClick.RemoveListener(OnRestartCareerButtonClicked);
        FailedSendCloseButton.onClick.RemoveListener(OnCustomerSupportQuitClicked);
        SuccessSendCloseButton.onClick.RemoveListener(OnCustomerSupportQuitClicked);
        CustomerSupportQuitButton.onClick.RemoveListener(OnCustomerSupportQuitClicked);
        CustomerSupportSubmitButton.onClick.RemoveListener(OnCustomerSupportSubmitClicked);
        CloseCSBackgroundButton.onClick.RemoveListener(OnCustomerSupportQuitClicked);
        CustomerSupportReasonDropdown.onValueChanged.RemoveListener(OnSupportReasonValueChanged);
        CustomerSupportFeatureDropdown.onValueChanged.RemoveListener(OnFeatureReasonValueChanged);
    }

    public void Show(bool state)
    {
        // Repeated calls with the same state do nothing, so the refresh and reset below run once
        // per real show or hide.
        if (IsShowing == state)
            return;

        IsShowing = state;
        // The support form is reset and closed on both showing and hiding, so a half-filled form
        // or a result panel never carries over to the next visit.
        ShowCustomerSupport(false);

        // Controls are loaded from stored values only when showing, and hiding leaves them as they
        // are.
        if (IsShowing)
            RefreshVisuals();

        MainBackgroundButton.gameObject.SetActive(state);
        GameConstants.ScaleTransfromIfIphoneX(BlueBgGo.gameObject);
        GameConstants.ScaleTransfromIfIphoneX(CreditsGameObject.gameObject);
    }

    private void OnApplyButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void OnChangeNameButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.NameEntry);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnFBLoginButtonClick()
    {
        // The live SDK state decides whether this click logs out or links, not the button label.
        if (FB.IsLoggedIn)
        {
            FBLoginButtonText.text = string.Format("Logging out...");
            FSGSingleton<FacebookManager>.Instance.Logout();
        }
        else
        {
            FBLoginButtonText.text = string.Format("Logging in...");
            // The first callback runs on a successful link and sends a Success analytics event.
            // The second receives an FSGErrorCode.
            FSGSingleton<FacebookManager>.Instance.LinkPFWithFB(
                () =>
                {
                    FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(
                        AnalyticsConstants.OnLinkFacebook,
                        new Dictionary<string, object>
                        {
                            {AnalyticsConstants.State, AnalyticsConstants.FacebookLinkAnalyticsStates.Success.ToString()}
                        }
                    );
                    FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.success);
                },
                (error) =>
                {
                    FSGDebug.LogFormat("Error : {0}", error.Description());
                    // An account already claimed by another player opens the LinkError screen and
                    // sets the Facebook manager's state to LinkPFWithFB. Any other error only
                    // plays the error sound.
                    if (error == FSGErrorCode.PF_FBAccountAlreadyClaimed)
                    {
                        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.LinkError);
                        FSGSingleton<FacebookManager>.Instance.State = FacebookManager.FBState.LinkPFWithFB;
                    }
                    else
                        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
                }
            );
        }

        // The button stays locked for 10 seconds, whatever the SDK reports. After that,
        // RefreshVisuals unlocks it and resets its label from FB.IsLoggedIn, which replaces the
        // "Logging in/out..." text, and the success sound plays.
        FBLoginButton.interactable = false;
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        Timing.RunCoroutine(
            WaitThen(
                10f,
                () =>
                {
                    RefreshVisuals();
                    FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.success);
                }
            )
        );
    }

    private void OnMusicVolumeSliderChanged(float value)
    {
        // The slider already holds the new value, so the label is refreshed from it before the
        // value is saved.
        RefreshMusicVolumeSliderVisuals();
        FSGSingleton<PlayerPreferencesManager>.Instance.SetMusicVolume(value);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
    }

    private void OnMusicVolumeButtonClicked()
    {
        // The next value is computed from the stored volume, not the slider. Assigning the slider
        // value fires OnMusicVolumeSliderChanged when the value changes, and that handler saves it
        // and updates the label.
        float lastValue = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.MusicVolume;
        MusicVolumeSlider.value = lastValue.GetNextValue(MusicVolumeSlider.maxValue);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnSFXVolumeSliderChanged(float value)
    {
        RefreshSFXVolumeSliderVisuals();
        FSGSingleton<PlayerPreferencesManager>.Instance.SetSFXVolume(value);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
    }

    private void OnSFXButtonClicked()
    {
        // Works like the music button and relies on OnSFXVolumeSliderChanged to save the value.
        float lastValue = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.SFXVolume;
        SFXVolumeSlider.value = lastValue.GetNextValue(SFXVolumeSlider.maxValue);            
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnCreditsButtonClicked()
    {
        // The credits panel is a plain object toggle, and OnCreditsCloseButtonClicked hides it
        // again.
        CreditsGameObject.SetActive(true);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AccessCredits, null);
    }

    private void OnCreditsCloseButtonClicked()
    {
        CreditsGameObject.SetActive(false);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void OnSendLogsButtonClicked()
    {
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        ShowCustomerSupport(true);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AccessContactCS, null);
    }

    private void ToggleSendLogsButton(bool showSend)
    {
        // Exactly one of the two objects is visible: true shows the Submit button, and false shows
        // the "sending" text.
        SendingLogsText.gameObject.SetActive(!showSend);
        CustomerSupportSubmitButton.gameObject.SetActive(showSend);
    }

    /// <summary>
    /// A Timing coroutine, so the submission can wait 1.5 seconds without blocking the frame.
    /// </summary>
    private IEnumerator<float> OnCustomerSupportSubmitClickedRoutine()
    {
        ToggleSendLogsButton(false);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);

        // Both buttons are locked here. The callbacks re-enable Quit, but Submit stays locked
        // until ShowCustomerSupport(true) opens the form again.
        CustomerSupportSubmitButton.interactable = false;
        CustomerSupportQuitButton.interactable = false;
        // The fields are read as Submit is pressed, before the 1.5 second wait, so closing the form
        // during the wait (which clears it) does not change the report.
        string deviceName = FSGSingleton<ApplicationManager>.Instance.DeviceName;
        // Only null or empty input becomes "None". Whitespace-only input passes the check and is
        // trimmed to an empty string.
        string email = string.IsNullOrEmpty(CustomerSupportEmailField.text) ?  "None" : CustomerSupportEmailField.text.Trim();
        string comments = string.IsNullOrEmpty(CustomerSupportCommentsField.text) ? "None" : CustomerSupportCommentsField.text.Trim();
        
        // The player ID and name come from stored settings, not from the live PlayFab manager.
        LogsServiceSubmissionRequest request = new LogsServiceSubmissionRequest
        {
            projectCode = "SC", 
            serviceURL = "http://203.0.113.10:7777/FSPostService.svc/FSPost/requestlogssubmission", 
            playerId = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayFabId, 
            playerDisplayName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName, 
            body = string.Format("Contact Email:{0}{1}{0}{0}Comment:{0}'{2}'", System.Environment.NewLine,email, comments),
            subject = string.Format("[DT-SC Logs - v{0}] - '{1}' '{2} - {3}'", Application.version, deviceName, CustomerSupportReasonDropdown.options[CustomerSupportReasonDropdown.value].text, CustomerSupportFeatureDropdown.options[CustomerSupportFeatureDropdown.value].text)
        };

        // The request is built before this pause, and the "sending" text stays on screen while it
        // lasts.
        yield return Timing.WaitForSeconds(1.5f);

        FSGDebugManager.Instance.SendLogs(request,
            (response) =>
            {
                // On success, the form is swapped for the success panel and Quit is unlocked so
                // the player can dismiss it.
                CustomerSupportSendLogsScreen.SetActive(false);
                CustomerSupportQuitButton.interactable = true;
                CustomerSupportOnSuccessBackground.SetActive(true);
                CustomerSupportSendLogsScreen.SetActive(false);
                // The Send Logs button on the main panel is locked for 15 seconds after a
                // successful send, which limits repeat submissions.
                SendLogsButton.interactable = false;
                Timing.RunCoroutine(WaitThen(15f, () => { SendLogsButton.interactable = true; }));

                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.success);
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.ContactCS, new Dictionary<string, object>() { { AnalyticsConstants.State, AnalyticsConstants.Success } });
            },
            (errorString) =>
            {
                // On failure, the Send Logs button is left usable, so the player can close the
                // error panel and try again at once.
                CustomerSupportSendLogsScreen.SetActive(false);
                CustomerSupportQuitButton.interactable = true;
                CustomerSupportOnErrorBackground.SetActive(true);
                CustomerSupportSendLogsScreen.SetActive(false);
                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);

                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.ContactCS, new Dictionary<string, object>() { { AnalyticsConstants.State, AnalyticsConstants.Failed } });
            }
        );
    }

    private void OnCustomerSupportSubmitClicked()
    {
        // The routine yields float, so it is run through Timing rather than Unity's
        // StartCoroutine.
        Timing.RunCoroutine(OnCustomerSupportSubmitClickedRoutine());
    }

    private void OnCustomerSupportQuitClicked()
    {
        ShowCustomerSupport(false);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void OnNotificationToggleValueChanged(bool state)
    {
        // The manager's flag holds the setting, and RefreshVisuals reads it back into the toggle
        // the next time the screen is shown.
        FSGSingleton<LocalNotificationManager>.Instance.LocalNotificationsEnabled = state;
        FSGSingleton<AudioManager>.Instance.PlaySound(state ? SoundNames.success : SoundNames.close);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.ChangedNotificationsState, 
                                                              new Dictionary<string, object>() { { AnalyticsConstants.State, state ? AnalyticsConstants.On : AnalyticsConstants.Off } });
    }

    private void OnRestartCareerButtonClicked()
    {
        // Only opens the confirmation screen, and that screen does any resetting.
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.ResetCareerModeScreen);
    }

    private void RefreshVisuals()
    {
        ChangeNameButton.interactable = true;
        // Each refresh reads live values, so it also serves as the restore step after the Facebook
        // wait.
        PlayFabID.text = string.Format("ID: {0}", FSGSingleton<PlayFabManager>.Instance.PFID);
        // The picture is copied from the home screen's profile button sprite, so this screen shows
        // whatever that button currently shows.
        ProfilePictureImage.sprite = FSGSingleton<UIManager>.Instance.HomeScreenUIInstance.ProfilePictureButton.image.sprite;
        // Appends the first character of ENVIRONMENT, so version "1.4.0" with ENVIRONMENT "Dev"
        // gives "V 1.4.0D". ENVIRONMENT must be at least one character long for Substring to
        // succeed.
        AppVersionText.text = string.Format("V {0}{1}", Application.version, GameConstants.ENVIRONMENT.Substring(0, 1));
        // The slider is loaded with SilentValueChange, and then its label and icon are refreshed
        // explicitly, because those refresh methods read the slider's current value.
        SFXVolumeSlider.SilentValueChange(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.SFXVolume);
        RefreshSFXVolumeSliderVisuals();
        MusicVolumeSlider.SilentValueChange(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.MusicVolume);
        RefreshMusicVolumeSliderVisuals();
        PlayerNameText.text = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        // Unlocks the Facebook button after the 10-second wait in OnFBLoginButtonClick.
        FBLoginButton.interactable = true;
        bool isLoggedIn = FB.IsLoggedIn;
        FBLoginButtonText.text = string.Format("{0}", isLoggedIn ? "Log out of Facebook" : "Log in to Facebook");
        NotificationToggle.isOn = FSGSingleton<LocalNotificationManager>.Instance.LocalNotificationsEnabled;
    }

    /// <summary>
    /// Runs the callback once after waitTime seconds of Timing time. It is used for the Facebook
    /// unlock (10 s) and the Send Logs unlock (15 s).
    /// </summary>
    private IEnumerator<float> WaitThen(float waitTime, System.Action callback)
    {
        yield return Timing.WaitForSeconds(waitTime);
        callback();
    }

    public void ShowCustomerSupport(bool state)
    {
        // Reset runs first in both directions, clearing the dropdowns, the comments and the result
        // panels before the form's visibility is set.
        ResetCustomerSupport();
        CustomerSupportSendLogsScreen.SetActive(state);
        if (state)
        {
            // Reset has just hidden the background, so it comes back only when opening. Submit
            // becomes clickable again here after a previous send locked it.
            CustomerSupportBackgroundScreen.SetActive(true);
            CustomerSupportSubmitButton.interactable = true;
        }
    }
    private void OnFeatureReasonValueChanged(int optionIndex)
    {
        // Changing a dropdown only plays a sound, because the selection is read at submit time.
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnSupportReasonValueChanged(int optionIndex)
    {
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void ResetCustomerSupport()
    {
        ToggleSendLogsButton(true);
        // Index 0 is the default option in each dropdown, and this is also what the subject uses
        // if the player never changes it.
        CustomerSupportReasonDropdown.value = 0;
        CustomerSupportFeatureDropdown.value = 0;
        CustomerSupportCommentsField.text = string.Empty;
        // All three overlays are hidden here, so only the send-logs screen's own active state, set
        // by the caller, decides what is visible.
        CustomerSupportBackgroundScreen.SetActive(false);
        CustomerSupportOnErrorBackground.SetActive(false);
        CustomerSupportOnSuccessBackground.SetActive(false);
    }

    private void OnFSGLogoButtonClicked()
    {
        // Opens a fixed page in the in-app browser and records the click in analytics. The next
        // handler does the same for the other logo.
        InAppBrowser.OpenURL("http://www.studio-site.example/");
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CLICKED_FSG_LOGO, null);
    }

    private void OnAlmenexLogoButtonClicked()
    {
        InAppBrowser.OpenURL("http://www.partner-site.example/");
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CLICKED_ALMENEX_LOGO, null);
    }

    private void RefreshSFXVolumeSliderVisuals()
    {
        SFXVolumeSliderText.text = string.Format("SFX: <color=#e9a70c>{0}</color>", SFXVolumeSlider.value);
        // A value of exactly 0 shows the "off" sprite, and any value above it, for example 1,
        // shows the "on" sprite.
        SFXVolumeButton.image.sprite = SFXVolumeSlider.value > 0 ? MusicOnSprite : MusicOffSprite;      
    }

    private void RefreshMusicVolumeSliderVisuals()
    {
        MusicVolumeSliderText.text = string.Format("Music: <color=#e9a70c>{0}</color>", MusicVolumeSlider.value);
        MusicVolumeButton.image.sprite = MusicVolumeSlider.value > 0 ? MusicOnSprite : MusicOffSprite;
    }
}
