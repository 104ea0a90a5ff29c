using System;
using System.Collections.Generic;
using System.Linq;
using FSG.Log;
using UnityEngine;

/// <summary>
/// The player's career: the current series and race, the standings of each series and the outcome
/// of a finished series. Progress is kept in PlayerPrefs as the JSON of PlayerCareerStatusData and
/// CareerStageData.
/// </summary>
public class CareerModeManager : FSGSingleton<CareerModeManager>
{
    public enum CareerStatus {
        InRaces,
        CompletedSeries,
        FailedSeries,
        CompletedFullCareer
    }

    #region VARIABLES
    // CONSTANTS
    public const int RACES_PER_SERIES = 12;
    private const string PLAYER_KEY = "(Player)";
    private const string STATUS_PREFS_KEY = "CareerStatus";
    private const string STAGE_PREFS_KEY = "CareerStage";
    private const string TIMES_COMPLETED_PREFS_KEY = "CareerTimesCompleted";

    // PROPERTIES
    public CareerStatus CurrentCareerStatus { get; set; }
    public Dictionary<GameConstants.CareerSeries, CareerStageData> CareerStagesDataInstance { get; private set; }
    public PlayerCareerStatusData PlayerCareerStatusDataInstance { get; private set; }
    public int TimesCompletedCareerMode { get; private set; }
    /// <summary>
    /// Final standings of the series just completed or failed, kept after the live data moved on.
    /// </summary>
    public Dictionary<string, int> CachedSeriesData { get; private set; } = new Dictionary<string, int>();
    #endregion

    //---------------------------------------------------
    #region UNITY
    private void Start() {
        // Loaded after every Awake, since seeding a series needs the registered drivers.
        LoadCareerData();
    }
    #endregion

    //---------------------------------------------------
    #region PUBLIC FUNCTIONS
    /// <summary>
    /// Two races a track, in the order of GameConstants.CareerStage.
    /// </summary>
    public GameConstants.Tracks GetCurrentRaceTrack() {
        int raceIndex = Mathf.Min(int.Parse(PlayerCareerStatusDataInstance.RaceSeriesIndex), RACES_PER_SERIES - 1);
        return GameConstants.CareerStage[raceIndex * GameConstants.CareerStage.Length / RACES_PER_SERIES];
    }

    /// <summary>
    /// Adds the points of the race just finished and moves the career on. After a series' last race
    /// first place in the standings passes to the next series; anything else restarts the series.
    /// </summary>
    public void UpdateResultsForRace() {
        GameConstants.CareerSeries seriesId = PlayerCareerStatusDataInstance.SeriesId;
        CareerStageData stageData = CareerStagesDataInstance[seriesId];

        List<string> finishingOrder = new List<string>();
        foreach (IRDSCarControllerAI driver in FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList()) {
            finishingOrder.Add(driver.GetComponent<PlayerAPI>() != null ? PLAYER_KEY : GameConstants.GetDriverData(driver.GetDriverName()).RealName);
        }
        stageData.UpdateResults(finishingOrder);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CompletedACareerRace, null);

        int nextRaceIndex = int.Parse(PlayerCareerStatusDataInstance.RaceSeriesIndex) + 1;
        if (nextRaceIndex < RACES_PER_SERIES) {
            PlayerCareerStatusDataInstance.RaceSeriesIndex = nextRaceIndex.ToString();
            CurrentCareerStatus = CareerStatus.InRaces;
        } else {
            CachedSeriesData = new Dictionary<string, int>(stageData.CareerSeriesDriversAndScore);
            // Same order as the standings on screen, so a tie on points goes to the one listed first.
            bool isSeriesWon = string.Equals(CachedSeriesData.OrderByDescending(entry => entry.Value).First().Key, PLAYER_KEY);
            if (!isSeriesWon) {
                FSGDebug.LogFormat("Failed career series {0}.", seriesId);
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.FailedCareerSeries, null);
                stageData.InitSeries(seriesId);
                PlayerCareerStatusDataInstance.RaceSeriesIndex = "0";
                CurrentCareerStatus = CareerStatus.FailedSeries;
            } else {
                FSGSingleton<ExperienceManager>.Instance.AddPlayerExp(GameConstants.XPToGrantOnSeriesCompletion);
                FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CompletedCareerSeries, null);
                if (!Enum.IsDefined(typeof(GameConstants.CareerSeries), seriesId + 1)) {
                    // The finished career keeps its last standings, with the race index past the end.
                    TimesCompletedCareerMode++;
                    FSGSingleton<ExperienceManager>.Instance.AddPlayerExp(GameConstants.XPToGrantOnTotalCareerCompletion);
                    FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.CompletedFullCareerMode, null);
                    PlayerCareerStatusDataInstance.RaceSeriesIndex = RACES_PER_SERIES.ToString();
                    CurrentCareerStatus = CareerStatus.CompletedFullCareer;
                } else {
                    PlayerCareerStatusDataInstance.SeriesId = seriesId + 1;
                    PlayerCareerStatusDataInstance.RaceSeriesIndex = "0";
                    CareerStagesDataInstance[seriesId + 1] = CreateSeries(seriesId + 1);
                    CurrentCareerStatus = CareerStatus.CompletedSeries;
                }
            }
        }
        FSGDebug.Log(PlayerCareerStatusDataInstance.ToString());
        SaveCareerData();
    }

    /// <summary>
    /// Back to the first race of the first series; the number of completed careers is kept.
    /// </summary>
    public void ResetCareerModeData() {
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.ResetCareerProgress, null);
        StartCareer();
        SaveCareerData();
        // The menu scrolls to the career page, which shows the fresh start.
        FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.SetScrollableMenu(GameConstants.ScrollableMenu.CareerScreen);
    }
    #endregion

    //---------------------------------------------------
    #region PRIVATE FUNCTIONS
    private void LoadCareerData() {
        TimesCompletedCareerMode = PlayerPrefs.GetInt(TIMES_COMPLETED_PREFS_KEY, 0);
        string statusJson = PlayerPrefs.GetString(STATUS_PREFS_KEY, string.Empty);
        if (string.IsNullOrEmpty(statusJson)) {
            StartCareer();
            return;
        }

        PlayerCareerStatusDataInstance = PlayerCareerStatusData.DeserializeFromJson(statusJson);
        var stagesData = new Dictionary<GameConstants.CareerSeries, CareerStageData>();
        foreach (GameConstants.CareerSeries seriesId in Enum.GetValues(typeof(GameConstants.CareerSeries))) {
            string stageJson = PlayerPrefs.GetString(STAGE_PREFS_KEY + seriesId, string.Empty);
            if (!string.IsNullOrEmpty(stageJson)) {
                stagesData[seriesId] = CareerStageData.DeserializeFromJson(stageJson);
            }
        }
        if (!stagesData.ContainsKey(PlayerCareerStatusDataInstance.SeriesId)) {
            stagesData[PlayerCareerStatusDataInstance.SeriesId] = CreateSeries(PlayerCareerStatusDataInstance.SeriesId);
        }
        CurrentCareerStatus = (int.Parse(PlayerCareerStatusDataInstance.RaceSeriesIndex) >= RACES_PER_SERIES) ? CareerStatus.CompletedFullCareer : CareerStatus.InRaces;
        CareerStagesDataInstance = stagesData;
        FSGDebug.Log(PlayerCareerStatusDataInstance.ToString());
    }

    private void StartCareer() {
        GameConstants.CareerSeries firstSeries = default(GameConstants.CareerSeries);
        PlayerCareerStatusDataInstance = new PlayerCareerStatusData { SeriesId = firstSeries, RaceSeriesIndex = "0" };
        CachedSeriesData = new Dictionary<string, int>();
        CurrentCareerStatus = CareerStatus.InRaces;
        CareerStagesDataInstance = new Dictionary<GameConstants.CareerSeries, CareerStageData> { { firstSeries, CreateSeries(firstSeries) } };
    }

    private void SaveCareerData() {
        PlayerPrefs.SetInt(TIMES_COMPLETED_PREFS_KEY, TimesCompletedCareerMode);
        PlayerPrefs.SetString(STATUS_PREFS_KEY, PlayerCareerStatusData.SerializeToJson(PlayerCareerStatusDataInstance));
        foreach (GameConstants.CareerSeries seriesId in Enum.GetValues(typeof(GameConstants.CareerSeries))) {
            if (CareerStagesDataInstance.TryGetValue(seriesId, out CareerStageData stageData)) {
                PlayerPrefs.SetString(STAGE_PREFS_KEY + seriesId, CareerStageData.SerializeToJson(stageData));
            } else {
                PlayerPrefs.DeleteKey(STAGE_PREFS_KEY + seriesId);
            }
        }
        PlayerPrefs.Save();
    }

    private CareerStageData CreateSeries(GameConstants.CareerSeries seriesId) {
        CareerStageData stageData = new CareerStageData();
        stageData.InitSeries(seriesId);
        return stageData;
    }
    #endregion
}
