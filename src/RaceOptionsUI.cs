/*
 * Settings window for lap count, steering control sensitivities and AI opponents, which reads from
 * and writes to PlayerPreferencesManager. Awake checks the inspector references, caches the canvas
 * groups of the sensitivity sliders and sets slider ranges from GameConstants, and OnEnable and
 * OnDisable attach and detach the matching listeners. Show(true) runs RefreshVisuals, which loads
 * stored preferences into the widgets through SliderHelpers.SilentValueChange and then refreshes
 * each label itself. After that, each widget handler saves its new value and plays a sound.
 * Whether a PlayerAPI instance exists decides the mode: during a race the race setup controls are
 * hidden and closing unpauses and returns to the InGame screen, otherwise closing returns to
 * SinglePlayer.
 */
using System;
using FSG.Util.Helpers;
using FSG.Util.Singletons;
using FSG.Util.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window that toggles race settings:
/// - Number of laps
/// - Control mode toggles with tilt, dead zone, arrow and steering sensitivity sliders
/// - AI level and AI quantity
/// </summary>
public class RaceOptionsUI : UIScreen
{
	[Header("Window controls")]
	public Button ApplyButton;
	public Button ResumeButton;
	/// <summary>
	/// Resized through GameConstants.ScaleTransfromIfIphoneX each time the window is shown.
	/// </summary>
	public GameObject BlueBgGameObject;

	[Header("Laps Settings")]
	public Slider LapsSlider;
	public Text NumberOfLapsText;
	/// <summary>
	/// Its GameObject is hidden only when a race is running and the last race mode was multiplayer.
	/// </summary>
	public LayoutElement SlidersLayoutElement;

	[Header("Controls")]
	public ToggleGroup ControlsToggleGroup;
	public Slider DeadZoneSensitivitySlider;
	public Text DeadZoneSensitivitySliderText;
	public Slider TiltSensitivitySlider;
	public Text TiltSensitivitySliderText;
	public Slider ArrowSensitivitySlider;
	public Text ArrowSensitivitySliderText;
	public Slider SteeringSensitivitySlider;
	public Text SteeringSensitivitySliderText;
	/// <summary>
	/// Each entry pairs a toggle with a control mode, and RefreshVisuals turns on only the toggle
	/// whose mode equals the stored preferred mode.
	/// </summary>
	public InputControlMode[] InputControlModes;

	[Header("AI")]
	public Slider AILevelSlider;
	public Button AILevelButton;
	public Text AILevelSliderText;
	public Slider AIQuantitySlider;
	public Button AIQuantityButton;
	public Text AIQuantitySliderText;
	public Image AILevelBgImage;
	public Sprite AIBgInsaneSprite;
	public Sprite AIBgDefaultSprite;
	public AlphaPingPong AlphaPingPongForInsane;
    
	/// <summary>
	/// Taken from the sensitivity sliders in Awake, and RefreshSensitivityToggle dims and disables
	/// them.
	/// </summary>
	private CanvasGroup _tiltSensitivitySliderCanvasGroup;
	private CanvasGroup _arrowSensitivitySliderCanvasGroup;
	private CanvasGroup _steeringSensitivitySliderCanvasGroup;
	private CanvasGroup _deadZoneSensitivitySliderCanvasGroup;
	/// <summary>
	/// Collected once in Awake, and the same array is used to subscribe and unsubscribe, so the
	/// listener pairs stay matched.
	/// </summary>
	private Toggle[] _controlsToggles;

	#region --------------Awake/Subscribe/Unsubscribe--------------
	private void Awake()
	{
		this.CheckReferenceSet(ApplyButton);
		this.CheckReferenceSet(ResumeButton);
		this.CheckReferenceSet(BlueBgGameObject);

		this.CheckReferenceSet(MainBackgroundButton);
		this.CheckReferenceSet(ControlsToggleGroup);
		// Without includeInactive, GetComponentsInChildren skips toggles on inactive GameObjects,
		// so those toggles get no sound listener.
		_controlsToggles = ControlsToggleGroup.GetComponentsInChildren<Toggle>();
		
		this.CheckReferenceSet(TiltSensitivitySlider);
		this.CheckReferenceSet(TiltSensitivitySliderText);
		this.CheckReferenceSet(DeadZoneSensitivitySlider);
		this.CheckReferenceSet(DeadZoneSensitivitySliderText);
		this.CheckReferenceSet(ArrowSensitivitySlider);
		this.CheckReferenceSet(ArrowSensitivitySliderText);
		this.CheckReferenceSet(SteeringSensitivitySlider);
		this.CheckReferenceSet(SteeringSensitivitySliderText);
		_tiltSensitivitySliderCanvasGroup = TiltSensitivitySlider.GetComponent<CanvasGroup>();
		_arrowSensitivitySliderCanvasGroup = ArrowSensitivitySlider.GetComponent<CanvasGroup>();
		_steeringSensitivitySliderCanvasGroup = SteeringSensitivitySlider.GetComponent<CanvasGroup>();
		_deadZoneSensitivitySliderCanvasGroup = DeadZoneSensitivitySlider.GetComponent<CanvasGroup>();

		this.CheckReferenceSet(AILevelSlider);
		this.CheckReferenceSet(AILevelButton);
		this.CheckReferenceSet(AILevelSliderText);
		this.CheckReferenceSet(AIQuantitySlider);
		this.CheckReferenceSet(AIQuantityButton);
		this.CheckReferenceSet(AIQuantitySliderText);

		// Ranges are set here before any RefreshVisuals call, so stored values loaded into the
		// sliders are clamped to these bounds by the Slider.
		DeadZoneSensitivitySlider.minValue = GameConstants.MIN_DEAD_ZONE_ANGLE;
		DeadZoneSensitivitySlider.maxValue = GameConstants.MAX_DEAD_ZONE_ANGLE;
		TiltSensitivitySlider.minValue = GameConstants.MIN_SENSITIVITY;
		TiltSensitivitySlider.maxValue = GameConstants.MAX_SENSITIVITY;
		ArrowSensitivitySlider.minValue = GameConstants.MIN_SENSITIVITY;
		ArrowSensitivitySlider.maxValue = GameConstants.MAX_SENSITIVITY;
		SteeringSensitivitySlider.minValue = GameConstants.MIN_SENSITIVITY;
		SteeringSensitivitySlider.maxValue = GameConstants.MAX_SENSITIVITY;

		this.CheckReferenceSet(LapsSlider);
		this.CheckReferenceSet(NumberOfLapsText);
		this.CheckReferenceSet(SlidersLayoutElement);
		LapsSlider.minValue = GameConstants.MIN_LAP_VALUE;
		LapsSlider.maxValue = GameConstants.MAX_LAP_VALUE;
	}

	private void OnEnable()
	{
		// All three buttons share one close path, so they behave the same way.
		MainBackgroundButton.onClick.AddListener(OnApplyButtonClick);
		ApplyButton.onClick.AddListener(OnApplyButtonClick);
		ResumeButton.onClick.AddListener(OnApplyButtonClick);

		// The toggle handler only plays a sound, and the chosen mode itself is stored through
		// UpdateSelectedInputMode.
		foreach (var toggle in _controlsToggles)
		{
			toggle.onValueChanged.AddListener(OnControlGroupToggleChanged);
		}
		TiltSensitivitySlider.onValueChanged.AddListener(OnTiltValueChanged);
		DeadZoneSensitivitySlider.onValueChanged.AddListener(OnDeadZoneValueChanged);
		ArrowSensitivitySlider.onValueChanged.AddListener(OnArrowValueChanged);
		SteeringSensitivitySlider.onValueChanged.AddListener(OnSteeringValueChanged);

		AILevelSlider.onValueChanged.AddListener(OnAILevelSliderChanged);
		AIQuantitySlider.onValueChanged.AddListener(OnAIQuantitySliderChanged);
		AILevelButton.onClick.AddListener(OnAILevelButtonClicked);
		AIQuantityButton.onClick.AddListener(OnAIQuantityButtonClicked);
		LapsSlider.onValueChanged.AddListener(OnLapsValueChanged);
	}

	private void OnDisable()
	{
		// Mirrors OnEnable one for one, so disabling and enabling again does not stack duplicate
		// listeners.
		ApplyButton.onClick.RemoveListener(OnApplyButtonClick);
		MainBackgroundButton.onClick.RemoveListener(OnApplyButtonClick);
		ResumeButton.onClick.RemoveListener(OnApplyButtonClick);

		foreach (var toggle in _controlsToggles)
		{
			toggle.onValueChanged.RemoveListener(OnControlGroupToggleChanged);
		}
		TiltSensitivitySlider.onValueChanged.RemoveListener(OnTiltValueChanged);
		DeadZoneSensitivitySlider.onValueChanged.RemoveListener(OnDeadZoneValueChanged);
		ArrowSensitivitySlider.onValueChanged.RemoveListener(OnArrowValueChanged);
		SteeringSensitivitySlider.onValueChanged.RemoveListener(OnSteeringValueChanged);

		AILevelSlider.onValueChanged.RemoveListener(OnAILevelSliderChanged);
		AIQuantitySlider.onValueChanged.RemoveListener(OnAIQuantitySliderChanged);
		AILevelButton.onClick.RemoveListener(OnAILevelButtonClicked);
		AIQuantityButton.onClick.RemoveListener(OnAIQuantityButtonClicked);
		LapsSlider.onValueChanged.RemoveListener(OnLapsValueChanged);
	}
	#endregion

	#region --------------Public--------------
	/// <summary>
	/// Returning early when the state is unchanged avoids repeated refreshes and audio calls. When
	/// shown, the SFX bus is paused only if a race is running, and hiding always unpauses it.
	/// </summary>
	public void Show(bool state)
	{
		if (IsShowing == state)
		{
			return;
		}
		IsShowing = state;

		if (IsShowing)
		{
			RefreshVisuals();
			FSGSingleton<AudioManager>.Instance.PauseSFXBus(FSGSingleton<PlayerAPI>.Instance != null);
			GameConstants.ScaleTransfromIfIphoneX(BlueBgGameObject);
		}
		else
		{
			FSGSingleton<AudioManager>.Instance.PauseSFXBus(false);
		}
		MainBackgroundButton.gameObject.SetActive(state);
	}

	/// <summary>
	/// Updates which sensitivity sliders can be used and saves the mode, but it does not change the
	/// toggles.
	/// </summary>
	public void UpdateSelectedInputMode(GameConstants.ControlMode controlModeInstance)
	{
		RefreshSensitivityToggle(controlModeInstance);
		FSGSingleton<PlayerPreferencesManager>.Instance.SetPreferredInputMode(controlModeInstance);
	}
	#endregion
	
	#region --------------Event Listeners--------------

	/// <summary>
	/// A ToggleGroup switch fires false for the old toggle and true for the new one, so checking
	/// for true plays the tab sound once per switch.
	/// </summary>
	private void OnControlGroupToggleChanged(bool newState)
	{
		if (newState)
		{
			FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
		}
	}

	private void OnSteeringValueChanged(float steeringValue)
	{
		RefreshSteeringSensitivityText();
		FSGSingleton<PlayerPreferencesManager>.Instance.SetVirtualWheel(steeringValue);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}

	private void OnArrowValueChanged(float arrowsValue)
	{
		RefreshArrowSensitivityText();
		FSGSingleton<PlayerPreferencesManager>.Instance.SetArrowsSensitivity(arrowsValue);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}

	private void OnTiltValueChanged(float tiltValue)
	{
		RefreshTiltSensitivityText();
		FSGSingleton<PlayerPreferencesManager>.Instance.SetTiltSensitivity(tiltValue);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}

	/// <summary>
	/// RefreshTiltSensitivityText writes both the tilt label and the dead zone label, so it also
	/// serves the dead zone slider.
	/// </summary>
	private void OnDeadZoneValueChanged(float deadZoneValue)
	{
		RefreshTiltSensitivityText();
		FSGSingleton<PlayerPreferencesManager>.Instance.SetDeadZoneSensitivity(deadZoneValue);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}
	
	private void OnAILevelSliderChanged(float value)
	{
		RefreshAILevelVisuals();
		// The slider value is cast straight to the enum, so the slider must hold whole numbers
		// that match the enum values.
		FSGSingleton<PlayerPreferencesManager>.Instance.SetAIDifficulty((GameConstants.AIDifficulty)value);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}

	/// <summary>
	/// Reads the stored level rather than the slider, adds one, and wraps using the count of enum
	/// names, so with four names level 3 becomes 0. Setting the slider value fires
	/// OnAILevelSliderChanged, which saves the level and updates the visuals.
	/// </summary>
	private void OnAILevelButtonClicked()
	{
		var aiLevel = (int)FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIDifficultyLevel;
		aiLevel = (aiLevel + 1) % Enum.GetNames(typeof(GameConstants.AIDifficulty)).Length;
		AILevelSlider.value = aiLevel;
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
	}
	
	private void OnAIQuantitySliderChanged(float value)
	{
		RefreshAIQuantityText();
		// Floors the value before saving it, so 2.7 is stored as 2.
		FSGSingleton<PlayerPreferencesManager>.Instance.SetAIQuantity(Mathf.FloorToInt(value));
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
	}

	private void OnAIQuantityButtonClicked()
	{
		var value = AIQuantitySlider.value;
		// Setting the slider value goes through OnAIQuantitySliderChanged, which saves the
		// quantity and refreshes the label.
		AIQuantitySlider.value = value.GetNextValue(AIQuantitySlider.maxValue);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
	}

	/// <summary>
	/// Snaps to the nearest multiple of 5 and then clamps it. For example, 13 gives 2.6, which
	/// rounds to 3, giving 15. At exactly .5, Mathf.RoundToInt rounds to the even number, so 12.5
	/// gives 2.5, which rounds to 2, giving 10. Writing the snapped value back re-enters this
	/// handler once, and that second pass stops because the value no longer changes.
	/// </summary>
	private void OnLapsValueChanged(float lapsValue)
	{
		var laps = Mathf.Clamp(Mathf.RoundToInt(lapsValue / 5f) * 5, GameConstants.MIN_LAP_VALUE, GameConstants.MAX_LAP_VALUE);
		FSGSingleton<PlayerPreferencesManager>.Instance.SetNumberOfLaps(laps);
		LapsSlider.value = laps;
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.slider);
		RefreshLapsSliderText();
	}

	private void OnApplyButtonClick()
	{
		// A PlayerAPI instance means a race is running.
		if (FSGSingleton<PlayerAPI>.Instance != null)
		{
			FSGSingleton<ApplicationManager>.Instance.IsPaused = false;
			FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.InGame);
		}
		else
		{
			FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.SinglePlayer);
		}
		
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
	}

	#endregion

	#region --------------Private--------------

	private void RefreshVisuals()
	{
		// Decides which controls appear: the race setup controls (laps, AI level, AI quantity and
		// Apply) show only outside a race, and Resume shows only inside one.
		bool isInGame = FSGSingleton<PlayerAPI>.Instance != null;
		bool isMultiplayerRace = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer;
		
		AIQuantityButton.interactable = !isInGame;
		LapsSlider.gameObject.SetActive(!isInGame);

		AILevelButton.interactable = !isInGame;
		AILevelSlider.gameObject.SetActive(!isInGame);
		AIQuantitySlider.gameObject.SetActive(!isInGame);
		ApplyButton.gameObject.SetActive(!isInGame);
		ResumeButton.gameObject.SetActive(isInGame);
		
		// The whole sliders block hides only when both conditions hold.
		SlidersLayoutElement.gameObject.SetActive(!(isInGame && isMultiplayerRace));
		
		var preferredControlMode = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode;
		foreach (var inputControlMode in InputControlModes)
		{
			// Setting isOn fires the toggle's onValueChanged, so OnControlGroupToggleChanged can
			// play its sound while the window opens.
			inputControlMode.InputControlModeToggle.isOn = preferredControlMode == inputControlMode.ControlModeInstance;
		}
		RefreshSensitivityToggle(preferredControlMode);
		
		// ControlsSensitivity is indexed by the control mode cast to int, with one entry read per
		// mode. Tilt and dead zone both come from the TiltSteering entry.
		SliderHelpers.SilentValueChange(SteeringSensitivitySlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.VirtualWheel].Sensitivity);
		RefreshSteeringSensitivityText();
		SliderHelpers.SilentValueChange(TiltSensitivitySlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.TiltSteering].Sensitivity);
		// The dead zone is stored as a fraction and shown multiplied by 100, so 0.05 is shown as
		// 5.
		SliderHelpers.SilentValueChange(DeadZoneSensitivitySlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.TiltSteering].TiltDeadZonePercentage * 100);
		RefreshTiltSensitivityText();
		SliderHelpers.SilentValueChange(ArrowSensitivitySlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.DirectionalArrows].Sensitivity);
		RefreshArrowSensitivityText();
		SliderHelpers.SilentValueChange(AILevelSlider, (float) FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIDifficultyLevel);
		RefreshAILevelVisuals();
		SliderHelpers.SilentValueChange(AIQuantitySlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.AIQuantity);
		RefreshAIQuantityText();
		SliderHelpers.SilentValueChange(LapsSlider, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastLapsCount);
		RefreshLapsSliderText();
	}

	/// <summary>
	/// For each of the three slider sets, the set is interactive, catches raycasts, shows full
	/// alpha and shows its handle only when its mode is the selected one. Otherwise it drops to
	/// 0.25 alpha. Tilt steering enables both the tilt and dead zone sliders, and any other mode
	/// enables none of them.
	/// </summary>
	private void RefreshSensitivityToggle(GameConstants.ControlMode preferredControlMode)
	{
		bool isTiltMode = preferredControlMode == GameConstants.ControlMode.TiltSteering;
		_tiltSensitivitySliderCanvasGroup.interactable = isTiltMode;
		_tiltSensitivitySliderCanvasGroup.blocksRaycasts = isTiltMode;
		_tiltSensitivitySliderCanvasGroup.alpha = isTiltMode ? 1 : 0.25f;
		TiltSensitivitySlider.handleRect.gameObject.SetActive(isTiltMode);
		
		_deadZoneSensitivitySliderCanvasGroup.interactable = isTiltMode;
		_deadZoneSensitivitySliderCanvasGroup.blocksRaycasts = isTiltMode;
		_deadZoneSensitivitySliderCanvasGroup.alpha = isTiltMode  ? 1 : 0.25f;
		DeadZoneSensitivitySlider.handleRect.gameObject.SetActive(isTiltMode);

		bool isArrowsMode = preferredControlMode == GameConstants.ControlMode.DirectionalArrows;
		_arrowSensitivitySliderCanvasGroup.interactable = isArrowsMode;
		_arrowSensitivitySliderCanvasGroup.blocksRaycasts = isArrowsMode;
		_arrowSensitivitySliderCanvasGroup.alpha = isArrowsMode  ? 1 : 0.25f;
		ArrowSensitivitySlider.handleRect.gameObject.SetActive(isArrowsMode);

		bool isSteeringMode = preferredControlMode == GameConstants.ControlMode.VirtualWheel;
		_steeringSensitivitySliderCanvasGroup.interactable = isSteeringMode;
		_steeringSensitivitySliderCanvasGroup.blocksRaycasts = isSteeringMode;
		_steeringSensitivitySliderCanvasGroup.alpha = isSteeringMode  ? 1 : 0.25f;
		SteeringSensitivitySlider.handleRect.gameObject.SetActive(isSteeringMode);
	}

	private void RefreshLapsSliderText()
	{
		// The colour tag is Unity rich text and needs rich text enabled on the Text component.
		NumberOfLapsText.text = $"Laps: <color=#e9a70c>{LapsSlider.value}</color>";
	}
	
	private void RefreshAIQuantityText()
	{
		// With a quantity of 0, the AI level button is disabled and its slider is hidden, and the
		// same happens during a race.
		var buttonInteractable = FSGSingleton<PlayerAPI>.Instance == null && AIQuantitySlider.value > 0;
		AILevelButton.interactable = buttonInteractable;
		AILevelSlider.gameObject.SetActive(buttonInteractable);
		AIQuantitySliderText.text = $"AI Quantity: <color=#e9a70c>{AIQuantitySlider.value}</color>";
	}
	
	private void RefreshAILevelVisuals()
	{
		var aiDifficultyInstance = (GameConstants.AIDifficulty) AILevelSlider.value;
		// Insane turns on the AlphaPingPong component and swaps in the Insane sprite. The colour
		// is reset to white only in the other branch.
		if (aiDifficultyInstance == GameConstants.AIDifficulty.Insane)
		{
			AlphaPingPongForInsane.enabled = true;
			AILevelBgImage.sprite = AIBgInsaneSprite;
		}
		else
		{
			AILevelBgImage.color = Color.white;
			AlphaPingPongForInsane.enabled = false;
			AILevelBgImage.sprite = AIBgDefaultSprite;
		}

		// The enum value is printed by name.
		AILevelSliderText.text = $"AI Level: <color=#e9a70c>{aiDifficultyInstance}</color>";
	}
	
	private void RefreshArrowSensitivityText()
	{
		// One decimal place, so 1.26 is shown as 1.3.
		ArrowSensitivitySliderText.text = $"Sensitivity: {ArrowSensitivitySlider.value:0.0}";
	}

	private void RefreshTiltSensitivityText()
	{
		TiltSensitivitySliderText.text = $"Sensitivity: {TiltSensitivitySlider.value:0.0}";
		// The value is rounded to a whole number, and the singular word is used only when the
		// value is exactly 1f, so 1.2 reads "1 degrees".
		DeadZoneSensitivitySliderText.text = $"Dead Zone: {DeadZoneSensitivitySlider.value:0} {(DeadZoneSensitivitySlider.value== 1f?"degree":"degrees")}";
	}
	
	private void RefreshSteeringSensitivityText()
	{
		SteeringSensitivitySliderText.text = $"Sensitivity: {SteeringSensitivitySlider.value:0.0}";
	}
	#endregion
}
