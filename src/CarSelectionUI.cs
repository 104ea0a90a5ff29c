/*
 * Drives the car-selection screen: the player picks one of three car types through toggles, cycles
 * the driver skin with buttons or directional input, and sees that driver's bio. Awake caches the
 * toggles, and OnEnable and OnDisable attach and detach every listener as a matching pair. Show
 * rebuilds sprites and toggle states from the player preferences and takes input focus. Each
 * choice is written to PlayerPreferencesManager straight away, and the skin steps read the current
 * car type and driver back from those preferences, so closing the screen only has to return to the
 * previous one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FSG.Util.Helpers;

using Random = UnityEngine.Random;

/// <summary>
/// Implements the input-handler interface so that, once SetFocus makes this the current handler,
/// InputManager sends its commands to OnInputCommand.
/// </summary>
public class CarSelectionUI : UIScreen, InputManager.IInputHandler
{
    [Header("Controls")]

    public Button ApplyButton;
    public Button NextCarSkinButton;
    public Button PreviousCarSkinButton;
    public ToggleGroup CarToggleGroupComponent;

    [Header("Bio")]
    public Text DriverBioNameText;
    public Text DriverBioNickNameText;
    public Text DriverBioAgeText;
    public Text DriverBioYearsRacingText;
    public Text DriverBioHometownText;
    public Text DriverBioHobbiesText;
    
    [Header("Cars Images and Sprites")]
    public Image MidgetCarVisualImage;

    public Image WingedCarVisualImage;

    public Image NonWingedCarVisualImage;

    public Image CarTypeTopTextBanner;
    public Sprite MidgetCarTopTextbannerSprite;
    public Sprite WingedCarTopTextbannerSprite;
    public Sprite NonWingedTopCarTextbannerSprite;

    public Image CarTypeTextBanner;
    public Sprite MidgetCarTextbannerSprite;
    public Sprite WingedCarTextbannerSprite;
    public Sprite NonWingedCarTextbannerSprite;

    /// <summary>
    /// OnEnable subscribes SetSpritesForCarType here. OnCarToggleChanged invokes the delegate
    /// without a null check, so it must only run while that subscription is in place.
    /// </summary>
    public Action<GameConstants.CarTypes> OnCarTypeSelectionChange;

    /// <summary>
    /// Filled once in Awake and reused to add and remove listeners and to find the selected car.
    /// </summary>
    private Toggle[] _carToggles;

    private const string DRIVER_DATA_TITLE_COLOR = "ebb70c";
    private const string DRIVER_DATA_CONTENT_COLOR = "fcfcfe";

    // Use this for initialization
    void Awake()
    {
        this.CheckReferenceSet(DriverBioNameText);
        this.CheckReferenceSet(DriverBioNickNameText);
        this.CheckReferenceSet(DriverBioAgeText);
        this.CheckReferenceSet(DriverBioYearsRacingText);
        this.CheckReferenceSet(DriverBioHometownText);
        this.CheckReferenceSet(DriverBioHobbiesText);

        this.CheckReferenceSet(MidgetCarVisualImage);
        this.CheckReferenceSet(WingedCarVisualImage);
        this.CheckReferenceSet(NonWingedCarVisualImage);


        this.CheckReferenceSet(CarToggleGroupComponent);

        this.CheckReferenceSet(CarTypeTextBanner);

        this.CheckReferenceSet(NextCarSkinButton);
        this.CheckReferenceSet(PreviousCarSkinButton);

        this.CheckReferenceSet(CarTypeTopTextBanner);
        this.CheckReferenceSet(ApplyButton);

        // GetComponentsInChildren skips inactive children by default, so a toggle that is inactive
        // at Awake is never wired up or selected.
        _carToggles = CarToggleGroupComponent.GetComponentsInChildren<Toggle>();
    }

    private void OnEnable()
    {
        // Each subscription here has a removal in OnDisable, so disabling and re-enabling the
        // screen does not stack duplicate handlers.
        OnCarTypeSelectionChange += SetSpritesForCarType;

        ApplyButton.onClick.AddListener(OnApplyButtonClick);
        // MainBackgroundButton comes from the base screen; a click on the background closes the
        // screen just like Apply.
        MainBackgroundButton.onClick.AddListener(OnApplyButtonClick);
        NextCarSkinButton.onClick.AddListener(OnNextSkinButtonClick);
        PreviousCarSkinButton.onClick.AddListener(OnPreviousSkinButtonClick);
        foreach(Toggle toggle in _carToggles)
        {
            toggle.onValueChanged.AddListener(OnCarToggleChanged);
        }
    }

    private void OnDisable()
    {
        OnCarTypeSelectionChange -= SetSpritesForCarType;

        ApplyButton.onClick.RemoveListener(OnApplyButtonClick);
        MainBackgroundButton.onClick.RemoveListener(OnApplyButtonClick);
        NextCarSkinButton.onClick.RemoveListener(OnNextSkinButtonClick);
        PreviousCarSkinButton.onClick.RemoveListener(OnPreviousSkinButtonClick);
        foreach (Toggle toggle in _carToggles)
        {
            toggle.onValueChanged.RemoveListener(OnCarToggleChanged);
        }
    }

    public override void Show(bool state)
    {

        // Repeating the current state returns early, so RefreshVisuals does not run again while
        // the screen is already showing.
        if (IsShowing == state)
        {
            return;
        }

        IsShowing = state;
        if (IsShowing)
        {
            // Visuals are rebuilt from the preferences before focus is taken, so input only
            // arrives once the toggles match the stored car.
            RefreshVisuals();
            SetFocus(true);
        }

        // Hiding only deactivates the background button here; input focus is not released.
        MainBackgroundButton.gameObject.SetActive(state);

        // Scale down the nav buttons for IPhoneX
        GameConstants.ScaleTransfromIfIphoneX(CarToggleGroupComponent.gameObject);
    }

    /// <summary>
    /// Sends a synthetic pointer click to each toggle so the toggle's own click handling turns it
    /// on and fires OnCarToggleChanged. Then it takes 0 to 19 next-skin steps, because the int
    /// overload of Random.Range excludes its maximum. Every step also plays a click sound, and the
    /// last toggle in the array stays selected.
    /// </summary>
    public void SelectRandomSkins()
    {
        foreach (Toggle t in _carToggles)
        {
            var pointerData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(t.gameObject, pointerData, ExecuteEvents.pointerClickHandler);

            // Now randomly change skins
            int numSkins = Random.Range(0, 20);
            for(int i=0; i< numSkins; i++)
            {
                OnNextSkinButtonClick();
            }
        }
    }

    public void SetFocus(bool state)
    {
        // Only claims focus; SetFocus(false) does nothing.
        if (state)
        {
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
        }
    }

    public void OnInputCommand(InputManager.Command command)
    {
        // Left runs the next-skin step and Right runs the previous-skin step.
        if (command == InputManager.Command.Left)
        {
            OnNextSkinButtonClick();
        }
        else if (command == InputManager.Command.Right)
        {
            OnPreviousSkinButtonClick();
        }
        else if (command == InputManager.Command.Up)
        {
            HandleUpInput();
        }
        else if (command == InputManager.Command.Down)
        {
            HandleDownInput();
        }
        else if (command == InputManager.Command.Submit || command == InputManager.Command.Escape)
        {
            OnApplyButtonClick();
        }
    }

    public GameObject GetSelectedGameObject()
    {
        return null;
    }

    #region Callbacks
    /// <summary>
    /// The listener only receives a bool, so it scans for the toggle that is on. The toggle being
    /// switched off also calls in with false and is ignored, so the work runs once per change.
    /// </summary>
    void OnCarToggleChanged(bool state)
    {
        if (state)
        {
            foreach (Toggle t in _carToggles)
            {
                if (t.isOn)
                {
                    // We want to change the car!
                    CarTag tag = t.GetComponent<CarTag>();
                    FSGSingleton<PlayerPreferencesManager>.Instance.SetPreferredCar(tag.Car);
                    OnCarTypeSelectionChange(tag.Car);

                    // Get the driver name from the prefs
                    foreach (var p in FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CarTypeSkin)
                    {
                        if (p.CarType == tag.Car)
                        {
                            SetDriverBioData(GameConstants.GetDriverData(p.Driver));
                            break;
                        }
                    }

                    break;
                }
            }

            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
    }

    /// <summary>
    /// Steps forward with wraparound. With 4 drivers, index 3 goes to 0 and index 1 goes to 2. An
    /// index of -1, meaning the stored skin was not found, also gives index 0.
    /// </summary>
    void OnNextSkinButtonClick()
    {

        int targetSkinIndex = -1;
        int currentDriverIndex;
        GameConstants.Driver[] driverList;
        GetCurrentDriverInfo(out currentDriverIndex, out driverList);

        if (currentDriverIndex == driverList.Length - 1)
        {
            targetSkinIndex = 0;
        }
        else
        {
            targetSkinIndex = currentDriverIndex + 1;
        }

        GameConstants.Driver targetDriver = driverList[targetSkinIndex];

        SetDriverBioData( GameConstants.GetDriverData(targetDriver) );

        FSGSingleton<PlayerPreferencesManager>.Instance.ChangeSkin(targetDriver);

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    void OnPreviousSkinButtonClick()
    {
        int targetSkinIndex = -1;
        int currentDriverIndex;
        GameConstants.Driver[] driverList;
        GetCurrentDriverInfo(out currentDriverIndex, out driverList);

        // Wraps from the first driver to the last. If the current skin is not in the list, the
        // index is -1 and this gives the last.
        if (currentDriverIndex <= 0)
        {
            // With 5 drivers, index 0 and index -1 both give index 4.
            targetSkinIndex = driverList.Length - 1;
        }
        else
        {
            targetSkinIndex = currentDriverIndex - 1;
        }


        GameConstants.Driver targetDriver = driverList[targetSkinIndex];

        SetDriverBioData(GameConstants.GetDriverData(targetDriver));
        FSGSingleton<PlayerPreferencesManager>.Instance.ChangeSkin(targetDriver);

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    /// <summary>
    /// Nothing is saved here; the toggles and skin steps have already written their choices to the
    /// preferences.
    /// </summary>
    void OnApplyButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }
    #endregion

    #region InputHandling
    /// <summary>
    /// Moves only between MidgetCar and NonWingedCar. When WingedCar is the last played type,
    /// nothing happens. Setting isOn lets the toggle group switch the others off and fires
    /// OnCarToggleChanged.
    /// </summary>
    void HandleDownInput()
    {
        if(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType == GameConstants.CarTypes.MidgetCar)
        {
            foreach (Toggle t in _carToggles)
            {
                CarTag tag = t.GetComponent<CarTag>();
                if(tag.Car == GameConstants.CarTypes.NonWingedCar)
                {
                    t.isOn = true;
                }
            }
        }
        else if(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType == GameConstants.CarTypes.NonWingedCar)
        {
            foreach (Toggle t in _carToggles)
            {
                CarTag tag = t.GetComponent<CarTag>();
                if (tag.Car == GameConstants.CarTypes.MidgetCar)
                {
                    t.isOn = true;
                }
            }
        }
    }

    /// <summary>
    /// Same switch as HandleDownInput, so Up and Down have the same effect.
    /// </summary>
    void HandleUpInput()
    {
        if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType == GameConstants.CarTypes.MidgetCar)
        {
            foreach (Toggle t in _carToggles)
            {
                CarTag tag = t.GetComponent<CarTag>();
                if (tag.Car == GameConstants.CarTypes.NonWingedCar)
                {
                    t.isOn = true;
                }
            }
        }
        else if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType == GameConstants.CarTypes.NonWingedCar)
        {
            foreach (Toggle t in _carToggles)
            {
                CarTag tag = t.GetComponent<CarTag>();
                if (tag.Car == GameConstants.CarTypes.MidgetCar)
                {
                    t.isOn = true;
                }
            }
        }
    }
    #endregion

    void RefreshVisuals()
    {
        // Which car toggle to turn on?
        GameConstants.CarTypes preferredCar = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType;
        SetSpritesForCarType(preferredCar);

        foreach (Toggle t in _carToggles)
        {
            // Relies on toggles named after the enum value plus "Toggle", so MidgetCar matches
            // "MidgetCarToggle". A changed isOn fires OnCarToggleChanged, which writes the
            // preferred car again.
            t.isOn = t.name == String.Format("{0}Toggle", preferredCar);
        }

        // The loader receives the enum name as a string, for example "WingedCar".
        FSGSingleton<ApplicationManager>.Instance.IRDSLoader.selectedCar = preferredCar.ToString();
    }


    /// <summary>
    /// Finds the stored driver for the last played car type by linear search and returns the first
    /// matching index, or -1 if the driver is not in the list.
    /// </summary>
    void GetCurrentDriverInfo(out int currentDriverIndex, out GameConstants.Driver[] driverList)
    {
        currentDriverIndex = -1;
        var skin = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.GetDriverForCarType
                    (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType);
        // GetDriversForCarType takes no car type, so every car cycles through the list it returns.
        driverList = GameConstants.GetDriversForCarType();
        for (int i = 0; i < driverList.Length; i++)
        {
            if (driverList[i] == skin)
            {
                currentDriverIndex = i;
                break;
            }
        }
    }

    void SetSpritesForCarType(GameConstants.CarTypes carType)
    {

        // All three car images are first reset to their unselected sprite (false), so the
        // previously highlighted car does not stay highlighted.
        MidgetCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.MidgetCar, false);
        WingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.WingedCar, false);
        NonWingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.NonWingedCar, false);

        // Only the chosen type gets its selected sprite and its banners. A value with no case here
        // leaves both banners unchanged.
        switch (carType)
        {
            case GameConstants.CarTypes.MidgetCar:
                CarTypeTextBanner.sprite = MidgetCarTextbannerSprite;
                CarTypeTopTextBanner.sprite = MidgetCarTopTextbannerSprite;
                MidgetCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.MidgetCar, true);
                break;
            case GameConstants.CarTypes.WingedCar:
                CarTypeTextBanner.sprite = WingedCarTextbannerSprite;
                CarTypeTopTextBanner.sprite = WingedCarTopTextbannerSprite;
                WingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.WingedCar, true);
                break;
            case GameConstants.CarTypes.NonWingedCar:
                CarTypeTextBanner.sprite = NonWingedCarTextbannerSprite;
                CarTypeTopTextBanner.sprite = NonWingedTopCarTextbannerSprite;
                NonWingedCarVisualImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(GameConstants.CarTypes.NonWingedCar, true);
                break;
        }
    }

    /// <summary>
    /// Numbers at or below zero and null or empty strings show as "-----". Hobbies are cut to 42
    /// characters, and hometown and nickname to 21, so a 30-character hometown shows its first 21.
    /// RealName is shown without either check.
    /// </summary>
    private void SetDriverBioData(FSGDriver driver)
    {
        DriverBioNameText.text = driver.RealName;

        DriverBioAgeText.text = driver.Age <= 0 ? "-----" : driver.Age.ToString();
        DriverBioYearsRacingText.text = driver.YearsRacing <= 0 ? "-----" : driver.YearsRacing.ToString();
        DriverBioHobbiesText.text = string.IsNullOrEmpty(driver.Hobbies) ? "-----" : driver.Hobbies.Substring(0, Mathf.Min(driver.Hobbies.Length, 42));
        DriverBioHometownText.text = string.IsNullOrEmpty(driver.HomeTown) ? "-----" : driver.HomeTown.Substring(0, Mathf.Min(driver.HomeTown.Length, 21));
        DriverBioNickNameText.text = string.IsNullOrEmpty(driver.NickName) ? "-----" : driver.NickName.Substring(0,Mathf.Min(driver.NickName.Length,21));
    }
}
