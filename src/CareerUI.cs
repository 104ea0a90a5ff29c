/*
 * Drives the career results screen. Showing it starts a coroutine chain that waits for career
 * stage data, animates each driver's points, reorders the ranking rows, and fades the country
 * flag, track image and progress dots before settling the next-race button. AnimateCareerResults
 * runs the other coroutines one after another using fixed waits rather than by awaiting them.
 * Their handles are kept in fields so KillAnimationRoutines can stop the whole chain on hide or
 * refresh. The career manager's current status picks the branch: races in progress, a completed
 * full career, or a finished or failed series.
 */
using System.Linq;
using FSG.Log;
using FSG.Util.Helpers;
using MovementEffects;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class CareerUI : UIScreen, InputManager.IInputHandler
{
    #region VARIABLES
    // CONSTANTS
    private const float TIME_BETWEEN_RANKING_RESULTS = 0.5f;
    /// <summary>
    /// Pause after a race ends before the menus return and the race is exited, used only when
    /// results are animated.
    /// </summary>
    private const float TIME_BEFORE_SHOWING_RESULTS = 3.0f;

    // PUBLIC FIELDS
    public Text RaceNameText;
    public Text RaceStatusText;
    public GameObject TopAreaGo;
    public Image RaceTrackImage;
    public Image DotsFillImage;
    public Mask CareerRankingsMask;
    public Button NextCareerRaceButton;
    public Text TimesCompletedCareerText;
    /// <summary>
    /// Ranking rows under the vertical layout group. A row's sibling index is its visual slot, and
    /// it can differ from its array index after an animated sort.
    /// </summary>
    public CareerRankingUIElement[] CareerPositionElements;
    public VerticalLayoutGroup CareerRankingsVerticalLayoutGroup;
    
    [Header("No Career Data")]
    public Image TimerBgImage;
    public Image TimerFgImage;

    [Header("Career Series")]
    public GameObject MapParentGameObject;
    public GameObject FireworksParentGo;
    public CanvasGroup USAFlagCanvasGroup;
    public CanvasGroup AustraliaFlagCanvasGroup;
    public CanvasGroup RaceTrackImageCanvasGroup;
    public Button CompletedCareerCloseButton;
    public GameObject CompletedCareerSeriesGo;
    public RectTransform NotchOffsetRectTransform;

    [Header("Career Trackers")]
    public CareerMapRaceElement[] CareerMapRaceElements;

    // PRIVATE FIELDS
    private bool _isOnFocus;
    private Button  _currentlySelectedObject;
    /// <summary>
    /// Selects the button only under keyboard controls, so the assigned value must be non-null
    /// whenever keyboard controls are on.
    /// </summary>
    private Button CurrentlySelectedObject {
        get { return _currentlySelectedObject; }
        set {
            _currentlySelectedObject = value;
            if (FSGSingleton<InputManager>.Instance.KeyboardControls) {
                FSGDebug.Log("Keyboard Controls are On so we show select");
                _currentlySelectedObject.Select();
            }
        }
    }

    /// <summary>
    /// Local position of each row slot as first laid out, indexed by rank slot. Animated moves use
    /// it as their target, so it must be captured before any row is moved.
    /// </summary>
    private List<Vector2> _rankingPositions;

    // OTHER HANDLE COROUTINE
    private CoroutineHandle _blendFlagImagesCoroutine;
    private CoroutineHandle _animateCareerResultsRoutine;
    private CoroutineHandle _updateCareerRankingsCoroutine;
    private CoroutineHandle _sortCareerRankingsCoroutine;
    #endregion

    //---------------------------------------------------
    #region UNITY
    private void Awake() {
        // Reports unassigned inspector references at load, before Start and OnEnable use them.
        MonobehaviourHelpers.CheckReferenceSet(this, TimerBgImage);
        MonobehaviourHelpers.CheckReferenceSet(this, TimerFgImage);

        MonobehaviourHelpers.CheckReferenceSet(this, RaceNameText);
        MonobehaviourHelpers.CheckReferenceSet(this, RaceTrackImage);
        MonobehaviourHelpers.CheckReferenceSet(this, DotsFillImage);
        MonobehaviourHelpers.CheckReferenceSet(this, FireworksParentGo);

        MonobehaviourHelpers.CheckReferenceSet(this, CareerRankingsMask);
        MonobehaviourHelpers.CheckReferenceSet(this, NextCareerRaceButton);
        MonobehaviourHelpers.CheckReferenceSet(this, TimesCompletedCareerText);
        MonobehaviourHelpers.CheckArrayReferenceSet(this, CareerPositionElements);
        MonobehaviourHelpers.CheckReferenceSet(this, CareerRankingsVerticalLayoutGroup);

        MonobehaviourHelpers.CheckReferenceSet(this, CompletedCareerSeriesGo);
        MonobehaviourHelpers.CheckReferenceSet(this, CompletedCareerCloseButton);

        MonobehaviourHelpers.CheckArrayReferenceSet(this, CareerMapRaceElements);
        
        MonobehaviourHelpers.CheckReferenceSet(this, NotchOffsetRectTransform);
    }

    private void Start() {
        // Reparents the screen under the main menu background button; the UI manager's menu
        // instance must already exist at Start.
        transform.SetParent(FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.MainBackgroundButton.transform);
        
        // Set Fireworks particle parent
        FireworksParentGo.transform.SetParent(CareerModeManager.Instance.transform.parent);
    }

    private void OnEnable() {
        // Listeners are added here and removed in OnDisable, so re-enabling the screen does not
        // register a click handler twice.
        NextCareerRaceButton.onClick.AddListener(StartNextRace);
        CompletedCareerCloseButton.onClick.AddListener(OnCompletedCareerCloseButtonClick);
    }

    private void OnDisable() {
        NextCareerRaceButton.onClick.RemoveListener(StartNextRace);
        CompletedCareerCloseButton.onClick.RemoveListener(OnCompletedCareerCloseButtonClick);
    }
    #endregion

    //---------------------------------------------------
    #region PUBLIC FUNCTIONS

    public void Show(bool state, bool animateResults) {
        // A repeated call with the current state does nothing; in particular, animateResults is
        // ignored while the screen is already showing.
        if ( IsShowing == state ) {
            return;
        }

        IsShowing = state;

        if ( IsShowing ) {
            // An animated show follows a finished race, so vehicle sounds fade out and the
            // end-of-race event is sent once here.
            if (animateResults) {
                FSGSingleton<AudioManager>.Instance.FadeVehicleSounds(true);
                FSGSingleton<AnalyticsManager>.Instance.SendEndOfRaceEvent();
            }

            RefreshVisuals(animateResults);
            
            GameConstants.ScaleTransfromIfIphoneX(MapParentGameObject, 0.6f);

            // Add border north of the Title
            if (FSGSingleton<ApplicationManager>.Instance.IsIphoneX) {
                // Widens the title area's top edge on the notched device layout.
                NotchOffsetRectTransform.offsetMin = new Vector2(10.0f, 0.0f);
                NotchOffsetRectTransform.offsetMax = new Vector2(0.0f, 70.0f);
            }

        } else { // if hide
            // Hiding drops the selection and stops every running coroutine, so none keeps writing
            // to the hidden rows.
            SetFocus(false);
            KillAnimationRoutines();
            FireworksParentGo.SetActive(false);
            CompletedCareerSeriesGo.gameObject.SetActive(false);

            // Any status other than a completed full career becomes InRaces, so the next show
            // takes the in-progress branch.
            if (CareerModeManager.Instance.CurrentCareerStatus != CareerModeManager.CareerStatus.CompletedFullCareer) {
                CareerModeManager.Instance.CurrentCareerStatus = CareerModeManager.CareerStatus.InRaces;
            }
            
        }

    }

    public void SetFocus(bool state) {
        if (state) {
            // Claims input for this screen and selects the next-race button; the selection only
            // shows when keyboard controls are on.
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
            CurrentlySelectedObject = NextCareerRaceButton;
        } else {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void OnInputCommand(InputManager.Command command) {
        if (!FSGSingleton<InputManager>.Instance.KeyboardControls) {
            return;
        }
    }

    public GameObject GetSelectedGameObject() {
        // Returns null until SetFocus(true) has assigned a button.
        return (CurrentlySelectedObject == null) ? (null) : (CurrentlySelectedObject.gameObject);
    }

    #endregion

    //---------------------------------------------------
    #region PRIVATE FUNCTIONS

    private void RefreshVisuals(bool animateResults) {
        // Stops any earlier chain first so two runs never drive the same rows at once.
        KillAnimationRoutines();
        // Slots are cached only once, on the first refresh, while rows still sit in their original
        // layout order.
        if (_rankingPositions == null) CacheRankingPositions();

        _animateCareerResultsRoutine = Timing.RunCoroutine(AnimateCareerResults(animateResults));
    }

    #region Animate career status
    private IEnumerator<float> AnimateCareerResults(bool animateResults) {
        if (animateResults) {
            // This screen is shown before the race is left; only after the delay do the menus come
            // back and the race exit.
            yield return Timing.WaitForSeconds(TIME_BEFORE_SHOWING_RESULTS);
            FSGSingleton<UIManager>.Instance.ParallaxUIInstance.Show(true);
            FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.Show(true);
            FSGSingleton<ApplicationManager>.Instance.ExitRace();
        }
        // The top area and the button stay off until the stage data has loaded and the branch
        // below has run.
        TopAreaGo.SetActive(false);
        NextCareerRaceButton.interactable = false;

        // Spins the timer 2 degrees every 0.1 s (about 20 degrees per second) until the manager
        // has stage data; there is no timeout.
        while (CareerModeManager.Instance.CareerStagesDataInstance == null) {
            TimerBgImage.gameObject.SetActive(true);
            TimerFgImage.transform.Rotate(Vector3.forward, -2.0f);
            yield return Timing.WaitForSeconds(0.1f);
        }
        TimerBgImage.gameObject.SetActive(false);

        // Stage data is indexed by the series id stored in the player's saved career status.
        CareerStageData currentStageData = CareerModeManager.Instance.CareerStagesDataInstance[CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId];
        
        // Uses the singular only for exactly one completion, e.g. "Career completed 1 time." but
        // "Career completed 0 times."
        TimesCompletedCareerText.text = string.Format("Career completed {0} {1}.", CareerModeManager.Instance.TimesCompletedCareerMode, (CareerModeManager.Instance.TimesCompletedCareerMode == 1)? "time" : "times");
        
        // Zero when not animating, so every pause based on it collapses.
        float waitTimeBetweenAnimations     = (animateResults)? 1.0f : 0.0f;

        yield return Timing.WaitForSeconds(waitTimeBetweenAnimations);

        // ANIMATE RESULTS
        if ( CareerModeManager.Instance.CurrentCareerStatus == CareerModeManager.CareerStatus.InRaces ) {
            // Points are animated first. The wait gives the points routine, which steps 0.5 s per
            // row, time to finish before rows are reordered.
            _updateCareerRankingsCoroutine  = Timing.RunCoroutine(UpdateCareerRankingPoints(currentStageData.CareerSeriesDriversAndScore, animateResults));
            yield return Timing.WaitForSeconds((animateResults)? ((currentStageData.CareerSeriesDriversAndScore.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);

            _sortCareerRankingsCoroutine    = Timing.RunCoroutine(SortCareerRankings(currentStageData.CareerSeriesDriversAndScore, animateResults));
            yield return Timing.WaitForSeconds((animateResults)? ((currentStageData.CareerSeriesDriversAndScore.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);

            // The flag, track and dots blend runs last. Only a 0.5 s pause follows it before the
            // button is set, so the blend can still be running then.
            _blendFlagImagesCoroutine       = Timing.RunCoroutine(BlendFlagAndTrackImages(currentStageData, animateResults));
            yield return Timing.WaitForSeconds(TIME_BETWEEN_RANKING_RESULTS);

            yield return Timing.WaitForSeconds(waitTimeBetweenAnimations);
            // After an animated run the button stays non-interactable here; a non-animated run
            // enables it.
            NextCareerRaceButton.interactable = !animateResults;
            yield return Timing.WaitForSeconds(waitTimeBetweenAnimations);

            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.CareerScreen);
        }
        else if ( CareerModeManager.Instance.CurrentCareerStatus == CareerModeManager.CareerStatus.CompletedFullCareer ) {
            if (animateResults) {
                // When animated, the full-career finish replays points and sorting, then shows
                // fireworks and the completion panel. The close button appears 3 s later so the
                // panel cannot be dismissed at once.
                _updateCareerRankingsCoroutine  = Timing.RunCoroutine(UpdateCareerRankingPoints(currentStageData.CareerSeriesDriversAndScore, animateResults));
                yield return Timing.WaitForSeconds((animateResults)? ((currentStageData.CareerSeriesDriversAndScore.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);

                _sortCareerRankingsCoroutine    = Timing.RunCoroutine(SortCareerRankings(currentStageData.CareerSeriesDriversAndScore, animateResults));
                yield return Timing.WaitForSeconds((animateResults)? ((currentStageData.CareerSeriesDriversAndScore.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);

                FireworksParentGo.gameObject.SetActive(true);
                CompletedCareerSeriesGo.gameObject.SetActive(true);
                CompletedCareerCloseButton.gameObject.SetActive(false);

                yield return Timing.WaitForSeconds(3f);
                CompletedCareerCloseButton.gameObject.SetActive(true);
            }
            
            // In both the animated and non-animated cases, map markers are cleared, the top area
            // shows the completion text, and racing is blocked.
            DisableTrackMapElements();
            TopAreaGo.gameObject.SetActive(true);
            NextCareerRaceButton.interactable = false;
            RaceStatusText.text = "You've completed career mode!";
            
            // Reset rankings in case user has not completed career before
            _updateCareerRankingsCoroutine  = Timing.RunCoroutine(UpdateCareerRankingPoints(currentStageData.CareerSeriesDriversAndScore, false));
            yield return Timing.WaitForSeconds((animateResults)? ((currentStageData.CareerSeriesDriversAndScore.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);
            _sortCareerRankingsCoroutine    = Timing.RunCoroutine(SortCareerRankings(currentStageData.CareerSeriesDriversAndScore, false));
        }
        else { // Entering CareerSeries for first time, restarting Career or failed series
            // Other statuses read the manager's cached series data instead of the current stage's
            // scores.
            _updateCareerRankingsCoroutine  = Timing.RunCoroutine(UpdateCareerRankingPoints(CareerModeManager.Instance.CachedSeriesData, animateResults));
            yield return Timing.WaitForSeconds((animateResults)? ((CareerModeManager.Instance.CachedSeriesData.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);

            _sortCareerRankingsCoroutine    = Timing.RunCoroutine(SortCareerRankings(CareerModeManager.Instance.CachedSeriesData, animateResults));
            yield return Timing.WaitForSeconds((animateResults)? ((CareerModeManager.Instance.CachedSeriesData.Count + 1) * TIME_BETWEEN_RANKING_RESULTS) : 0f);
            
            // A failed series goes to the warning screen; any other status here celebrates a
            // finished series with the fireworks and completion panel.
            if (CareerModeManager.Instance.CurrentCareerStatus == CareerModeManager.CareerStatus.FailedSeries) {
                yield return Timing.WaitForSeconds(waitTimeBetweenAnimations);

                FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.FailedCareerSeriesWarningScreen);
            } else {
                yield return Timing.WaitForSeconds(waitTimeBetweenAnimations);

                FireworksParentGo.gameObject.SetActive(true);
                CompletedCareerSeriesGo.gameObject.SetActive(true);
                CompletedCareerCloseButton.gameObject.SetActive(false);

                yield return Timing.WaitForSeconds(3f);
                CompletedCareerCloseButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Works only when animated. Each active row looks up its score by the name it displays, and
    /// the local player's row is looked up under the "(Player)" key instead. Every active row's
    /// name must therefore be a key. Inactive rows still take a 0.5 s step.
    /// </summary>
    private IEnumerator<float> UpdateCareerRankingPoints(Dictionary<string, int> currentStageResults, bool animateResults) {
        if (animateResults) {
            
            string myPlayerName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
            
            for (int i = 0; i < CareerPositionElements.Length; i++) {
                CareerRankingUIElement currentPositionElement = CareerPositionElements[i];

                if (currentPositionElement.gameObject.activeSelf) {
                    string driverName = currentPositionElement.DriverNameText.text;

                    if (string.Equals(driverName, myPlayerName)) {
                        currentPositionElement.AnimatePoints(currentStageResults["(Player)"]);
                    } else {
                        currentPositionElement.AnimatePoints(currentStageResults[driverName]);
                    }
                }

                yield return Timing.WaitForSeconds(TIME_BETWEEN_RANKING_RESULTS);
            }
        }
    }

    private IEnumerator<float> SortCareerRankings(Dictionary<string, int> currentStageResults, bool animateResults) {

        // Sort dictionary from highest to lower value
        var sortedRanking = currentStageResults.OrderByDescending(entry => entry.Value);

        if (animateResults) {
            
            // The mask and layout are turned off so rows can move freely to cached slot positions
            // and be seen outside the mask while moving.
            CareerRankingsMask.enabled = false;
            CareerRankingsVerticalLayoutGroup.enabled = false;
            
            for (int currentPositionIndex = 0; currentPositionIndex < CareerPositionElements.Length; currentPositionIndex++) {
                // A row whose name is not in the results keeps its own index as target and does
                // not move.
                int currentTargetPosition = currentPositionIndex;
                for (int currentCareerIndex = 0; currentCareerIndex < currentStageResults.Count; currentCareerIndex++) {
                    
                    // The target slot is the rank of the row's displayed name in the sorted
                    // results.
                    if ( string.Equals(CareerPositionElements[currentPositionIndex].DriverNameText.text, sortedRanking.ElementAt(currentCareerIndex).Key) ) {
                        currentTargetPosition = currentCareerIndex;
                        break;
                    }
                }

                // Hide last deltas if any
                CareerPositionElements[currentPositionIndex].ResetPointsDeltaText();

                // Animate only if we have to move
                if (currentTargetPosition != currentPositionIndex && currentTargetPosition != CareerPositionElements[currentPositionIndex].transform.GetSiblingIndex()) {

                    // Moves only when the target differs from both the row's array index and its
                    // current slot. Example: row 2 whose driver now leads gets target 0, label
                    // "1", and glides to _rankingPositions[0].
                    CareerPositionElements[currentPositionIndex].UpdateRankingPosition(currentTargetPosition + 1);

                    FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.tabChange);
                    CareerPositionElements[currentPositionIndex].AnimatePosition(_rankingPositions[currentTargetPosition]);
                    
                    // Move out of flow to allow other elements to reposition
                    CareerPositionElements[currentPositionIndex].transform.SetSiblingIndex(CareerPositionElements.Length);
                    // The row was made the last sibling so it is out of the others' order while it
                    // glides; 0.6 s covers one move.
                    yield return Timing.WaitForSeconds(TIME_BETWEEN_RANKING_RESULTS + 0.1f);

                    // Reinserts the row at its target slot, then enables the layout for 0.1 s so
                    // the other rows reflow around it. The layout is disabled again before the
                    // next row moves.
                    CareerPositionElements[currentPositionIndex].transform.SetSiblingIndex(currentTargetPosition);
                    CareerRankingsVerticalLayoutGroup.enabled = true;
                    yield return Timing.WaitForSeconds(0.1f);
                    CareerRankingsVerticalLayoutGroup.enabled = false;

                    FSGDebug.LogWarningFormat("Player {0} {1} Position changed from {2} to {3}", 
                                                            CareerPositionElements[currentPositionIndex].DriverNameText.text,
                                                            (currentTargetPosition < currentPositionIndex) ? "improved." : "did worse.",
                                                            currentPositionIndex + 1,
                                                            currentTargetPosition + 1);

                } // else : No need to animate
                // The rank label is set whether or not the row moved.
                CareerPositionElements[currentPositionIndex].UpdateRankingPosition(currentTargetPosition + 1);
            }
            // Waits one frame before restoring the mask and layout, which then snap rows to their
            // final slots.
            yield return 0.0f;
            CareerRankingsMask.enabled = true;
            CareerRankingsVerticalLayoutGroup.enabled = true;
        } else {
            // Non-animated: the i-th highest driver is written into element i at sibling i. This
            // needs at least as many rows as result entries.
            for (int i = 0; i < currentStageResults.Count; i++) {
                CareerPositionElements[i].transform.SetSiblingIndex(i);
                CareerPositionElements[i].SetValues(sortedRanking.ElementAt(i).Key, sortedRanking.ElementAt(i).Value);
            }
        }
    }

    private IEnumerator<float> BlendFlagAndTrackImages(CareerStageData currentStageData, bool animateResults) {
        string seriesName = currentStageData.SeriesId.Description();
        GameConstants.Tracks currentCareerTrack = CareerModeManager.Instance.GetCurrentRaceTrack();

        float targetDotsFill = GetDotsFillValueForTrack(currentCareerTrack);
        // Only DownUnderSpeedway counts as Australia; every other track shows the USA flag.
        bool isInAustralia = (currentCareerTrack == GameConstants.Tracks.DownUnderSpeedway);
        string country = (isInAustralia)? "Australia" : "USA";
        // The saved index is a numeric string counted from zero, so "3" is shown as race 4 of 12;
        // non-numeric text makes int.Parse throw.
        int raceIndex = int.Parse(CareerModeManager.Instance.PlayerCareerStatusDataInstance.RaceSeriesIndex) + 1;
        if (animateResults) {
            float elapsedTimeInAnimation = 0.0f;
            
            // We do not want to play an animation if the flag does not change!
            if ( ((Mathf.Approximately(USAFlagCanvasGroup.alpha, 1.0f) && isInAustralia) || 
                  Mathf.Approximately(AustraliaFlagCanvasGroup.alpha, 1.0f) && !isInAustralia) ) {

                // Fades only when the other country's flag is fully visible, i.e. the country
                // changed since the last run.
                FSGDebug.LogFormat("Animating flag change. USA alpha: {0}. Aus Alpha: {1}. Is in Aus: {2}", USAFlagCanvasGroup.alpha, AustraliaFlagCanvasGroup.alpha, isInAustralia);

                FSGSingleton<AudioManager>.Instance.PlaySound((isInAustralia)? SoundNames.australiaFlap : SoundNames.usaFlap);
                // Steps every 0.1 s, giving fractions 0.2, 0.4, … up to about 1. One flag's alpha
                // rises while the other falls by the same amount.
                while (elapsedTimeInAnimation < 0.5f) {
                    elapsedTimeInAnimation += 0.1f;
                    float deltaLerp = elapsedTimeInAnimation / 0.5f;

                    USAFlagCanvasGroup.alpha = (isInAustralia) ? (1.0f - deltaLerp) : (deltaLerp);
                    AustraliaFlagCanvasGroup.alpha = (isInAustralia) ? (deltaLerp) : (1.0f - deltaLerp);

                    yield return Timing.WaitForSeconds(0.1f);
                }
            } else {
                FSGDebug.LogWarningFormat("NOT Animating flag change. USA alpha: {0}. Aus Alpha: {1}. Is in Aus: {2}", USAFlagCanvasGroup.alpha, AustraliaFlagCanvasGroup.alpha, isInAustralia);
            }

            elapsedTimeInAnimation = 0.0f;
            // The new track sprite is set while the image is hidden, then faded in over about 0.5
            // s.
            RaceTrackImageCanvasGroup.alpha = 0.0f;
            RaceTrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(currentCareerTrack, UIManager.TrackIconType.Small);

            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.seriesname);
            // Cross fade track images
            while (elapsedTimeInAnimation < 0.5f) {
                elapsedTimeInAnimation += 0.1f;
                yield return Timing.WaitForSeconds(0.1f);

                RaceTrackImageCanvasGroup.alpha = elapsedTimeInAnimation / 0.5f;
            }

            elapsedTimeInAnimation = 0.0f;
            while (elapsedTimeInAnimation < 1.0f) {
                elapsedTimeInAnimation += 0.1f;
                yield return Timing.WaitForSeconds(0.1f);
                // Lerps from the current fill with t growing to 1, so it eases out. Example: from
                // 0.43 toward 0.535, the first step gives 0.4405, and the last step lands on the
                // target.
                DotsFillImage.fillAmount = Mathf.Lerp(DotsFillImage.fillAmount, targetDotsFill, elapsedTimeInAnimation/1.0f);
            }

            yield return Timing.WaitForSeconds(0.5f);
            SetCurrentTrackMapElement(currentCareerTrack);
            yield return Timing.WaitForSeconds(0.5f);
            RaceStatusText.text = string.Format("{0} - <color=#FFFFFF>{1}</color>     RACE <size=18><color=#FFFFFF>{2}</color> / <color=#FFFFFF>12</color></size>", country, seriesName, raceIndex);
            yield return Timing.WaitForSeconds(1.0f);
        }

        // Final state is applied on both paths. Flags set to exactly 0 or 1 keep the next run's
        // Approximately check reliable, and the fill is snapped to its target.
        yield return 0.0f;
        SetCurrentTrackMapElement(currentCareerTrack);
        DotsFillImage.fillAmount = targetDotsFill;
        USAFlagCanvasGroup.alpha = (isInAustralia) ? (0) : (1);
		AustraliaFlagCanvasGroup.alpha = (isInAustralia) ? (1) : (0);
        RaceTrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(currentCareerTrack, UIManager.TrackIconType.Small);
        RaceStatusText.text = string.Format("{0} - <color=#FFFFFF>{1}</color>     RACE <size=16><color=#FFFFFF>{2}</color> / <color=#FFFFFF>12</color></size>", country, seriesName, raceIndex);
        RaceNameText.text = seriesName;
        TopAreaGo.SetActive(true);
    }
    #endregion

    private void KillAnimationRoutines() {
        // Stops each stored coroutine handle.
        if (_animateCareerResultsRoutine != null) {Timing.KillCoroutines(_animateCareerResultsRoutine);}

        if (_updateCareerRankingsCoroutine != null) {Timing.KillCoroutines(_updateCareerRankingsCoroutine);}

        if (_sortCareerRankingsCoroutine != null) {Timing.KillCoroutines(_sortCareerRankingsCoroutine);}
        
        if (_blendFlagImagesCoroutine != null) {Timing.KillCoroutines(_blendFlagImagesCoroutine);}
    }

    private void StartNextRace() {
        FSGSingleton<ApplicationManager>.Instance.LoadNextCareerTrackScene();
    }

    private void OnCompletedCareerCloseButtonClick() {
        // Closing the completion panel applies the same status reset as hiding, then asks the UI
        // manager for the career screen.
        if ( CareerModeManager.Instance.CurrentCareerStatus != CareerModeManager.CareerStatus.CompletedFullCareer) {
            CareerModeManager.Instance.CurrentCareerStatus = CareerModeManager.CareerStatus.InRaces;
        }

        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.CareerScreen);
    }

    private void CacheRankingPositions() {
        // Rebuilds the slot list from each row's current local position, so slot i is where row i
        // sits now.
        _rankingPositions = new List<Vector2>();
        for (int i = 0; i < CareerPositionElements.Length; i++) {
            _rankingPositions.Add(CareerPositionElements[i].transform.localPosition);
        }
    }

    /// <summary>
    /// Fraction of the progress dots line filled for each career track. An unsupported track logs a
    /// warning and returns 0, the same as the first track.
    /// </summary>
    private float GetDotsFillValueForTrack(GameConstants.Tracks track) {
        switch(track) {
            case GameConstants.Tracks.CushinPushin:
                return 0.0f;
            case GameConstants.Tracks.ElbowsUp:
                return 0.43f;
            case GameConstants.Tracks.Floodplains:
                return 0.535f;
            case GameConstants.Tracks.TheClip:
                return 0.615f;
            case GameConstants.Tracks.DTM:
                return 0.745f;
            case GameConstants.Tracks.DownUnderSpeedway:
                return 1.0f;
            default:
                FSGDebug.LogWarningFormat("Track {0} is not supported in career.", track);
                return 0.0f;
        }
    }

    private void SetCurrentTrackMapElement(GameConstants.Tracks currentCareerTrack) {
        foreach (CareerMapRaceElement eachElement in CareerMapRaceElements) {
            // Every marker for the current track is lit; all others are turned off.
            bool shouldPlay = (eachElement.CareerTrack == currentCareerTrack);

            // Glow image should pulse
            eachElement.GlowImage.gameObject.SetActive(shouldPlay);
            
            // Unlocked image should animate once if not active before
            bool alreadyActive = eachElement.TrackerUnlockedImage.gameObject.activeSelf;
            
            // Active state has changed from previous one
            if (alreadyActive != shouldPlay) {
                // The animation plays whenever a marker's unlocked state flips, whether it turns
                // on or off.
                eachElement.TrackerUnlockedImage.gameObject.SetActive(shouldPlay);
                eachElement.PlayAnimation();
            }
        }
    }

    private void DisableTrackMapElements() {
        foreach (CareerMapRaceElement eachElement in CareerMapRaceElements) {
            
            // Turned off without playing animations, so a later SetCurrentTrackMapElement sees
            // them inactive and plays the unlock for the current track.
            eachElement.GlowImage.gameObject.SetActive(false);
            
            eachElement.TrackerUnlockedImage.gameObject.SetActive(false);
        }
    }
    #endregion
}
