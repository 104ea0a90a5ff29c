/*
 * Shows the player's saved race setup on a main-menu screen and lets them change it or start a
 * race. Show refreshes every label and sprite from PlayerPreferencesManager each time visibility
 * changes. The buttons open the car, track and race options screens, or start the race. For
 * keyboard play, SetFocus(true) makes this screen InputManager's active handler, and arrow
 * commands move the selection around a fixed layout. Car sits on the left, Track in the middle,
 * Race Settings on the right and Start below them. Down from Start or Escape hands focus to the
 * bottom bar.
 */
using UnityEngine;
using UnityEngine.UI;

using FSG.Util.Helpers;


public class HotLapsUI : UIScreen, InputManager.IInputHandler
{
    //Public Members
    public Button StartRaceButton;
    public Text StartRaceButtonText;
    public RectTransform HotLapsRectTransform;

    [Header("Car Selection Area")]
    public Button CarSelectionButton;

    [Header("Track Area")]
    public Image PreferredTrackImage;
    public Image PreferredRaceTimeImage;
    public Image PreferredRaceTimeImage2;

    public Button TrackSelectionButton;

    [Header("Race Options Area")]
    public Text PlayerNameText;

    public Text PreferredInputModeText;
    public Image PreferredInputModeImage;

    public Button RaceSettingsSelectionButton;

    public Text PreferredInputModeSensitivityText;
    public Text AILevelText;
    public Text AIQuantityText;
    public Text CurrentLapCountText;

    //KB
    private Button _currentlySelectedObject;
    /// <summary>
    /// The backing field is always updated, but the highlight only moves through Select() when
    /// keyboard controls are on.
    /// </summary>
    private Button CurrentlySelectedObject
    {
        get => _currentlySelectedObject;
        set
        {
            _currentlySelectedObject = value;

            if (FSGSingleton<InputManager>.Instance.KeyboardControls)
                _currentlySelectedObject.Select();
        }
    }

    //Lifecycle Methods
    void Awake()
    {
        // Each inspector-assigned reference is passed to CheckReferenceSet here, before OnEnable
        // or Show touch any of them.
        this.CheckReferenceSet(StartRaceButton);
        this.CheckReferenceSet(StartRaceButtonText);
        this.CheckReferenceSet(CarSelectionButton);

        this.CheckReferenceSet(HotLapsRectTransform);
        this.CheckReferenceSet(PreferredTrackImage);
        this.CheckReferenceSet(PreferredRaceTimeImage);
        this.CheckReferenceSet(PreferredRaceTimeImage2);
        this.CheckReferenceSet(TrackSelectionButton);

        this.CheckReferenceSet(PlayerNameText);

        this.CheckReferenceSet(PreferredInputModeText);
        this.CheckReferenceSet(PreferredInputModeImage);

        this.CheckReferenceSet(RaceSettingsSelectionButton);
        this.CheckReferenceSet(PreferredInputModeSensitivityText);
        this.CheckReferenceSet(AILevelText);
        this.CheckReferenceSet(AIQuantityText);
        this.CheckReferenceSet(CurrentLapCountText);
    }

    void Start()
    {
        // Sibling index 0 makes this the first child of the main background button, and Unity UI
        // draws earlier siblings behind later ones.
        transform.SetParent(FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.MainBackgroundButton.transform);
        transform.SetSiblingIndex(0);
    }


    void OnEnable()
    {
        // These listeners are added here and removed in OnDisable, so disabling and re-enabling
        // the object does not stack duplicate click handlers.
        StartRaceButton.onClick.AddListener(OnStartRaceButtonClick);
        CarSelectionButton.onClick.AddListener(OnCarSelectionButtonClick);
        TrackSelectionButton.onClick.AddListener(OnTrackSelectionButtonClick);
        RaceSettingsSelectionButton.onClick.AddListener(OnRaceOptionsButtonClick);
    }

    void OnDisable()
    {
        StartRaceButton.onClick.RemoveListener(OnStartRaceButtonClick);
        CarSelectionButton.onClick.RemoveListener(OnCarSelectionButtonClick);
        TrackSelectionButton.onClick.RemoveListener(OnTrackSelectionButtonClick);
        RaceSettingsSelectionButton.onClick.RemoveListener(OnRaceOptionsButtonClick);
    }

    //IUIScreen Implementation
    public override void Show(bool state)
    {
        // Because of this early return, calling Show(true) on a screen that is already showing
        // does not refresh the visuals.
        if (IsShowing == state)//Check if the screen is not already in our desired state
            return;

        IsShowing = state;

        // Visuals are refreshed on both show and hide, so a later show starts from current
        // preferences.
        RefreshVisuals();

        if (IsShowing)
        {
            GameConstants.ScaleTransfromIfIphoneX(gameObject);

            // offsetMax is the upper-right corner relative to its anchor, so y = -460 puts the top
            // edge 460 units below the top anchor; this runs after the iPhone X scaling.
            Vector2 offsetMax = HotLapsRectTransform.offsetMax;
            offsetMax.y = -460;
            HotLapsRectTransform.offsetMax = offsetMax;
        }
        else
        {
            // Hiding drops the keyboard selection, but showing does not take focus; SetFocus(true)
            // must be called separately.
            SetFocus(false);
        }
    }

    /// <summary>
    /// SetFocus(false) only clears the EventSystem selection: it leaves this as InputManager's
    /// handler and leaves _currentlySelectedObject unchanged.
    /// </summary>
    override public void SetFocus(bool state)
    {
        if (state)
        {
            //KB
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
            CurrentlySelectedObject = StartRaceButton;
        }
        else
        {
            //KB
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }
    }

    //KB
    public void OnInputCommand(InputManager.Command command)
    {
        // Without keyboard controls every command is ignored, so the selection never changes
        // through this path.
        if (!FSGSingleton<InputManager>.Instance.KeyboardControls)
        {
            return;
        }

        if (command == InputManager.Command.Left)
        {
            HandleLeftInput();
        }
        else if (command == InputManager.Command.Right)
        {
            HandleRightInput();
        }
        else if (command == InputManager.Command.Up)
        {
            HandleUpInput();
        }
        else if (command == InputManager.Command.Down)
        {
            HandleDownInput();
        }
        else if (command == InputManager.Command.Submit)
        {
            HandleSubmitInput();
        }
        else if (command == InputManager.Command.Escape)
        {
            HandleEscapeInput();
        }
    }

    //KB
    public GameObject GetSelectedGameObject()
    {
        // Returns null until SetFocus(true) has selected a button for the first time.
        return (CurrentlySelectedObject == null) ? null : CurrentlySelectedObject.gameObject;
    }

    //Events Handling
    void OnCarSelectionButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.CarSelection);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    void OnTrackSelectionButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.TrackSelection);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    void OnRaceOptionsButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.RaceOptionsScreen);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }


    void OnStartRaceButtonClick()
    {
        // The stored AI quantity is read and passed straight back through SetAIQuantity before the
        // race mode is chosen from it.
        int aiQuantity = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIQuantity;
        FSGSingleton<PlayerPreferencesManager>.Instance.SetAIQuantity(aiQuantity);

        // For example, 3 AI gives SinglePlayer and 0 gives HotLaps, matching the button label set
        // in RefreshVisuals.
        GameConstants.RaceType raceMode = aiQuantity > 0 ? GameConstants.RaceType.SinglePlayer : GameConstants.RaceType.HotLaps;
        FSGSingleton<PlayerPreferencesManager>.Instance.SetRaceMode(raceMode);

        // The loading screen is shown before the scene load starts.
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.LoadingScreen);

        FSGSingleton<ApplicationManager>.Instance.LoadSceneToStartRace();

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
    }

    //KB
    void HandleLeftInput()
    {
        // Left from Track or Start goes to Car, and from Race Settings to Track; from Car nothing
        // happens and no sound plays.
        if (CurrentlySelectedObject == TrackSelectionButton || CurrentlySelectedObject == StartRaceButton)
        {
            CurrentlySelectedObject = CarSelectionButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else if (CurrentlySelectedObject == RaceSettingsSelectionButton)
        {
            CurrentlySelectedObject = TrackSelectionButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    //KB
    void HandleRightInput()
    {
        // Right from Track or Start goes to Race Settings, and from Car to Track; from Race
        // Settings nothing happens.
        if (CurrentlySelectedObject == TrackSelectionButton || CurrentlySelectedObject == StartRaceButton)
        {
            CurrentlySelectedObject = RaceSettingsSelectionButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else if (CurrentlySelectedObject == CarSelectionButton)
        {
            CurrentlySelectedObject = TrackSelectionButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    //KB
    void HandleUpInput()
    {
        // Only Start has a button above it, namely Track.
        if (CurrentlySelectedObject == StartRaceButton)
        {
            CurrentlySelectedObject = TrackSelectionButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    //KB
    void HandleDownInput()
    {
        // Down from Start leaves this screen for the bottom bar; from any of the three top buttons
        // it moves to Start.
        if (CurrentlySelectedObject == StartRaceButton)
        {
            SetFocus(false);
            FSGSingleton<UIManager>.Instance.BottomBarUIInstance.SetFocus(true);
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else
        {
            CurrentlySelectedObject = StartRaceButton;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    //KB
    void HandleSubmitInput()
    {
        // Runs the selected button's own onClick listeners, so Submit behaves exactly like a
        // click.
        _currentlySelectedObject.onClick.Invoke();
    }

    //KB
    void HandleEscapeInput()
    {
        // Same hand-off to the bottom bar as Down from Start, but with the close sound.
        SetFocus(false);
        FSGSingleton<UIManager>.Instance.BottomBarUIInstance.SetFocus(true);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    //Methods
    void RefreshVisuals()
    {
        PreferredTrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrack, UIManager.TrackIconType.Big);
        // Both time-of-day images use the same LastPlayedTrackDayNight preference and differ only
        // in the bool passed to GetPreferredDayTimeSprite.
        PreferredRaceTimeImage.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrackDayNight, false);
        PreferredRaceTimeImage2.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrackDayNight, true);

        // A control mode outside these three cases leaves the image's previous sprite in place.
        switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode)
        {
            case GameConstants.ControlMode.TiltSteering:
                PreferredInputModeImage.sprite = FSGSingleton<UIManager>.Instance.TiltSteeringSprite;
                break;
            case GameConstants.ControlMode.VirtualWheel:
                PreferredInputModeImage.sprite = FSGSingleton<UIManager>.Instance.VirtualWheelSprite;
                break;
            case GameConstants.ControlMode.DirectionalArrows:
                PreferredInputModeImage.sprite = FSGSingleton<UIManager>.Instance.DirectionalArrowsSprite;
                break;
        }

        // ControlsSensitivity is indexed by the control mode's integer enum value; the {0:0.0}
        // format shows 2 as "2.0" and 1.5 as "1.5".
        float sensitivity = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode].Sensitivity;
        PreferredInputModeSensitivityText.text = string.Format("Sensitivity: <color=#e9a70c><size=15>{0:0.0}</size></color>", sensitivity);

        PreferredInputModeText.text = string.Format("{0}", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode.Description() );

        PlayerNameText.text = string.Format("{0}", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName);

        int aiQuantity = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIQuantity;
        // With zero AI, both AI fields show " - " in place of a count and a difficulty.
        if (aiQuantity > 0)
        {
            AILevelText.enabled = true;
            AIQuantityText.text = string.Format("{0}", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIQuantity);
            AILevelText.text = string.Format("{0}", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIDifficultyLevel);
        }
        else
        {
            AILevelText.text = string.Format(" - ");
            AIQuantityText.text = string.Format(" - ");
        }

        CurrentLapCountText.text = string.Format("{0}", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastLapsCount);

        // This uses the same AIQuantity > 0 test as OnStartRaceButtonClick, so the label always
        // names the mode the button will start.
        StartRaceButtonText.text = (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIQuantity > 0) ?
            "START RACE" : "START HOT LAPS";
    }
}
