/*
 * Lets the logged-in player choose a new display name, checks each edit, and then submits the name
 * through PlayFabManager. Show fills the input from saved preferences and sets the starting state
 * from the login status. OnDriverNameChange reruns the checks on every edit and stores the result
 * in _nameState, which Update reads each frame to enable or disable Apply. Apply either closes at
 * once when the name is unchanged, or sends the name and waits for OnNameChangeCallback, which
 * reuses the close path on success. Listeners are added in OnEnable and removed in OnDisable, so
 * each handler is attached once per enable.
 */
using System.Text.RegularExpressions;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class handles all functionality in the NameEntryUIScreen.
/// </summary>
public class NameEntryUI : UIScreen
{
    #region Private Constants
    /// <summary>
    /// Both bounds apply to the trimmed name. For example, 'ab cd' (5 characters) meets the
    /// minimum, while '  abc ' trims to 3 characters and fails.
    /// </summary>
    private const int MIN_PLAYER_NAME_LENGTH = 5;
    private const int MAX_PLAYER_NAME_LENGTH = 25;
    #endregion

    #region UI Variables

    public Button CloseButton;
    public Button ApplyButton;

    public Image ProfilePictureImage;
    public GameObject BlueBgGameObject;

    public Text PlayerNameFeedbackText;
    public InputField DriverNameInputField;

    #endregion
    #region Member Variables
    /// <summary>
    /// Result of the latest check. Update enables Apply only while this is Valid, and
    /// OnCloseButtonClick reports the failure states to analytics.
    /// </summary>
    private NameState _nameState;
    
    /// <summary>
    /// Last accepted name after trimming, and the value written back into the field when an edit
    /// containing a disallowed character is rejected.
    /// </summary>
    private string _currentPlayerName;

    private enum NameState
    {
        Valid,
        Processing,
        NotLoggedIn,
        TooLong,
        TooShort,
        Inappropriate
    }
    #endregion

    #region Monobehaviour Callbacks
    private void Awake()
    {
        this.CheckReferenceSet(CloseButton);
        this.CheckReferenceSet(ApplyButton);
        this.CheckReferenceSet(BlueBgGameObject);
        this.CheckReferenceSet(ProfilePictureImage);
        this.CheckReferenceSet(DriverNameInputField);
        this.CheckReferenceSet(PlayerNameFeedbackText);
    }

    private void OnEnable()
    {
        CloseButton.onClick.AddListener(OnCloseButtonClick);
        MainBackgroundButton.onClick.AddListener(OnCloseButtonClick);

        ApplyButton.onClick.AddListener(OnApplyButtonClick);
        DriverNameInputField.onValueChanged.AddListener(OnDriverNameChange);
    }

    /// <summary>
    /// Runs every frame while the screen is showing. Apply therefore follows _nameState without
    /// each check touching the button, and the profile picture mirrors the home screen's current
    /// sprite.
    /// </summary>
    private void Update()
    {
        if (IsShowing)
        {
            ApplyButton.interactable = _nameState == NameState.Valid;
            ProfilePictureImage.sprite = FSGSingleton<UIManager>.Instance.HomeScreenUIInstance.ProfilePictureButton.image.sprite;
        }
    }

    private void OnDisable()
    {
        CloseButton.onClick.RemoveListener(OnCloseButtonClick);
        ApplyButton.onClick.RemoveListener(OnApplyButtonClick);
        MainBackgroundButton.onClick.RemoveListener(OnCloseButtonClick);
        DriverNameInputField.onValueChanged.RemoveListener(OnDriverNameChange);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Repeat calls with the same state are ignored. Setting the field text may fire
    /// OnDriverNameChange for the saved name, but the last line then resets the state from login
    /// status alone, so a saved name starts Valid whenever the client is logged in.
    /// </summary>
    public void Show(bool state)
    {
        if (IsShowing == state)
        {
            return;
        }

        IsShowing = state;
        
        MainBackgroundButton.gameObject.SetActive(state);

        // This will stop the iPhoneX UI offset from messing with the inputfield
        GameConstants.ScaleTransfromIfIphoneX(BlueBgGameObject);

        // Show the current name of the player
        _currentPlayerName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        DriverNameInputField.text = _currentPlayerName;
        DriverNameInputField.ActivateInputField();
        // Editing is blocked when the client is not logged in, which keeps _nameState at
        // NotLoggedIn and Apply disabled.
        DriverNameInputField.interactable = PlayFab.PlayFabClientAPI.IsClientLoggedIn();
        PlayerNameFeedbackText.text = PlayFab.PlayFabClientAPI.IsClientLoggedIn() ? string.Empty : "Need to login before changing name.";
        _nameState = PlayFab.PlayFabClientAPI.IsClientLoggedIn() ? NameState.Valid : NameState.NotLoggedIn;
    }
    #endregion

    #region Event Methods
    /// <summary>
    /// Checks run in this order: character filter, trim, length, bad-word filter, then a match
    /// against every registered driver's real name. The first failure sets the feedback text and
    /// the state, then returns.
    /// </summary>
    private void OnDriverNameChange(string newDriverName)
    {
        // Matches any character that is not an ASCII letter, digit or whitespace. A name such as
        // 'Bob!' is rejected by writing the last accepted name back into the field, which leaves
        // _nameState unchanged.
        Regex rgx = new Regex("[^a-zA-Z0-9\\s]");

        if (rgx.IsMatch(newDriverName))
        {
            DriverNameInputField.text = _currentPlayerName;
            return;
        }

        // Marks the check as in progress so Apply stays disabled until a final state is set below.
        _nameState = NameState.Processing;

        _currentPlayerName = newDriverName.Trim();

        PlayerNameFeedbackText.text = string.Empty;

        bool tooShort = _currentPlayerName.Length < MIN_PLAYER_NAME_LENGTH;
        if (tooShort)
        {
            PlayerNameFeedbackText.text = "Name too short";
            _nameState = NameState.TooShort;
            return;
        }

        bool tooLong = _currentPlayerName.Length > MAX_PLAYER_NAME_LENGTH;
        if (tooLong)
        {
            PlayerNameFeedbackText.text = "Name is too long";
            _nameState = NameState.TooLong;
            return;
        }

        // Exact, case-sensitive equality with any registered driver's RealName also counts as
        // inappropriate. For example, 'Racer' is rejected if a driver has that RealName, but
        // 'racer' is not.
        bool isAppropriate = !Crosstales.BWF.BWFManager.Contains(_currentPlayerName, Crosstales.BWF.Model.ManagerMask.BadWord);
        if(isAppropriate)
        {
            // check against all entered
            foreach(FSGDriver driver in FSGSingleton<ApplicationManager>.Instance.RegisteredDrivers)
            {
                if(string.Equals(driver.RealName, _currentPlayerName))
                {
                    isAppropriate = false;
                    break;
                }
            }
        }

        if (!isAppropriate)
        {
            PlayerNameFeedbackText.text = "Name not appropriate";
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
            _nameState = NameState.Inappropriate;
            return;
        }

        _nameState = NameState.Valid;
    }

    /// <summary>
    /// Does nothing when the client is not logged in. An unchanged name skips the server call and
    /// goes straight through the success callback; otherwise the result arrives later in
    /// OnNameChangeCallback.
    /// </summary>
    private void OnApplyButtonClick()
    {
        if (PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            if (string.Equals(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName, _currentPlayerName))
            {
                // Same name, lets move on.
                OnNameChangeCallback(GameConstants.SUCCESS_KEY);
            }
            else
            {
                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
                PlayerNameFeedbackText.text = "Updating player name...";
                FSGSingleton<PlayFabManager>.Instance.SetPlayerDisplayName(_currentPlayerName, OnNameChangeCallback);
            }
        }
    }

    /// <summary>
    /// Shared by the close button, the background button and the success path. Only the
    /// Inappropriate, TooShort and TooLong states send an analytics event; other states close
    /// without one. The player returns to the home screen if that was the previous screen, and
    /// otherwise to app settings.
    /// </summary>
    private void OnCloseButtonClick()
    {
        // When not logged in, this only logs a warning and the screen still closes.
        if (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            FSG.Log.FSGDebug.LogWarningFormat("Not registering name change as player is not logged in.");
        }

        switch (_nameState)
        {
            case NameState.Inappropriate:
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnNameChangeResult, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { AnalyticsConstants.State, AnalyticsConstants.NameChangeStates.BadWord.ToString() }
                }
                );
                break;
            case NameState.TooShort:
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnNameChangeResult, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { AnalyticsConstants.State, AnalyticsConstants.NameChangeStates.TooShort.ToString() }
                }
                );
                break;
            case NameState.TooLong:
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnNameChangeResult, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { AnalyticsConstants.State, AnalyticsConstants.NameChangeStates.TooLong.ToString() }
                }
                );
                break;
        }

        if (FSGSingleton<UIManager>.Instance.PreviousUIScreen == UIManager.UIScreen.HomeScreen)
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
        }
        else
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.AppSettingsScreen);
        }

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    /// <summary>
    /// Receives either GameConstants.SUCCESS_KEY or an error message. On success the screen closes
    /// first and then the feedback text is cleared. On failure the screen stays open, and any
    /// message containing 'not available' in any letter case, such as 'Name Not Available', gets
    /// the retry hint.
    /// </summary>
    private void OnNameChangeCallback(string resultMessage)
    {
        if (resultMessage.Equals(GameConstants.SUCCESS_KEY))
        {
            OnCloseButtonClick();
            PlayerNameFeedbackText.text = string.Empty;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.success);
            FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnNameChangeResult, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { AnalyticsConstants.State, AnalyticsConstants.NameChangeStates.Success.ToString() }
                }
                );
        }
        else
        {
            if (resultMessage.ToLower().Contains("not available"))
            {
                PlayerNameFeedbackText.text = "Name not available. Try another one.";
            }
            else
            {
                PlayerNameFeedbackText.text = "Failed upating player name";
            }
            FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnNameChangeResult, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { AnalyticsConstants.State, AnalyticsConstants.NameChangeStates.PFFailed.ToString() }
                }
                );
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        }
    }

    #endregion
}
