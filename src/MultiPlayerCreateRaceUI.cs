/*
 * Screen where the player sets up and creates a multiplayer race. The player picks a car, a track
 * and a time of day from toggle groups, sets the laps with a slider, and can mark the race as
 * private. Awake collects the toggles and sets the slider range, and OnEnable and OnDisable add
 * and remove the same listeners. Show reloads the saved lap count and refreshes the images. A
 * private name and password come in through SetNamePassword. OnCreateRoomButtonClicked reads the
 * active toggle of each group and the saved lap count, asks PhotonManager to create the room, and
 * moves to the waiting screen.
 */
using System.Collections.Generic;
using System.Linq;
using FSG.MobileFramework.Analytics;
using FSG.Util.Helpers;
using FSG.Util.MonoBehaviourSingletons;
using static GameConstants;
using UnityEngine;
using UnityEngine.UI;
using MonobehaviourHelpers = FSG.Util.Helpers.MonobehaviourHelpers;

public class MultiPlayerCreateRaceUI : UIScreen
{
    [Header("Other")] public Button CreateRoomButton;

    /// <summary>
    /// Filled in Awake from the children of TrackToggleGroup. It is not serialized, so the Header
    /// attribute does not show it in the Inspector.
    /// </summary>
    [Header("Track selection")] private Toggle[] _trackToggles;

    public ToggleGroup TrackToggleGroup;

    [Header("Car selection")] public Toggle MidgetCarToggle;
    public Toggle WingedCarToggle;
    public Toggle NonWingedCarToggle;

    public ToggleGroup CarToggleGroup;

    public Image MidgetCarVisualImage;
    public Image WingedCarVisualImage;
    public Image NonWingedCarVisualImage;

    [Header("Laps Settings")] public Slider LapsSlider;

    public Text NumberOfLapsText;

    [Header("Time of day selection")] private Toggle[] _timeOfDayToggles;

    public ToggleGroup TimeOfDayToggleGroup;

    [Header("Private Race")] public Text PrivateRaceText;

    public Sprite ToggleOnSprite;
    public Sprite ToggleOffSprite;
    public Toggle PrivateRaceToggle;
    public Image PrivateRaceToggleImage;

    /// <summary>
    /// An empty or null name makes OnCreateRoomButtonClicked report the race as public. Both values
    /// are cleared when the private toggle is turned off.
    /// </summary>
    private string _privateRaceName;
    private string _privateRacePassword;

    private string _highlightColor = "#e9a70c";

    private const int MIN_PLAYERS = 2;
    private const int MAX_PLAYERS = 21;

    #region Monobehavior Methods

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, CreateRoomButton);

        MonobehaviourHelpers.CheckReferenceSet(this, TrackToggleGroup);

        MonobehaviourHelpers.CheckReferenceSet(this, MidgetCarToggle);
        MonobehaviourHelpers.CheckReferenceSet(this, WingedCarToggle);
        MonobehaviourHelpers.CheckReferenceSet(this, NonWingedCarToggle);

        MonobehaviourHelpers.CheckReferenceSet(this, CarToggleGroup);
        MonobehaviourHelpers.CheckReferenceSet(this, TimeOfDayToggleGroup);

        MonobehaviourHelpers.CheckReferenceSet(this, PrivateRaceText);
        MonobehaviourHelpers.CheckReferenceSet(this, PrivateRaceToggle);
        MonobehaviourHelpers.CheckReferenceSet(this, PrivateRaceToggleImage);

        MonobehaviourHelpers.CheckReferenceSet(this, MidgetCarVisualImage);
        MonobehaviourHelpers.CheckReferenceSet(this, WingedCarVisualImage);
        MonobehaviourHelpers.CheckReferenceSet(this, NonWingedCarVisualImage);

        // GetComponentsInChildren without an argument skips inactive objects. Toggles that are
        // inactive when Awake runs are never collected, so they get no listeners.
        _trackToggles = TrackToggleGroup.GetComponentsInChildren<Toggle>();
        _timeOfDayToggles = TimeOfDayToggleGroup.GetComponentsInChildren<Toggle>();

        MonobehaviourHelpers.CheckReferenceSet(this, LapsSlider);
        MonobehaviourHelpers.CheckReferenceSet(this, NumberOfLapsText);

        LapsSlider.minValue = MIN_LAP_VALUE;
        LapsSlider.maxValue = MAX_LAP_VALUE;
    }

    /// <summary>
    /// Each listener added here is removed in OnDisable, so enabling the screen again does not add
    /// a second copy.
    /// </summary>
    private void OnEnable()
    {
        LapsSlider.onValueChanged.AddListener(OnLapsValueChanged);

        MidgetCarToggle.onValueChanged.AddListener(OnCarToggleValueChanged);
        WingedCarToggle.onValueChanged.AddListener(OnCarToggleValueChanged);
        NonWingedCarToggle.onValueChanged.AddListener(OnCarToggleValueChanged);
        CreateRoomButton.onClick.AddListener(OnCreateRoomButtonClicked);
        PrivateRaceToggle.onValueChanged.AddListener(OnPrivateRaceToggleValueChanged);

        foreach (Toggle toggle in _trackToggles)
        {
            toggle.onValueChanged.AddListener(OnTrackSelectionChanged);
        }

        foreach (Toggle toggle in _timeOfDayToggles)
        {
            toggle.onValueChanged.AddListener(OnTimeOfDaySelectionChanged);
        }
    }

    private void OnDisable()
    {
        LapsSlider.onValueChanged.RemoveListener(OnLapsValueChanged);

        CreateRoomButton.onClick.RemoveListener(OnCreateRoomButtonClicked);

        MidgetCarToggle.onValueChanged.RemoveListener(OnCarToggleValueChanged);
        WingedCarToggle.onValueChanged.RemoveListener(OnCarToggleValueChanged);
        NonWingedCarToggle.onValueChanged.RemoveListener(OnCarToggleValueChanged);
        PrivateRaceToggle.onValueChanged.RemoveListener(OnPrivateRaceToggleValueChanged);

        foreach (Toggle toggle in _trackToggles)
        {
            toggle.onValueChanged.RemoveListener(OnTrackSelectionChanged);
        }

        foreach (Toggle toggle in _timeOfDayToggles)
        {
            toggle.onValueChanged.RemoveListener(OnTimeOfDaySelectionChanged);
        }
    }

    #endregion

    #region Public Methods

    public void Show(bool state)
    {
        // Repeating the current state does nothing, so the refreshes below run only when the state
        // actually changes.
        if (state == IsShowing) return;
        IsShowing = state;

        // Runs on hide as well as show, so the private-race label follows the stored password
        // either way.
        RefreshPrivateRaceToggleState();

        MainBackgroundButton.gameObject.SetActive(state);

        if (state)
        {
            // Preferences May be a little bit outdated. Refresh it here once
            SliderHelpers.SilentValueChange(LapsSlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastLapsCount);
            RefreshLapsSliderText();

            // Passing false refreshes the three car images from the toggles without playing the
            // tab sound.
            OnCarToggleValueChanged(false);
            
            GameConstants.ScaleTransfromIfIphoneX(gameObject);
            
            FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TopTitleImage.sprite =
                FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TitleCreateRaceSprite;
        }
    }

    public void SetNamePassword(string name, string password)
    {
        _privateRaceName = name;
        _privateRacePassword = password;

        RefreshPrivateRaceToggleState();
    }

    #endregion

    #region Private Methods

    private void OnLapsValueChanged(float lapsValue)
    {
        // Snaps to a multiple of 5 inside the lap range. For example, 17 / 5 = 3.4 rounds to 3,
        // giving 15, and 18 gives 20. RoundToInt sends .5 to the even integer, so 12.5 / 5 = 2.5
        // gives 10.
        var roundedValue = Mathf.Clamp(Mathf.RoundToInt(lapsValue/5f) * 5, MIN_LAP_VALUE, MAX_LAP_VALUE);

        // This runs before the slider is snapped. When the rounded value differs, setting
        // LapsSlider.value raises onValueChanged again, and that second call rewrites the text
        // with the rounded value.
        RefreshLapsSliderText();

        LapsSlider.value = roundedValue;
        // OnCreateRoomButtonClicked takes its laps from the preferences, not from the slider.
        FSGSingleton<PlayerPreferencesManager>.Instance.SetNumberOfLaps(roundedValue);

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
    }

    private void RefreshLapsSliderText()
    {
        NumberOfLapsText.text = string.Format("Laps: <color={0}>{1}</color>", _highlightColor, LapsSlider.value);
    }

    private void OnCarToggleValueChanged(bool state)
    {
        // Each image uses its own toggle's isOn. Switching cars fires this once for the toggle
        // turned off and once for the toggle turned on, and only the second call plays the sound.
        MidgetCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(CarTypes.MidgetCar, MidgetCarToggle.isOn);
        WingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(CarTypes.WingedCar, WingedCarToggle.isOn);
        NonWingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(CarTypes.NonWingedCar, NonWingedCarToggle.isOn);

        if (state)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
    }

    private void OnCreateRoomButtonClicked()
    {
        // Without a private race name, the race is public
        var isPublicRace = string.IsNullOrEmpty(_privateRaceName);

        // Create the race
        var car = CarToggleGroup.ActiveToggles().ToList()[0].GetComponent<CarTag>().Car;
        // Like the car line above, this takes the first active toggle. Each group must have a
        // toggle on that carries the tag component, or indexing [0] throws
        // ArgumentOutOfRangeException.
        var track = TrackToggleGroup.ActiveToggles().ToList()[0].GetComponent<TrackTag>().Track;

        var time = TimeOfDayToggleGroup.ActiveToggles().ToList()[0].GetComponent<TimeTag>().Time;
        int laps = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastLapsCount;

        // The room size is always the fixed multiplayer default; the player cannot choose it.
        const byte maxPlayers = MULTIPLAYER_DEFAULT_PLAYER_COUNT;

        // For a public race, the name and password passed here are null or empty.
        FSGPunSingleton<PhotonManager>.Instance.CreateRoom(_privateRaceName, _privateRacePassword, track, car, time, laps, maxPlayers);

        // Go to waiting
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerPleaseWait);

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);

        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CreateMpRace, new Dictionary<string, object>()
        {
            {AnalyticsConstants.SelectedLaps, laps},
            {AnalyticsConstants.SelectedTrack, track.Description()},
            {AnalyticsConstants.SelectedCarType, car.Description()},
            {AnalyticsConstants.SelectedTime, time.Description()},
            {AnalyticsConstants.IsPublicOrPrivateRace, isPublicRace ? AnalyticsConstants.PublicRace : AnalyticsConstants.PrivateRace}
        });
    }

    private void OnPrivateRaceToggleValueChanged(bool state)
    {
        if (state)
        {
            // Turning the toggle on only opens the private-race screen. The name and password are
            // stored later through SetNamePassword.
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.PrivateRaceCreation);
        }
        else
        {
            // Clearing both values makes the next room public and resets the label.
            _privateRaceName = string.Empty;
            _privateRacePassword = string.Empty;

            RefreshPrivateRaceToggleState();
        }
        
        FSGSingleton<AudioManager>.Instance.PlaySound(state ? SoundNames.click : SoundNames.back);
    }

    private void RefreshPrivateRaceToggleState()
    {
        // Setting isOn on the next line raises onValueChanged when the value changes, so
        // OnPrivateRaceToggleValueChanged can run again from here.
        PrivateRaceToggleImage.sprite = PrivateRaceToggle.isOn ? ToggleOnSprite : ToggleOffSprite;

        // The toggle ends up on only when the stored password is non-empty.
        PrivateRaceToggle.isOn = !string.IsNullOrEmpty(_privateRacePassword) && !string.IsNullOrEmpty(_privateRacePassword);

        PrivateRaceText.color = Color.white;
        // With name Fun and password 123, the label reads the highlighted "Fun - [123]".
        PrivateRaceText.text = PrivateRaceToggle.isOn
            ? string.Format("<color={0}>{1}</color> - [{2}]", _highlightColor, _privateRaceName, _privateRacePassword)
            : "Private race off";
    }

    private void OnTrackSelectionChanged(bool state)
    {
        // Within a toggle group, a switch fires off and then on, so this check plays a single
        // sound.
        if (state)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
    }

    private void OnTimeOfDaySelectionChanged(bool state)
    {
        // Checked in the same way as OnTrackSelectionChanged, so a time-of-day switch plays one
        // sound.
        if (state)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
    }

    #endregion
}
