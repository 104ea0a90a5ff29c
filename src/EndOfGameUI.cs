/*
 * Runs the end-of-race screen, choosing the hot laps, single-player or multiplayer panel from the
 * last race mode in player preferences when Show(true) is called. The hot laps and single-player
 * panels are filled by coroutines that reveal one row every 0.45 seconds, then the personal best,
 * then the restart button; hiding the screen stops those coroutines. Multiplayer state lives in a
 * dictionary of finished players and a list of players who left early, and both are recreated on
 * each room join. While the multiplayer panel is active, Update rebuilds its rows about once a
 * second and starts the restart vote and network timer once every player still in the room has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSG.Log;
using FSG.Util.Helpers;
using MovementEffects;
using Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndOfGameUI : UIScreen
{
    #region Serialized fields
    [Header("Hot laps")]
    public GameObject MainBg;
    public GameObject HotLapsEndOfRaceBgGo;
    public HotLapsResultElement[] HotLapsResultElements;

    [Header("Single player")]
    public GameObject SinglePlayerEndOfRaceBgGo;
    public SinglePlayerResultElement[] SinglePlayerResultElements;
    public Sprite DefaultRaceResultBg;
    public Sprite PlayerRaceResultBg;

    [Header("Multi player")]
    public Color MPPlayerNameColor;
    public Color MPDefaultNameColor;
    public Sprite MPPlayerRaceResultBg;
    public Sprite MPDefaultRaceResultBg;
    public Color MPPlayerNameOutlineColor;
    public Color MPDefaultNameOutlineColor;
    public GameObject MultiPlayerEndOfRaceBgGo;
    public MultiPlayerResultElement[] MultiPlayerResultElements;
    
    [Header("Multi player - Warning screen")]
    public GameObject NotEnoughPlayersGo;
    public Button NotEnoughPlayersBgButton;
    public Button NotEnoughPlayersCloseButton;
    
    #endregion

    #region Private fields
    /// <summary>
    /// Handles are kept so that Show(false) can stop a reveal that is still running.
    /// </summary>
    private CoroutineHandle _setHotLapsResultsRoutine;
    private CoroutineHandle _setSinglePlayerResultsRoutine;
    /// <summary>
    /// Seconds since the screen was shown, reset to zero on hide; once it passes
    /// TIME_BEFORE_SHOWING_RESULTS, Update turns the main background button on.
    /// </summary>
    private float _elapsedTimeShowing;
    /// <summary>
    /// Set when the restart timer starts and cleared only by ClearMultiPlayerResults, so the timer
    /// starts at most once per showing; it also switches the button label to a countdown.
    /// </summary>
    private bool _isRestartTimerRunning;
    /// <summary>
    /// Collects frame time; at 1 second or more the rows are rebuilt and it drops to zero, so any
    /// leftover is discarded (a 0.4 s frame step refreshes at 1.2 s, then counts from zero again).
    /// </summary>
    private float _elapsedTimeSinceLastMPRefresh;
    private const float TIME_BEFORE_SHOWING_RESULTS = 3.0f;
    /// <summary>
    /// Names of players who left before finishing; these are shown as DNF rows after every other
    /// row.
    /// </summary>
    private List<string> _mpDidNotFinishPlayerNames;
    /// <summary>
    /// Keyed by Photon nickname; RefreshMultiplayerUI numbers the finished rows in the order this
    /// dictionary enumerates.
    /// </summary>
    private Dictionary<string, MPEndOfRacePlayerStatus> _mpFinishedPlayers;
    #endregion
    
    #region Common elements
    [Header("Common elements")]
    public Text TrackName;
    public Image TrackImage;
    public Button CloseGameButton;
    public Button RestartGameButton;
    public Text RestartGameButtonText;
    public Text RHSBestLapTimeEverText;
    #endregion

    #region Unity methods
    /// <summary>
    /// Passes the hot laps, single-player, common and warning-screen references to
    /// CheckReferenceSet; the multiplayer colours, sprites and rows are not passed.
    /// </summary>
    private void Awake()
    {
        this.CheckReferenceSet(MainBg);
        
        this.CheckReferenceSet(HotLapsEndOfRaceBgGo);
        this.CheckReferenceSet(HotLapsResultElements);
        this.CheckReferenceSet(DefaultRaceResultBg);
        this.CheckReferenceSet(PlayerRaceResultBg);
        
        this.CheckReferenceSet(SinglePlayerEndOfRaceBgGo);
        this.CheckReferenceSet(SinglePlayerResultElements);

        this.CheckReferenceSet(TrackName);
        this.CheckReferenceSet(TrackImage);
        this.CheckReferenceSet(CloseGameButton);
        this.CheckReferenceSet(RestartGameButton);
        this.CheckReferenceSet(RestartGameButtonText);
        this.CheckReferenceSet(RHSBestLapTimeEverText);
        
        this.CheckReferenceSet(NotEnoughPlayersGo);
        this.CheckReferenceSet(NotEnoughPlayersBgButton);
        this.CheckReferenceSet(NotEnoughPlayersCloseButton);
    }

    /// <summary>
    /// Each subscription here is removed one-for-one in OnDisable, so a disabled screen gets no
    /// room events or clicks; both warning-screen buttons share one close handler.
    /// </summary>
    private void OnEnable()
    {
        PhotonManager.OnJoinedRoomEvent += OnJoinedRoomEvent;
        CloseGameButton.onClick.AddListener(OnCloseButtonPressed);
        RestartGameButton.onClick.AddListener(OnRestartButtonPressed);
        PhotonManager.OnOtherPlayerLeftEvent += OnOtherPlayerLeftRoom;

        NotEnoughPlayersBgButton.onClick.AddListener(OnNotEnoughPlayersCloseButtonClick);
        NotEnoughPlayersCloseButton.onClick.AddListener(OnNotEnoughPlayersCloseButtonClick);
    }

    /// <summary>
    /// Does nothing while hidden. The background button appears about three seconds after showing,
    /// and the multiplayer block runs only when RefreshVisuals activated that panel.
    /// </summary>
    private void Update()
    {
        if (IsShowing)
        {
            _elapsedTimeShowing += Time.deltaTime;
            if (_elapsedTimeShowing > TIME_BEFORE_SHOWING_RESULTS)
            {
                MainBackgroundButton.gameObject.SetActive(true);
            }

            // Multiplayer rows have no coroutine; this polling is the only path that fills and
            // updates them.
            if (MultiPlayerEndOfRaceBgGo.activeSelf)
            {
                _elapsedTimeSinceLastMPRefresh += Time.deltaTime;
                if (_elapsedTimeSinceLastMPRefresh >= 1f)
                {
                    RefreshMultiplayerUI();
                    _elapsedTimeSinceLastMPRefresh = 0f;
                }
            }
        }
    }
    
    private void OnDisable()
    {
        PhotonManager.OnJoinedRoomEvent -= OnJoinedRoomEvent;
        CloseGameButton.onClick.RemoveListener(OnCloseButtonPressed);
        PhotonManager.OnOtherPlayerLeftEvent -= OnOtherPlayerLeftRoom;
        RestartGameButton.onClick.RemoveListener(OnRestartButtonPressed);
        
        NotEnoughPlayersBgButton.onClick.RemoveListener(OnNotEnoughPlayersCloseButtonClick);
        NotEnoughPlayersCloseButton.onClick.RemoveListener(OnNotEnoughPlayersCloseButtonClick);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Acts only on a change of state, so calling Show(true) again does not rerun the reveal or
    /// resend the analytics event. Showing builds the panel, sends the end-of-race event, fades
    /// vehicle sounds and scales MainBg; hiding stops any reveal, resets the show timer, clears
    /// multiplayer results and hides the background button.
    /// </summary>
    public void Show(bool state)
    {
        if (IsShowing != state)
        {
            IsShowing = state;
            if (IsShowing)
            {
                RefreshVisuals();
                FSGSingleton<AnalyticsManager>.Instance.SendEndOfRaceEvent();
                FSGSingleton<AudioManager>.Instance.FadeVehicleSounds(true);
                GameConstants.ScaleTransfromIfIphoneX(MainBg);
            }
            else
            {
                if (_setHotLapsResultsRoutine != null)
                {
                    Timing.KillCoroutines(_setHotLapsResultsRoutine);
                }
                if (_setSinglePlayerResultsRoutine != null)
                {
                    Timing.KillCoroutines(_setSinglePlayerResultsRoutine);
                }
                _elapsedTimeShowing = 0f;
                // This also clears the restart-timer flag so the next race can start its timer;
                // the DNF list is left for the next room join to reset.
                ClearMultiPlayerResults();
                MainBackgroundButton.gameObject.SetActive(false);
            }
        }
    }

    public void ShowNotEnoughPlayers(bool state)
    {
        NotEnoughPlayersGo.gameObject.SetActive(state);
    }

    /// <summary>
    /// Records a finisher once per nickname; a repeat call is ignored, so the first lap time stays.
    /// The time comes from the player's "BLT" property; without it an error is logged and
    /// FastestLapTime keeps whatever MPEndOfRacePlayerStatus sets by default.
    /// </summary>
    public void AddMultiplayerRaceResult(PhotonPlayer player)
    {
        if (_mpFinishedPlayers.ContainsKey(player.NickName))
        {
            return;
        }
        
        MPEndOfRacePlayerStatus newStatus = new MPEndOfRacePlayerStatus
        {
            CurrentPlayerStatus = MultiPlayerResultElement.CurrentPlayerStatus.Finished,
        };
        if (player.AllProperties.ContainsKey("BLT"))
        {
            // This unboxing cast needs the property to hold a boxed float; any other stored type,
            // double included, makes it throw InvalidCastException.
            newStatus.FastestLapTime = (float)player.AllProperties["BLT"];
            FSGDebug.LogFormat("Registering fastest lap time for {0}: {1}", player.NickName, newStatus.FastestLapTime);
        }
        else
        {
            FSGDebug.LogErrorFormat("No fastest lap time registered for {0}", player.NickName);
        }
        _mpFinishedPlayers.Add(player.NickName, newStatus);
    }

    /// <summary>
    /// Only Finished entries count, so a FinishedButLeft player does not, and the total is compared
    /// with the players still in the room. Example: three in the room, two finished gives 2 &lt; 3
    /// and nothing happens; when the third finishes, 3 &gt;= 3 enables the button, sets the flag
    /// and starts the PhotonManager timer. Called from every refresh and every player-left event.
    /// </summary>
    public void StartRestartTimerAndAllowVoteIfAllPlayersFinishedRace()
    {
        int finishedPlayersCount = 0;
        foreach (KeyValuePair<string, MPEndOfRacePlayerStatus> currentFinishedPlayer in _mpFinishedPlayers)
        {
            if (currentFinishedPlayer.Value.CurrentPlayerStatus == MultiPlayerResultElement.CurrentPlayerStatus.Finished)
            {
                finishedPlayersCount++;
            }
        }

        if (IsShowing && !_isRestartTimerRunning && finishedPlayersCount >= PhotonNetwork.playerList.Length)
        {
            // Empty text keeps the current label; RefreshMultiplayerUI writes the countdown text
            // on its next pass.
            SetRestartButtonState(true, string.Empty);
            _isRestartTimerRunning = true;
            PhotonManager.Instance.StartRestartTimer();
        }
    }

    /// <summary>
    /// Null or empty text leaves the label unchanged, which is why callers pass string.Empty to
    /// change only interactability.
    /// </summary>
    public void SetRestartButtonState(bool interectableState, string restartText = "")
    {
        RestartGameButton.interactable = interectableState;
        if (!string.IsNullOrEmpty(restartText))
        {
            RestartGameButtonText.text = string.Format(restartText);
        }
    }

    /// <summary>
    /// A new list replaces the old one; this runs on each room join.
    /// </summary>
    public void ClearDidNotFinishResults()
    {
        _mpDidNotFinishPlayerNames = new List<string>();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// The button is disabled first, so one press counts once. In multiplayer the other cars are
    /// removed, the camera target is cleared, the local car is removed, the tracker is cleaned up
    /// and a restart is registered with PhotonManager; other modes restart the game at once.
    /// </summary>
    private void OnRestartButtonPressed()
    {
        SetRestartButtonState(false, string.Empty);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        
        if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer)
        {
            IRDSCarControllerAI player = IRDSStatistics.CurrentCar;
            foreach (AIAPI otherPlayer in FSGSingleton<IRDSManagerFSGAssistant>.Instance.OtherPlayers)
            {
                IRDSPlaceCars.instance.RemoveCar(otherPlayer.CarControllerAiInstance, false);
            }
            TrackManager.Instance.IRDSCarCameraInstance.target = null;
            IRDSPlaceCars.instance.RemoveCar(player, false);
            FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.TrackerManagerInstance.Cleanup();
            PhotonManager.Instance.RegisterMeToRestart();
        }
        else
        {
            FSGSingleton<ApplicationManager>.Instance.RestartGame();
        }
    }

    /// <summary>
    /// The race is exited in every mode, and in multiplayer the Photon room is also left.
    /// </summary>
    private void OnCloseButtonPressed()
    {
        FSGSingleton<ApplicationManager>.Instance.ExitRace(false, false, true);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer)
        {
            PhotonManager.Instance.LeaveRoom();
        }
    }

    /// <summary>
    /// Fresh collections per room keep earlier rooms' results from carrying over; this is also
    /// where _mpFinishedPlayers is first created, so the multiplayer methods that read it depend on
    /// a room join made while this screen was enabled.
    /// </summary>
    private void OnJoinedRoomEvent(FSGRaceRoom obj)
    {
        ClearDidNotFinishResults();
        _mpFinishedPlayers = new Dictionary<string, MPEndOfRacePlayerStatus>();
    }

    /// <summary>
    /// A player who already finished stays listed but is marked FinishedButLeft and no longer
    /// counts; any other leaver becomes a DNF row. Example: three players, two finished, the third
    /// leaves mid-race, so the room has two and the count is 2, and the check below starts the
    /// timer.
    /// </summary>
    private void OnOtherPlayerLeftRoom(PhotonPlayer otherPlayer)
    {
        if (_mpFinishedPlayers.ContainsKey(otherPlayer.NickName))
        {
            _mpFinishedPlayers[otherPlayer.NickName].CurrentPlayerStatus = MultiPlayerResultElement.CurrentPlayerStatus.FinishedButLeft;
            FSGDebug.LogWarningFormat("Player {0} left the room AFTER finishing race so checking if we should start timer", otherPlayer.NickName);
        }
        else
        {
            _mpDidNotFinishPlayerNames.Add(otherPlayer.NickName);
            FSGDebug.LogWarningFormat("Player {0} left the room BEFORE finishing race so checking if we should start timer", otherPlayer.NickName);
        }
        
        
        StartRestartTimerAndAllowVoteIfAllPlayersFinishedRace();
    }

    /// <summary>
    /// Updates the vote label, then fills rows in three groups that share one position counter:
    /// finished players in dictionary order, then drivers from the track statistics who are neither
    /// finished nor DNF (shown as InRace), then DNF names. Example: two finished, one racing and
    /// one DNF give rows 1 and 2, then 3, then a fourth row that shows "DNF" in place of its
    /// number.
    /// </summary>
    private void RefreshMultiplayerUI()
    {
        if (_isRestartTimerRunning)
        {
            SetRestartButtonState(RestartGameButton.interactable, string.Format("VOTE RESTART - {0}s", PhotonManager.Instance.RemainingTimeToRestart));
        }
        else
        {
            SetRestartButtonState(RestartGameButton.interactable, string.Format("VOTE RESTART"));
        }
            
        int position = 0;
        foreach (KeyValuePair<string, MPEndOfRacePlayerStatus> finishedPlayer in _mpFinishedPlayers)
        {
            MultiPlayerResultElements[position].SetValues(position + 1, finishedPlayer.Key, finishedPlayer.Value);
            position++;
        }
        // Add unfinished players
        List<IRDSCarControllerAI> allDrivers = FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList();
        foreach (IRDSCarControllerAI currentDriver in allDrivers)
        {
            string currentDriverName = currentDriver.GetDriverName();
            // Statistics driver names are matched against Photon nicknames, so a driver counts as
            // finished only if GetDriverName returns the same string as NickName.
            if (!_mpFinishedPlayers.ContainsKey(currentDriverName) && !_mpDidNotFinishPlayerNames.Contains(currentDriverName))
            {
                MPEndOfRacePlayerStatus newStatus = new MPEndOfRacePlayerStatus
                {
                    CurrentPlayerStatus = MultiPlayerResultElement.CurrentPlayerStatus.InRace,
                };
                MultiPlayerResultElements[position].SetValues(position + 1, currentDriver.GetDriverName(), newStatus);
                position++;
            }
        }

        foreach (string didNotFinishPlayer in _mpDidNotFinishPlayerNames)
        {
            MPEndOfRacePlayerStatus newStatus = new MPEndOfRacePlayerStatus
            {
                CurrentPlayerStatus = MultiPlayerResultElement.CurrentPlayerStatus.DidNotFinish,
            };
            MultiPlayerResultElements[position].SetValues(position + 1, didNotFinishPlayer, newStatus);
            position++;
        }

        // The all-finished check runs on every refresh, so the vote can start without any
        // player-left event.
        StartRestartTimerAndAllowVoteIfAllPlayersFinishedRace();
    }
    
    /// <summary>
    /// Activates the panel for the stored race mode and starts its reveal; multiplayer rows are
    /// filled later by Update. The personal best, track image and track name below are set in every
    /// mode, including an unsupported one.
    /// </summary>
    private void RefreshVisuals()
    {
        switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode)
        {
            case GameConstants.RaceType.HotLaps:
                HotLapsEndOfRaceBgGo.SetActive(true);
                SetRestartButtonState(true, "RESTART");
                MultiPlayerEndOfRaceBgGo.SetActive(false);
                SinglePlayerEndOfRaceBgGo.SetActive(false);
                // The handle is stored so that Show(false) can stop this reveal midway.
                _setHotLapsResultsRoutine = Timing.RunCoroutine(SetHotLapsResults());
                break;
            case GameConstants.RaceType.SinglePlayer:
                HotLapsEndOfRaceBgGo.SetActive(false);
                SetRestartButtonState(true, "RESTART");
                SinglePlayerEndOfRaceBgGo.SetActive(true);
                MultiPlayerEndOfRaceBgGo.SetActive(false);
                _setSinglePlayerResultsRoutine = Timing.RunCoroutine(SetSinglePlayerResults());
                break;
            case GameConstants.RaceType.MultiPlayer:
                HotLapsEndOfRaceBgGo.SetActive(false);
                MultiPlayerEndOfRaceBgGo.SetActive(true);
                SinglePlayerEndOfRaceBgGo.SetActive(false);
                // Multiplayer restart stays off until every player has finished; see
                // StartRestartTimerAndAllowVoteIfAllPlayersFinishedRace. The button and the best
                // lap show at once, also when an earlier reveal was cut short.
                RestartGameButton.gameObject.SetActive(true);
                RHSBestLapTimeEverText.gameObject.SetActive(true);
                SetRestartButtonState(false, "VOTE RESTART");
                PhotonManager.Instance.SendEndOfGameMessageRPC();
                break;
            default:
                FSGDebug.LogErrorFormat("Race mode: {0} is not yet supported.", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode );
                break;
        }

        // A single statistics record from GetDetailsFor supplies both the best time and the track
        // used for the image and the name.
        PlayerStatistics.TrackCarPlayedData detailsForPlayerPref = FSGSingleton<PlayerStatisticsManager>.Instance.GetDetailsFor( );
        RHSBestLapTimeEverText.text = string.Format( "Personal Best: {0}", RaceHelpers.FormatTime( detailsForPlayerPref.BestTime ) );
        TrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack( detailsForPlayerPref.Track, UIManager.TrackIconType.Big );
        TrackName.text = detailsForPlayerPref.Track.Description();
    }

    /// <summary>
    /// The button and personal best are hidden first so they show only after the rows. All rows are
    /// turned off, then one is revealed per entry of SortedLapTimes, 0.45 s apart, stopping when
    /// rows run out. Example: three laps and five rows reveal at 0 s, 0.45 s and 0.9 s; the best
    /// time appears at 1.6 s and the button at 2.35 s.
    /// </summary>
    private IEnumerator<float> SetHotLapsResults()
    {
        RestartGameButton.gameObject.SetActive(false);
        RHSBestLapTimeEverText.gameObject.SetActive(false);
        
        var orderedResults = FSGSingleton<PlayerAPI>.Instance.SortedLapTimes;
        foreach (var hotLapsResultElement in HotLapsResultElements)
        {
            hotLapsResultElement.gameObject.SetActive(false);
        }
        
        int currentResult = 0;
        foreach (KeyValuePair<int, float> currentLapTime in orderedResults)
        {
            // The key is shown as the lap number and the value as a formatted time.
            HotLapsResultElements[currentResult].LapIndexText.text = string.Format("{0}", currentLapTime.Key);
            HotLapsResultElements[currentResult].LapTimeText.text = RaceHelpers.FormatTime(currentLapTime.Value);
            HotLapsResultElements[currentResult].gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(0.45f);
            currentResult++;
            // The wait comes before this check, so the last row is still followed by a 0.45 s
            // pause.
            if (currentResult >= HotLapsResultElements.Length)
            {
                break;
            }
        }

        yield return Timing.WaitForSeconds(0.25f);
        
        RHSBestLapTimeEverText.gameObject.SetActive(true);
        
        yield return Timing.WaitForSeconds(0.75f);
        RestartGameButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the first min(row count, driver count) positions of GetAllDriversList in list order.
    /// The player's row goes at the player's finish index, or is clamped to the last row. Example:
    /// 8 rows, 12 drivers, player at index 9: the count is 8 and the UI position is min(9, 7) = 7,
    /// so the last row shows position 10 and the 8th-placed driver is not shown. With no drivers,
    /// no rows are filled.
    /// </summary>
    private IEnumerator<float> SetSinglePlayerResults()
    {
        TurnOffAllSinglePlayerResultElements();
        RestartGameButton.gameObject.SetActive(false);
        RHSBestLapTimeEverText.gameObject.SetActive(false);

        List<IRDSCarControllerAI> allDrivers = FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList();
        int countOfResultsToShow = Mathf.Min(SinglePlayerResultElements.Length, allDrivers.Count);

        int playerFinishPosition = GetPlayerFinishPosition(allDrivers);
        int playerUIPosition = Mathf.Min(playerFinishPosition, countOfResultsToShow - 1);
        FSGDebug.LogWarningFormat("SetSinglePlayerResults Real player Pos: {0}. Player will be placed in {1}. Count of AI is {2} ", playerFinishPosition, playerUIPosition, countOfResultsToShow);

        for (int racePosition = 0; racePosition < countOfResultsToShow; racePosition++)
        {
            if (playerUIPosition == racePosition)
            {
                // The lap time is the player's own, also when the player was clamped.
                SinglePlayerResultElements[racePosition].SetValues(PlayerRaceResultBg, playerFinishPosition + 1, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName, allDrivers[playerFinishPosition].fastestLapTime);
            }
            else
            {
                // Other drivers show their real name from GetDriverData and their list index plus
                // one as their position.
                SinglePlayerResultElements[racePosition].SetValues(DefaultRaceResultBg, racePosition + 1, GameConstants.GetDriverData(allDrivers[racePosition].GetDriverName()).RealName, allDrivers[racePosition].fastestLapTime);                    
            }
            yield return Timing.WaitForSeconds(0.45f);
        }

        yield return Timing.WaitForSeconds(0.25f);

        RHSBestLapTimeEverText.gameObject.SetActive(true);

        yield return Timing.WaitForSeconds(0.75f);
        RestartGameButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The player is the first driver carrying a PlayerAPI component. If none is found, the last
    /// index is returned, which is -1 for an empty list.
    /// </summary>
    private int GetPlayerFinishPosition(List<IRDSCarControllerAI> raceDrivers)
    {
        for (int currentPosition = 0; currentPosition < raceDrivers.Count; currentPosition++)
        {
            if (raceDrivers[currentPosition].gameObject.GetComponent<PlayerAPI>() != null)
            {
                return currentPosition;
            }
        }
        FSGDebug.LogError("Player not found in list.");
        return raceDrivers.Count - 1;
    }

    /// <summary>
    /// Rows are hidden so a shorter result list leaves none of the previous race's rows on screen;
    /// SetValues turns each filled row back on.
    /// </summary>
    private void TurnOffAllSinglePlayerResultElements()
    {
        foreach (SinglePlayerResultElement currentResultElement in SinglePlayerResultElements)
        {
            currentResultElement.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The null check covers the time before any room join has created the dictionary.
    /// </summary>
    private void ClearMultiPlayerResults()
    {
        if (_mpFinishedPlayers != null)
        {
            _mpFinishedPlayers.Clear();
        }

        _isRestartTimerRunning = false;
        
        foreach (MultiPlayerResultElement currentResultElement in MultiPlayerResultElements)
        {
            currentResultElement.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Used by both the background button and the close button of the warning screen.
    /// </summary>
    private void OnNotEnoughPlayersCloseButtonClick()
    {
        ShowNotEnoughPlayers(false);
    }
    #endregion
}
