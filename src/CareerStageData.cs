/*
 * Keeps a career series' running standings as a map from driver name to total points, with the
 * player stored under the key "(Player)". InitSeries resets the map to zero points for the player
 * and for each distinct driver listed for the series, keyed by real name. UpdateResults then adds
 * points for one race's finishing order, where index 0 is the winner. ResetScoreData instead
 * rebuilds the map from a given list of names. Static helpers convert the whole object to and from
 * JSON.
 */
using System.Collections.Generic;
using FSG.Log;
using PlayFab.Json;
using UnityEngine;

public class CareerStageData {
    public GameConstants.CareerSeries                   SeriesId;
    /// <summary>
    /// May be null after construction; each method that changes it creates it first when it is
    /// null.
    /// </summary>
    public Dictionary<string, int>                      CareerSeriesDriversAndScore;

    public CareerStageData() {
    }

    /// <summary>
    /// driverPositions is the finishing order, so the list index decides the points.
    /// </summary>
    public void UpdateResults(List<string> driverPositions) {
        if (CareerSeriesDriversAndScore == null)
            CareerSeriesDriversAndScore = new Dictionary<string, int>();
        for (int i = 0; i < driverPositions.Count; ++i) {
            int score = GetPointsForPosition(i);
            string driver = driverPositions[i];
            // Known drivers add to their totals; for example, a driver on 18 who finishes second
            // (index 1) reaches 26.
            if (CareerSeriesDriversAndScore.ContainsKey(driver))
                CareerSeriesDriversAndScore[driverPositions[i]] += score;
            else {
                // A name not already in the map is added with this race's points and an error is
                // logged.
                CareerSeriesDriversAndScore.Add(driver, score);
                FSGDebug.LogError($"This should not happen as you should be racing with the same drivers.  Driver {driver} - Current score: {CareerSeriesDriversAndScore[driver]}");
            }
        }
    }

    public void InitSeries(GameConstants.CareerSeries seriesId) {
        SeriesId                                = seriesId;
        if (CareerSeriesDriversAndScore == null)
            CareerSeriesDriversAndScore = new Dictionary<string, int>();
        // Clearing first means a repeated InitSeries drops all earlier standings.
        CareerSeriesDriversAndScore.Clear();
        var stageDrivers                        = GetDriversForSeries(seriesId);
        CareerSeriesDriversAndScore.Add("(Player)", 0);        
        foreach (GameConstants.Driver driver in stageDrivers) {
            // The enum value's name is used to look up the driver data, and its RealName becomes
            // the key.
            var realDriverName                  = GameConstants.GetDriverData(driver.ToString()).RealName;
            // Duplicate names are warned about and skipped, so each driver keeps a single entry.
            if (CareerSeriesDriversAndScore.ContainsKey(realDriverName))
                FSGDebug.LogWarningFormat("Driver {0} already in career list.", realDriverName);
            else
                CareerSeriesDriversAndScore.Add(realDriverName, 0);
        }
    }

    public void ResetScoreData(List<string> driverPositions) {
        if (CareerSeriesDriversAndScore == null)
            CareerSeriesDriversAndScore = new Dictionary<string, int>();
        CareerSeriesDriversAndScore.Clear();
        // Dictionary.Add throws if the list holds the same name twice.
        for (int i = 0; i < driverPositions.Count; ++i)
            CareerSeriesDriversAndScore.Add(driverPositions[i], 0);
    }

    public static string SerializeToJson(CareerStageData careerStageData) {
        // Both directions use the same FSGSerializerStrategy, so saved text reads back with the
        // same field handling.
        return JsonWrapper.SerializeObject(careerStageData, new FSGSerializerStrategy()).ToString();
    }

    public static CareerStageData DeserializeFromJson(string jsonString) {
        return JsonWrapper.DeserializeObject<CareerStageData>(jsonString, new FSGSerializerStrategy());
    }

    public override string ToString() {
        string dataString = string.Format($"Series Id: {SeriesId}\n");
        foreach (var seriesDriver in CareerSeriesDriversAndScore) {
            dataString += string.Format($"\n Driver: {seriesDriver.Key} - Score: {seriesDriver.Value}.");
        }

        return dataString;
    }

    /// <summary>
    /// Points by finishing index: 0→10, 1→8, then one less per place down to index 8→1; any other
    /// index, including a negative one, scores 0.
    /// </summary>
    int GetPointsForPosition(int position) {
        int score                               = 0;
        switch (position) {
            case 0:
            score                               = 10;
            break;

            case 1:
            score                               = 8;
            break;

            case 2:
            score                               = 7;
            break;

            case 3:
            score                               = 6;
            break;

            case 4:
            score                               = 5;
            break;

            case 5:
            score                               = 4;
            break;

            case 6:
            score                               = 3;
            break;

            case 7:
            score                               = 2;
            break;

            case 8:
            score                               = 1;
            break;
        }
        return score;
    }

    GameConstants.Driver[] GetDriversForSeries(GameConstants.CareerSeries seriesId) {
        switch(seriesId) {
            case GameConstants.CareerSeries.MidgetCarEasy:
            return GameConstants.MidgetEasyDrivers;

            case GameConstants.CareerSeries.MidgetCarMedium:
            return GameConstants.MidgetMediumDrivers;

            case GameConstants.CareerSeries.MidgetCarHard:
            return GameConstants.MidgetHardDrivers;

            case GameConstants.CareerSeries.NonWingedCarEasy:
            return GameConstants.NonWingedEasyDrivers;

            case GameConstants.CareerSeries.NonWingedCarMedium:
            return GameConstants.NonWingedMediumDrivers;

            case GameConstants.CareerSeries.NonWingedCarHard:
            return GameConstants.NonWingedHardDrivers;

            case GameConstants.CareerSeries.WingedCarEasy:
            return GameConstants.WingedEasyDrivers;

            case GameConstants.CareerSeries.WingedCarMedium:
            return GameConstants.WingedMediumDrivers;

            case GameConstants.CareerSeries.WingedCarHard:
            return GameConstants.WingedHardDrivers;
        }
        // A series with no case above logs an error and falls back to the easy midget driver list.
        FSGDebug.LogError($"Failed getting drivers for series {seriesId}");
        return GameConstants.MidgetEasyDrivers;
    }
}
