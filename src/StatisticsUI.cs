/*
 * Shows the player's statistics screen. On show it fills in the favourites and player name at
 * once, then starts count-up animations for play time, XP, races and laps, and the win-placement
 * bars, each started 1.15 s after the one before. Each animation is a MovementEffects coroutine
 * that advances its own elapsed-time field by a fixed 0.08 s step and scales the final value by
 * the clamped fraction of 0.4 s. Hiding the screen kills every coroutine handle, restores
 * placeholder dashes and empty bars, resets the elapsed fields so the next show counts up from
 * zero, and puts back the last played car in the car render texture. The close button and the
 * shared background button both return to the previous screen.
 */
using FSG.Log;
using FSG.Util.Helpers;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsUI : UIScreen
{
    #region Member & Property Declarations
    [Header("Generic")]
    public Button CloseButton;
    public GameObject BgGameObject;

    [Header("Favourites")]
    public Image FavouriteTrackImage;
    public Text FavouriteDriverText;

    [Header("Stats")]
    public Text XPCountText;
    public Text XPLevelText;
    
    public Text PlayTimeText;
    public Text PlayerNameText;
    public Text RaceCompletedText;
    public Text TotalLapsCompletedText;

    [Header("GameWins")]
    public Text FirstPlaceWinsText;
    public Text SecondPlaceWinsText;
    public Text ThirdPlaceWinsText;
    public Text OthersPlaceWinsText;
    public Image FirstPlaceSlider;
    public Image SecondPlaceSlider;
    public Image ThirdPlaceSlider;
    public Image OthersPlaceSlider;

    /// <summary>
    /// Progress of each count-up; its loop exits once this reaches TIME_TO_ANIMATE_ELEMENT, so it
    /// must be reset to 0 before that animation can run again.
    /// </summary>
    private float _elapsedTimeAnimatingXp;
    private float _elapsedTimeAnimatingWinSliders;
    private float _elapsedTimeAnimatingPlayTime;
    private float _elapsedTimeAnimatingRaceAndLapsCompleted;
    private const float TIME_STEP = 0.08f;
    /// <summary>
    /// Smallest bar fill, so a placement with no wins still shows a sliver instead of an empty bar.
    /// </summary>
    private const float MIN_WIN_SLIDER_VALUE = 0.02f;
    private const float TIME_TO_ANIMATE_ELEMENT = 0.4f;
    /// <summary>
    /// Pause added after one animation's 0.4 s run before the next starts, giving 1.15 s between
    /// starts.
    /// </summary>
    private const float WAIT_TIME_BETWEEN_ANIMATIONS = 0.75f;
    /// <summary>
    /// Handles kept so that Show(false) can stop animations that are still running or still waiting
    /// to start.
    /// </summary>
    private CoroutineHandle _setXPStatsCoroutineHandle;
    private CoroutineHandle _setWinsSlidersCoroutineHandle;
    private CoroutineHandle _setPlayTimeTextCoroutineHandle;
    private CoroutineHandle _refreshStatisticsDataCoroutineHandle;
    private CoroutineHandle _setRaceAndLapsCompletedCoroutineHandle;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, XPCountText);
        MonobehaviourHelpers.CheckReferenceSet(this, XPLevelText);
        MonobehaviourHelpers.CheckReferenceSet(this, CloseButton);
        MonobehaviourHelpers.CheckReferenceSet(this, BgGameObject);
        MonobehaviourHelpers.CheckReferenceSet(this, PlayTimeText);
        MonobehaviourHelpers.CheckReferenceSet(this, PlayerNameText);
        MonobehaviourHelpers.CheckReferenceSet(this, RaceCompletedText);
        MonobehaviourHelpers.CheckReferenceSet(this, FavouriteTrackImage);
        MonobehaviourHelpers.CheckReferenceSet(this, FavouriteDriverText);
        MonobehaviourHelpers.CheckReferenceSet(this, TotalLapsCompletedText);

        MonobehaviourHelpers.CheckReferenceSet(this, FirstPlaceWinsText);
        MonobehaviourHelpers.CheckReferenceSet(this, SecondPlaceWinsText);
        MonobehaviourHelpers.CheckReferenceSet(this, ThirdPlaceWinsText);
        MonobehaviourHelpers.CheckReferenceSet(this, OthersPlaceWinsText);
        MonobehaviourHelpers.CheckReferenceSet(this, FirstPlaceSlider);
        MonobehaviourHelpers.CheckReferenceSet(this, SecondPlaceSlider);
        MonobehaviourHelpers.CheckReferenceSet(this, ThirdPlaceSlider);
        MonobehaviourHelpers.CheckReferenceSet(this, OthersPlaceSlider);
    }

    private void OnEnable()
    {
        // Added here and removed in OnDisable, so each enable registers the listener once and it
        // does not pile up.
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
        MainBackgroundButton.onClick.AddListener(OnCloseButtonClicked);
    }

    private void OnDisable()
    {
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        MainBackgroundButton.onClick.RemoveListener(OnCloseButtonClicked);
    }
    #endregion

    #region UIScreen Overriden Methods

    private void OnCloseButtonClicked()
    {
        // Returns to whichever screen UIManager treats as previous and plays the close sound;
        // tapping the background does the same.
        FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    public void Show(bool state)
    {
        // If the current state is the same, return.
        if(IsShowing == state) {
            return;
        }
        IsShowing = state;

        if(IsShowing) {
            GameConstants.ScaleTransfromIfIphoneX(BgGameObject);
            // Runs before the refresh coroutine starts, so the play-time count-up reads the
            // statistics after this update.
            FSGSingleton<PlayerStatisticsManager>.Instance.AddMinutesPlayed();
            _refreshStatisticsDataCoroutineHandle = Timing.RunCoroutine(_RefreshStatisticsData());
        } else {
            // Killing the refresh coroutine as well cancels the stages it has not started yet, so
            // none of them write to the texts after they are reset below.
            Timing.KillCoroutines(_setXPStatsCoroutineHandle);
            Timing.KillCoroutines(_setWinsSlidersCoroutineHandle);
            Timing.KillCoroutines(_setPlayTimeTextCoroutineHandle);
            Timing.KillCoroutines(_refreshStatisticsDataCoroutineHandle);
            Timing.KillCoroutines(_setRaceAndLapsCompletedCoroutineHandle);

            PlayTimeText.text = "-";
            XPCountText.text = "-";
            XPLevelText.text = "-";
            RaceCompletedText.text = "-";
            TotalLapsCompletedText.text = "-";
            FirstPlaceWinsText.text = "-";
            SecondPlaceWinsText.text = "-";
            ThirdPlaceWinsText.text = "-";
            OthersPlaceWinsText.text = "-";
            FirstPlaceSlider.fillAmount = 0.0f;
            SecondPlaceSlider.fillAmount = 0.0f;
            ThirdPlaceSlider.fillAmount = 0.0f;
            OthersPlaceSlider.fillAmount = 0.0f;

            // Without these resets each loop condition would already be false, and the next show
            // would leave the dashes in place.
            _elapsedTimeAnimatingXp = 0.0f;
            _elapsedTimeAnimatingPlayTime = 0.0f;
            _elapsedTimeAnimatingWinSliders = 0.0f;
            _elapsedTimeAnimatingRaceAndLapsCompleted = 0.0f;

            // Puts back the last played car and its driver, replacing the car that
            // _SetFavouriteDriver rendered for the favourite driver.
            GameConstants.CarTypes prevCarType = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType;
            FSGSingleton<CarRenderTexture>.Instance.SetCarTexture(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.GetDriverForCarType(prevCarType), prevCarType);
        }

        // Set the bg's gameobject to active in Hierarchy
        MainBackgroundButton.gameObject.SetActive(state);
    }
    #endregion

    #region Private Methods
    private IEnumerator<float> _RefreshStatisticsData()
    {
        _SetFavouriteTrack();
        _SetFavouriteDriver();
        PlayerNameText.text = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        _setPlayTimeTextCoroutineHandle = Timing.RunCoroutine(_SetPlayTimeText());

        // Waits 0.75 + 0.4 = 1.15 s before starting XP, and the next two stages use the same
        // delay, so the win bars start about 3.45 s after showing.
        yield return Timing.WaitForSeconds(WAIT_TIME_BETWEEN_ANIMATIONS + TIME_TO_ANIMATE_ELEMENT);

        _setXPStatsCoroutineHandle = Timing.RunCoroutine(_SetXPStats());

        yield return Timing.WaitForSeconds(WAIT_TIME_BETWEEN_ANIMATIONS + TIME_TO_ANIMATE_ELEMENT);

        _setRaceAndLapsCompletedCoroutineHandle = Timing.RunCoroutine(_SetRaceAndLapsCompleted());

        yield return Timing.WaitForSeconds(WAIT_TIME_BETWEEN_ANIMATIONS + TIME_TO_ANIMATE_ELEMENT);

        _setWinsSlidersCoroutineHandle = Timing.RunCoroutine(_SetWinsSliders());
    }

    private IEnumerator<float> _SetXPStats()
    {
        // The step that brings elapsed to 0.4 or past has its fraction clamped to 1, so the last
        // text shows the exact value; there are about five steps, 0.08 s apart.
        while(_elapsedTimeAnimatingXp < TIME_TO_ANIMATE_ELEMENT) {
            _elapsedTimeAnimatingXp += TIME_STEP;
            float delta = Mathf.Clamp01(_elapsedTimeAnimatingXp / TIME_TO_ANIMATE_ELEMENT);

            XPCountText.text = $"XP: {FSGSingleton<ExperienceManager>.Instance.CurrentExp * delta:0}";
            // Shows GetPlayerLevel() + 1, so level 0 appears as 1; the :0 format rounds the scaled
            // value to a whole number.
            XPLevelText.text = $"XP Level: {(FSGSingleton<ExperienceManager>.Instance.GetPlayerLevel() + 1) * delta:0}";

            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);

            yield return Timing.WaitForSeconds(TIME_STEP);
        }
    }

    private IEnumerator<float> _SetWinsSliders()
    {
        var totalRacesCompleted = FSGSingleton<PlayerStatisticsManager>.Instance.GetRacesComplete();
        Vector4 winSliders = FSGSingleton<PlayerStatisticsManager>.Instance.GetNormalizedWinPercentage();
        while(_elapsedTimeAnimatingWinSliders < TIME_TO_ANIMATE_ELEMENT) {
            _elapsedTimeAnimatingWinSliders += TIME_STEP;
            float delta = Mathf.Clamp01(_elapsedTimeAnimatingWinSliders / TIME_TO_ANIMATE_ELEMENT);

            // The Vector4 components map w to first place, x to second, y to third and z to
            // others; e.g. 20 races with w = 0.25 ends at 5 first-place wins.
            FirstPlaceWinsText.text = $"{(totalRacesCompleted * winSliders.w * delta):0}";
            SecondPlaceWinsText.text = $"{(totalRacesCompleted * winSliders.x * delta):0}";
            ThirdPlaceWinsText.text = $"{(totalRacesCompleted * winSliders.y * delta):0}";
            OthersPlaceWinsText.text = $"{(totalRacesCompleted * winSliders.z * delta):0}";

            // Bar fills use at least 0.02 each, while the counts above use the raw fractions, so a
            // bar can show a sliver next to a count of 0.
            Vector4 winSlidersMinValues = new Vector4 {
                w = Mathf.Max(MIN_WIN_SLIDER_VALUE, winSliders.w),
                x = Mathf.Max(MIN_WIN_SLIDER_VALUE, winSliders.x),
                y = Mathf.Max(MIN_WIN_SLIDER_VALUE, winSliders.y),
                z = Mathf.Max(MIN_WIN_SLIDER_VALUE, winSliders.z)
            };
            FirstPlaceSlider.fillAmount = winSlidersMinValues.w * delta;
            SecondPlaceSlider.fillAmount = winSlidersMinValues.x * delta;
            ThirdPlaceSlider.fillAmount = winSlidersMinValues.y * delta;
            OthersPlaceSlider.fillAmount = winSlidersMinValues.z * delta;

            // The update sound plays on a step only if some bar's fraction is at least 1.
            if(winSlidersMinValues.w >= 1.0f || winSlidersMinValues.x >= 1.0f || winSlidersMinValues.y >= 1.0f || winSlidersMinValues.z >= 1.0f) {
                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);
            }

            yield return Timing.WaitForSeconds(TIME_STEP);
        }
    }

    private IEnumerator<float> _SetPlayTimeText()
    {
        while(_elapsedTimeAnimatingPlayTime < TIME_TO_ANIMATE_ELEMENT) {
            _elapsedTimeAnimatingPlayTime += TIME_STEP;
            float delta = Mathf.Clamp01(_elapsedTimeAnimatingPlayTime / TIME_TO_ANIMATE_ELEMENT);

            // Read again on every step, and clamped so a negative value shows as 0.
            int playTime = Mathf.Max(0, FSGSingleton<PlayerStatisticsManager>.Instance.GetTimePlayedInMinutes());
            // Under 120 minutes the count is in minutes; e.g. 90 counts up to "90 minutes played".
            if(playTime < 120) {
                PlayTimeText.text = $"{playTime * delta:0} minutes played";
            } else {
                // playTime / 60 is integer division done before the float conversion, so 150
                // minutes becomes 2 and shows "2 hours played"; 179 also shows 2.
                float roundedValue = playTime / 60;
                PlayTimeText.text = $"{Mathf.RoundToInt(roundedValue * delta):0} hours played";
            }

            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);

            yield return Timing.WaitForSeconds(TIME_STEP);
        }
    }

    private IEnumerator<float> _SetRaceAndLapsCompleted()
    {
        while(_elapsedTimeAnimatingRaceAndLapsCompleted < TIME_TO_ANIMATE_ELEMENT) {
            _elapsedTimeAnimatingRaceAndLapsCompleted += TIME_STEP;
            float delta = Mathf.Clamp01(_elapsedTimeAnimatingRaceAndLapsCompleted / TIME_TO_ANIMATE_ELEMENT);

            // Both totals are read again from PlayerStatisticsManager on every step.
            RaceCompletedText.text = $"{FSGSingleton<PlayerStatisticsManager>.Instance.GetRacesComplete() * delta:0} races completed";
            TotalLapsCompletedText.text = $"{FSGSingleton<PlayerStatisticsManager>.Instance.GetTotalLapsDone() * delta:0} laps completed";

            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);

            yield return Timing.WaitForSeconds(TIME_STEP);
        }
    }

    private void _SetFavouriteDriver()
    {
        GameConstants.Driver favRacer = FSGSingleton<PlayerStatisticsManager>.Instance.GetMostPlayedDriver();
        GameConstants.CarTypes favCarType = FSGSingleton<PlayerStatisticsManager>.Instance.GetMostPlayedCarType();
        var driverRealName = GameConstants.GetDriverData(favRacer).RealName;
        FavouriteDriverText.text = driverRealName;
        var carTypeForDriver = GameConstants.GetCarTypeForDriver(favRacer);
        // If the most-played car type differs from the one GetCarTypeForDriver returns for the
        // favourite driver, a warning is logged and the driver's car type is used for the render
        // instead.
        if(carTypeForDriver != favCarType) {
            FSGDebug.LogWarningFormat("Fav car type and driver do not match. Fav Driver is {0}. Fav car is: {1} but it should be {2}", favRacer, favCarType, carTypeForDriver);
            favCarType = carTypeForDriver;
        }

        FSGSingleton<CarRenderTexture>.Instance.SetCarTexture(favRacer, favCarType);
        FSGDebug.LogWarningFormat("Favorite driver is {0} on {1}", driverRealName, favCarType);
    }

    private void _SetFavouriteTrack()
    {
        GameConstants.Tracks favTrack = FSGSingleton<PlayerStatisticsManager>.Instance.GetMostPlayedTrack();
        // Shows the Big icon variant from UIManager for the most-played track.
        FavouriteTrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(favTrack, UIManager.TrackIconType.Big);
    }

    #endregion
}
