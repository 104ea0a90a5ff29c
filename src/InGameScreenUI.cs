/*
 * Runs the race HUD each frame while it is showing. Update refreshes the lap time, visor count and
 * countdown scale; outside hot laps it also rebuilds the position panel every 0.2 s and runs the
 * leader's lap delta, and LateUpdate then feeds the tracker. Race events arrive through
 * OnPlayerCompleteLap, UpdateCountdownValue, HideCountdown and AddTracker, which set the shared
 * timers and flags that Update reads, such as the 3 s lap-time freeze and
 * ShouldUpdateLapDeltaTime. Hot-laps races reuse the position elements to list recent lap times
 * instead of drivers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using FSG.Util.Helpers;

/// <summary>
/// HUD for an active race. Update only runs while IsShowing; Show(true) resets the visor, lap,
/// position and tracker visuals and the session's best lap, and Show(false) stops any running
/// best-lap animation.
/// </summary>
public class InGameScreenUI : UIScreen
{
    #region Public Declaraions
    /// <summary>
    /// Placeholder shown instead of a name or time: in multiplayer grid slots, in the multiplayer
    /// position text, and as the record while PlayerFastestLapTimeOverall is 0.
    /// </summary>
    public const string EMPTY_DRIVER_NAME = "-";

    [Header("LHS")]
    public Button PauseButton;
    public Button VisorButton;
    public Text VisorCountText;
    public Text CurrentLapText;
    public Text RecordLapTimeText;
    public RectTransform VisorButtonRectTransform;
    public RectTransform NotchOffsetRectTransform;
    public RectTransform VisorVisualsRectTransform;

    [Header("TOP")]
    public Text LapTimeDeltaText;
    public Text CurrentLapTimeText;
    public Color FasterLapTimeTextColor;
    public Color SlowerLapTimeTextColor;
    /// <summary>
    /// Set true only when the player completes a lap in first place outside hot laps. Update then
    /// counts _lapDeltaTimeTimer up each frame, and the flag is cleared whenever racing is not
    /// allowed.
    /// </summary>
    public bool ShouldUpdateLapDeltaTime;

    [Header("RHS")]
    public Button CameraButton;
    public Text CurrentPositionText;
    public InGamePositionElement[] InGamePositionElements;

    [Header("Countdown")]
    public Image CountdownImage;
    public Sprite[] CountdownSprites;
    private float _elapsedTimeAnimatingCountdown;
    private const float COUNTDOWN_DIGIT_MIN_SCALE = 0.75f;
    private const float TIME_TO_ANIMATE_COUNTDOWN_NUMBER = 0.4f;

    [Header("Others")]
    public float PlayerFastestLapTimeOverall;
    public TrackerManager TrackerManagerInstance;
    #endregion

    #region Private Declaraions
    private const float TIME_TO_FREEZE_LAP_TIME = 3f;
    private const float TIME_BETWEEN_POSITION_REFRESH = 0.2f;
    /// <summary>
    /// Limits position-panel refreshes to one per 0.2 s. Show primes it to the full interval, so
    /// the first frame that reaches the check refreshes at once.
    /// </summary>
    private float _elapsedTimeSinceLastPositionRefresh;
    private CoroutineHandle _updateHighScoreCoroutineHandle;
    /// <summary>
    /// Seconds since the player last crossed the line in first place; shown as the lap delta while
    /// leading.
    /// </summary>
    private float _lapDeltaTimeTimer;
    /// <summary>
    /// Best lap since the HUD was last shown, 0 until a lap completes. Hot-laps deltas are measured
    /// against it.
    /// </summary>
    private float _playerFastestLapTimeThisSession;
    /// <summary>
    /// Counts down from 3 s after each lap. While it is above 0, the lap-time text keeps its last
    /// value and is drawn at 1.1 scale.
    /// </summary>
    private float _remainingTimeToUnfreezeCurrentLapTime;

    /// <summary>
    /// While true, Update rebuilds the position panel from live standings at each 0.2 s tick. Show
    /// sets it.
    /// </summary>
    public bool PositionVisualsRequireRefresh { get; set; }
    #endregion

    #region Methods
    private void Awake()
    {
        /// LHS
        this.CheckReferenceSet(VisorButtonRectTransform);
        this.CheckReferenceSet(NotchOffsetRectTransform);
        this.CheckReferenceSet(VisorVisualsRectTransform);
        this.CheckReferenceSet(PauseButton);
        this.CheckReferenceSet(CameraButton);
        this.CheckReferenceSet(VisorButton);
        this.CheckReferenceSet(VisorCountText);
        this.CheckReferenceSet(RecordLapTimeText);
        this.CheckReferenceSet(CurrentLapText);
        this.CheckReferenceSet(CurrentPositionText);
        this.CheckReferenceSet(CurrentLapTimeText);
        this.CheckReferenceSet(LapTimeDeltaText);
        this.CheckArrayReferenceSet(InGamePositionElements);
        this.CheckReferenceSet(TrackerManagerInstance);
        
        // With the IsIphoneX flag set, the left-side elements get fixed offsets and a 50 by 50
        // visor button; otherwise the scene layout is kept.
        if (FSGSingleton<ApplicationManager>.Instance.IsIphoneX)
        {
            NotchOffsetRectTransform.offsetMin = new Vector2(32f, 0f);
            VisorButtonRectTransform.offsetMin = new Vector2(5f, -130f);
            VisorButtonRectTransform.sizeDelta = new Vector2(50f, 50f);
            VisorVisualsRectTransform.offsetMin = new Vector2(5f, -130f);
            VisorVisualsRectTransform.sizeDelta = new Vector2(50f, 50f);
        }
    }

    private void OnEnable()
    {
        // Each listener added here is removed in OnDisable, so enable and disable cycles do not
        // stack duplicate handlers.
        PauseButton.onClick.AddListener(OnPauseButtonClick);
        CameraButton.onClick.AddListener(OnCameraButtonClick);
        VisorButton.onClick.AddListener(OnVisorButtonClick);
    }

    private void Update()
    {
        if (!IsShowing)
        {
            return;
        }
        /// Visor
        if (CF2Input.GetKeyDown(KeyCode.Space) && VisorButton.interactable)
        {
            OnVisorButtonClick();
        }

        /// Countdown.
        if (CountdownImage.gameObject.activeSelf)
        {
            _elapsedTimeAnimatingCountdown += Time.deltaTime;
            float timeInPercent = _elapsedTimeAnimatingCountdown / TIME_TO_ANIMATE_COUNTDOWN_NUMBER;
            // The digit grows from 0.75 to full size over 0.4 s and then stays at 1. For example,
            // after 0.2 s the ratio is 0.5, giving 0.5 × 0.25 + 0.75 = 0.875.
            float scale = Mathf.Clamp01(timeInPercent * 0.25f + COUNTDOWN_DIGIT_MIN_SCALE);
            CountdownImage.transform.localScale = new Vector2(scale, scale);
        }
        
        /// Others
        /// Standard races states.
        if (!IsShowing || !IRDSStatistics.canRace)
        {
            ShouldUpdateLapDeltaTime = false;
            CurrentLapTimeText.text = RaceHelpers.FormatTime(0f);
            return;
        }
        if (PlayerAPI.Instance == null || IRDSStatistics.CurrentCar == null)
        {
            return;
        }

        /// Lap Time.
        if (_remainingTimeToUnfreezeCurrentLapTime <= 0f)
        {
            CurrentLapTimeText.text = RaceHelpers.FormatTime(PlayerAPI.Instance.CurrentLapTime);
            CurrentLapTimeText.transform.localScale = Vector3.one;
        }
        else
        {
            _remainingTimeToUnfreezeCurrentLapTime -= Time.deltaTime;
            CurrentLapTimeText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        }

        // Read every frame, so the count follows uses spent through the space key as well as
        // through the button.
        VisorCountText.text = PlayerAPI.Instance.DirtScriptInstance.RemainingVisorUses.ToString();

        /// Non Career Races states.
        if (PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.HotLaps)
        {
            return;
        }

        _elapsedTimeSinceLastPositionRefresh += Time.deltaTime;
        if (_elapsedTimeSinceLastPositionRefresh >= TIME_BETWEEN_POSITION_REFRESH)
        {
            _elapsedTimeSinceLastPositionRefresh = 0f;

            /// Race Position.
            if (PositionVisualsRequireRefresh)
            {
                UpdatePositionAreaVisuals();
            }
        }

        /// LapTime Delta.
        if (ShouldUpdateLapDeltaTime)
        {
            /// So that the laptime delta keeps updating while the player is in first position.
            _lapDeltaTimeTimer += Time.deltaTime;
            LapTimeDeltaText.text = RaceHelpers.FormatTime(_lapDeltaTimeTimer);
        }
    }

    private void LateUpdate()
    {
        // Uses the same guards as Update, so the tracker only updates while racing with a player
        // car, and it runs after all Update calls of the frame.
        if (!IsShowing || !IRDSStatistics.canRace || PlayerAPI.Instance == null || IRDSStatistics.CurrentCar == null)
        {
            return;
        }

        TrackerManagerInstance.UpdateData();
    }

    private void OnDisable()
    {
        PauseButton.onClick.RemoveListener(OnPauseButtonClick);
        CameraButton.onClick.RemoveListener(OnCameraButtonClick);
        VisorButton.onClick.RemoveListener(OnVisorButtonClick);
    }

    public void Show(bool state)
    {
        // Returns at once if the state is already set, so a repeated Show(true) does not reset a
        // race in progress.
        if(IsShowing == state)
        {
            return;
        }

        IsShowing = state;
        MainBackgroundButton.gameObject.SetActive(state);
        CountdownImage.gameObject.SetActive(false);

        if (IsShowing)
        {
            // These build the starting state from the grid. Live standings replace it at the first
            // 0.2 s tick, because the refresh flag and timer are primed below.
            SetupVisuals();
            SetInitPositionVisuals();
            TrackerManagerInstance.Init();
            VisorCountText.text = string.Empty;
            _playerFastestLapTimeThisSession = 0f;
            PositionVisualsRequireRefresh = true;
            _elapsedTimeSinceLastPositionRefresh = TIME_BETWEEN_POSITION_REFRESH;
            /// We clear all of DnF results, to get rid of remnant results from a previous race.
            FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.ClearDidNotFinishResults();
        }
        else
        {
            if (_updateHighScoreCoroutineHandle != null)
                Timing.KillCoroutines(_updateHighScoreCoroutineHandle);
        }
    }
    #endregion

    #region HelperMethods
    public void OnPlayerCompleteLap(int completedLap, float playerCurrentLapTime, float playerSessionFastestLapTime, float playerTotalSessionRaceTime, int playerPosition)
    {
        // Sends the fastest lap held by PlayerAPI to the network manager after every lap.
        FSGPunSingleton<PhotonManager>.Instance.SetBestLapTime(FSGSingleton<PlayerAPI>.Instance.FastestLapTime);
        /// Freeze the time on the display for 3seconds.
        _remainingTimeToUnfreezeCurrentLapTime = TIME_TO_FREEZE_LAP_TIME;

        /// HighScore
        if (PlayerFastestLapTimeOverall == 0 || PlayerFastestLapTimeOverall > playerCurrentLapTime)
        {
            _updateHighScoreCoroutineHandle = Timing.RunCoroutine(UpdateHighscore(playerCurrentLapTime));
        }

        /// Lap Counter.
        CurrentLapText.text = string.Format("<color=#ffff00ff>{0}</color>/{1}",
            Mathf.Min(completedLap + 1, IRDSStatistics.totalLaps), IRDSStatistics.totalLaps);
        
        /// Lap Time Delta.
        if (PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.HotLaps)
        {
            // Skipped while completedLap is 1 or less. On the first lap after Show the session
            // best is still 0, so the delta would be the whole lap time.
            if (completedLap > 1)
            {
                // Compared against the previous best, which is only updated at the end of this
                // method. A 62.5 s lap against 61.9 s shows +0.600s in the slower colour, 61.2 s
                // shows -0.700s in the faster colour, and a delta of exactly 0 shows 0.000s with
                // no sign in the faster colour.
                float lapTimeDelta = playerCurrentLapTime - _playerFastestLapTimeThisSession;
                LapTimeDeltaText.text = string.Format("{0}{1:0.000}s", lapTimeDelta > 0 ? "+" : string.Empty, lapTimeDelta);
                LapTimeDeltaText.color = lapTimeDelta > 0 ? SlowerLapTimeTextColor : FasterLapTimeTextColor;
            }
            UpdateLatestHotLapsVisuals();
        }
        else
        {
            // The leader has no gap to show, so the timer restarts and Update displays the time
            // since the player crossed the line.
            if (playerPosition == 1)
            {
                _lapDeltaTimeTimer = 0f;
                ShouldUpdateLapDeltaTime = true;
                LapTimeDeltaText.color = FasterLapTimeTextColor;
            }
            else
            {
                ///To be more accurate, use the current position leader and not by sceneIndex = 0
                AIAPI leader = FSGSingleton<IRDSManagerFSGAssistant>.Instance.GetPlayerAtPosition(1);
                // The gap is the player's total race time minus the leader's recorded time for
                // completedLap. For example, 125.3 s against 122.1 s shows + followed by 3.2 s
                // formatted.
                float leaderLapTimestamp = leader.GetTimeUntilLap(completedLap);

                float lapTimeDelta = playerTotalSessionRaceTime - leaderLapTimestamp;
                LapTimeDeltaText.text = string.Format("+{0}", RaceHelpers.FormatTime(lapTimeDelta));
                LapTimeDeltaText.color = SlowerLapTimeTextColor;
            }
        }

        /// Best Lap this session.
        if (_playerFastestLapTimeThisSession == 0 || _playerFastestLapTimeThisSession > playerCurrentLapTime)
        {
            _playerFastestLapTimeThisSession = playerCurrentLapTime;
        }
    }

    public void AddTracker(AIAPI trackedCar)
    {
        TrackerManagerInstance.AddTracker(trackedCar);
    }

    public void HideCountdown()
    {
        CountdownImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Index 0 also plays the start sound, a negative index leaves the image as it is, and the last
    /// index restores the player's preferred controls. Each digit shown restarts its grow animation
    /// from 0.75 scale.
    /// </summary>
    public void UpdateCountdownValue(int spriteIndex)
    {
        if (spriteIndex == 0)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.startRace321);
        }

        if (spriteIndex >= 0)
        {
            _elapsedTimeAnimatingCountdown = 0;
            CountdownImage.gameObject.SetActive(true);
            CountdownImage.sprite = CountdownSprites[spriteIndex];
            CountdownImage.transform.localScale = new Vector2(COUNTDOWN_DIGIT_MIN_SCALE, COUNTDOWN_DIGIT_MIN_SCALE);
        }

        if (spriteIndex == CountdownSprites.Length-1)
        {
            FSGSingleton<PlayerAPI>.Instance.SetPreferredControls();
        }
    }
    #endregion

    #region Private
    private void OnVisorButtonClick()
    {
        // The returned count only decides the button state below; the sound and the analytics
        // event fire on every click.
        int remainingUses = FSGSingleton<PlayerAPI>.Instance.DirtScriptInstance.TryCleanScreen();

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.tearoff);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.PressCleanVisorButton, null);

        ///If (remainingUses <= 0), there are no more visorUses left. disable btn.
        if (remainingUses <= 0)
        {
            VisorButton.interactable = false;
        }
    }

    private void OnCameraButtonClick()
    {
        // The name of the returned Transform must match a CarCameraTypes member exactly, or
        // Enum.Parse throws. This keeps the saved camera location and the shadow state in line
        // with the view actually chosen.
        Transform newView = FSGSingleton<TrackManager>.Instance.IRDSCarCameraInstance.changeView();
        GameConstants.CarCameraTypes cameraLocation = (GameConstants.CarCameraTypes)Enum.Parse(typeof(GameConstants.CarCameraTypes),  newView.name);
        FSGSingleton<PlayerPreferencesManager>.Instance.SetCameraLocation(cameraLocation);
        FSGSingleton<PlayerAPI>.Instance.SetCarShadowsState();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnPauseButtonClick()
    {
        /// This is intentinoally not done via the UIManager
        FSGSingleton<ApplicationManager>.Instance.IsPaused = true;

        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.RaceOptionsScreen);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void SetupVisuals()
    {
        VisorButton.gameObject.SetActive(true);
        // With no player instance the button starts enabled; otherwise it follows whether the dirt
        // script still allows a clean.
        VisorButton.interactable = PlayerAPI.Instance == null ? true : PlayerAPI.Instance.DirtScriptInstance.CanVisorClean;
        LapTimeDeltaText.text = string.Empty;
        RecordLapTimeText.text = PlayerFastestLapTimeOverall == 0 ? EMPTY_DRIVER_NAME : RaceHelpers.FormatTime(PlayerFastestLapTimeOverall);
        /// Current LapTime
        CurrentLapTimeText.text = RaceHelpers.FormatTime(0f);

        UpdateLapPosition();
    }

    private void UpdateLapPosition()
    {
        // A missing car counts as lap 1, and the lap is clamped to 1..totalLaps, so the counter
        // never goes past the last lap.
        int lap = IRDSStatistics.CurrentCar == null ? 1 : IRDSStatistics.CurrentCar.GetLap();
        lap = Mathf.Clamp(lap, 1, IRDSStatistics.totalLaps);
        CurrentLapText.text = string.Format("<color=#ffff00ff>{0}</color>/{1}", lap,
            FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastLapsCount);
    }

    private void SetInitPositionVisuals()
    {
        // Every element is hidden first, so slots not filled below stay hidden.
        foreach (var element in InGamePositionElements)
        {
            element.gameObject.SetActive(false);
        }

        /// Not a race, hide all position visuals.
        if (PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.HotLaps)
        {
            CurrentPositionText.text = string.Format("-/-");
            /// Everything is disabled, don't do a positions update.
            return;
        }

        bool isMultiplayerRace = PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer;
        // Takes the larger of the opponent list plus the player and the network player list.
        int totalNumberOfCars = Mathf.Max(FSGSingleton<IRDSManagerFSGAssistant>.Instance.OtherPlayers.Count + 1, PhotonNetwork.playerList.Length); 
        // At most six slots with the IsIphoneX flag; otherwise one per element.
        int maxPositionVisuals = FSGSingleton<ApplicationManager>.Instance.IsIphoneX ? 6 : InGamePositionElements.Length;
        int numberOfPositionVisualsToUse = Mathf.Min(totalNumberOfCars, maxPositionVisuals);

        // gridPosNumber is treated as zero-based. The total is raised to at least the player's
        // slot, so the position never exceeds the total shown.
        int playerAdjustedStandardsGridPosition = FSGSingleton<ApplicationManager>.Instance.IRDSLoader.gridPosNumber + 1;
        CurrentPositionText.text = isMultiplayerRace ? EMPTY_DRIVER_NAME
            : string.Format("<color=#ffff00ff>{0}</color>/{1}", playerAdjustedStandardsGridPosition,
                Mathf.Max(playerAdjustedStandardsGridPosition, totalNumberOfCars));

        ///display top N[<=3] first positions, and then float the player position at the end of the panel.
        int numberOfTopPositions = totalNumberOfCars < 8 ? totalNumberOfCars : 3;
        for (int i = 0; i < numberOfPositionVisualsToUse; i++)
        {
            if (i < numberOfTopPositions)
            {
                string driver = isMultiplayerRace ? EMPTY_DRIVER_NAME : RaceHelpers.GetDriverOnGridPos(i);
                InGamePositionElements[i].SetValues(i + 1, driver);
            }
            else
            {
                // Back slots count from the last car. With 10 cars and 7 slots, slot 3 maps to
                // index 10 - (7 - 3) = 6, which is position 7, and slots 4 to 6 give positions 8
                // to 10.
                int currentIndex = totalNumberOfCars - (maxPositionVisuals - i);
                string driver = isMultiplayerRace ? EMPTY_DRIVER_NAME : RaceHelpers.GetDriverOnGridPos(currentIndex);
                InGamePositionElements[i].SetValues(currentIndex + 1, driver);
            }
        }
    }

    private void UpdateLatestHotLapsVisuals()
    {
        // Each pair is a lap number and its time, and slot i shows the i-th pair, so the count
        // returned must not exceed the number of elements.
        IEnumerable<KeyValuePair<int, float>> allLaps = FSGSingleton<PlayerAPI>.Instance.GetLastLaps(3);
        for (int i = 0; i < allLaps.Count(); ++i)
        {
            var lapTimeData = allLaps.ElementAt(i);
            InGamePositionElements[i].SetValues(lapTimeData.Key, RaceHelpers.FormatTime(lapTimeData.Value));
        }
    }

    private void UpdatePositionAreaVisuals()
    {
        int maxPositionVisuals = FSGSingleton<ApplicationManager>.Instance.IsIphoneX ? 6 : InGamePositionElements.Length;
        // Keys are zero-based race positions, as the ++position below shows, and the player's key
        // equals playerFinishedPosition.
        Dictionary<int, IRDSCarControllerAI> allDrivers = RaceHelpers.GetSubsetOfDriversToDisplay(maxPositionVisuals);
        ///Get player position in full list
        int playerFinishedPosition = RaceHelpers.GetPlayerFinishPosition(FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList());
        // The position is shown one-based over opponents plus the player. For example, index 2
        // with 7 opponents gives 3/8.
        CurrentPositionText.text = string.Format("<color=#ffff00ff>{0}</color>/{1}", (playerFinishedPosition + 1),
            FSGSingleton<IRDSManagerFSGAssistant>.Instance.OtherPlayers.Count + 1);

        for (int i = 0; i < allDrivers.Count; i++)
        {
            int position = allDrivers.ElementAt(i).Key;
            if (position == playerFinishedPosition)
            {
                // The player's row shows the name from preferences rather than the controller's
                // driver name.
                InGamePositionElements[i].SetValues(++position, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName);
            }
            else
            {
                string driverName = allDrivers.ElementAt(i).Value.GetDriverName();
                FSGDriver driverData = GameConstants.GetDriverData(driverName);
                // Names with driver data are replaced by RealName; unknown names are shown
                // unchanged.
                if (driverData != null)
                {
                    driverName = driverData.RealName;
                }
                InGamePositionElements[i].SetValues(++position, driverName);
            }
        }

        // Slots past the returned drivers are hidden, so rows from a larger field do not linger.
        if (InGamePositionElements.Length > allDrivers.Count)
        {
            for (int i = allDrivers.Count; i < InGamePositionElements.Length; i++)
            {
                InGamePositionElements[i].gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator<float> UpdateHighscore(float newHighScore)
    {
        float elapsedTime = 0;
        float TIME_DELTA = 0.01f;
        float animationTime = 0.75f;
        RecordLapTimeText.fontSize = 14;
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.statsupdate);

        yield return Timing.WaitForSeconds(animationTime);
        // With no previous record (0), the value jumps straight to the new time; otherwise it
        // eases toward it.
        if (PlayerFastestLapTimeOverall > 0)
        {
            while (elapsedTime < animationTime)
            {
                elapsedTime += TIME_DELTA;
                // Each step lerps from the already moved value with a growing fraction, so the
                // change slows near the target. At 0.01 s per step this takes about 75 steps,
                // after which the exact value is written below.
                PlayerFastestLapTimeOverall = Mathf.Lerp(PlayerFastestLapTimeOverall, newHighScore, elapsedTime / animationTime);
                RecordLapTimeText.text = RaceHelpers.FormatTime(PlayerFastestLapTimeOverall);
                yield return Timing.WaitForSeconds(TIME_DELTA);
            }
        }

        PlayerFastestLapTimeOverall = newHighScore;
        RecordLapTimeText.text = RaceHelpers.FormatTime(newHighScore);
        yield return Timing.WaitForSeconds(animationTime * 2);
        // The enlarged 14-point font stays for a further 1.5 s after the final value, then returns
        // to 12.
        RecordLapTimeText.fontSize = 12;
    }
    #endregion
}
