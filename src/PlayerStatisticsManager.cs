using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// Keeps the player's statistics per track and car (races, laps, finishing places, best lap) and
/// the time played, saved in PlayerPrefs as JSON.
/// </summary>
public class PlayerStatisticsManager : FSGSingleton<PlayerStatisticsManager>
{
    private const string STATISTICS_PREFS_KEY = "PlayerStatistics";

    private PlayerStatistics _statistics;
    private float _lastTimePlayedCounted;

    /// <summary>
    /// Setting it replaces the saved statistics.
    /// </summary>
    public PlayerStatistics Statistics {
        get {
            if (_statistics == null) {
                string json = PlayerPrefs.GetString(STATISTICS_PREFS_KEY, string.Empty);
                _statistics = string.IsNullOrEmpty(json) ? new PlayerStatistics() : JsonWrapper.DeserializeObject<PlayerStatistics>(json, new FSGSerializerStrategy());
            }
            return _statistics;
        }
        set {
            _statistics = value;
            SaveStatistics();
        }
    }

    private void OnApplicationQuit() {
        AddMinutesPlayed();
    }

    /// <summary>
    /// Records the race just finished on the last played track and car.
    /// </summary>
    public void AddStatistics(int racePosition, float fastestLapTime) {
        PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
        PlayerStatistics.TrackCarPlayedData details = GetDetailsFor();
        details.RacesPerMode[(int)prefs.Settings.LastRaceMode]++;
        details.FinishingPlaces[Mathf.Clamp(racePosition, 1, 4) - 1]++;
        details.Laps += IRDSStatistics.totalLaps;
        if (fastestLapTime > 0.0f && (details.BestTime <= 0.0f || fastestLapTime < details.BestTime)) {
            details.BestTime = fastestLapTime;
        }

        string driver = prefs.Cars.GetDriverForCarType(prefs.Cars.LastPlayedCarType).ToString();
        Statistics.RacesPerDriver.TryGetValue(driver, out int driverRaces);
        Statistics.RacesPerDriver[driver] = driverRaces + 1;
        AddMinutesPlayed();
    }

    /// <summary>
    /// Adds the time since the last call (or the start) to the time played.
    /// </summary>
    public void AddMinutesPlayed() {
        Statistics.SecondsPlayed += Time.realtimeSinceStartup - _lastTimePlayedCounted;
        _lastTimePlayedCounted = Time.realtimeSinceStartup;
        SaveStatistics();
    }

    public int GetTimePlayedInMinutes() {
        return Mathf.FloorToInt(Statistics.SecondsPlayed / 60.0f);
    }

    /// <summary>
    /// The record of the last played track and car; a new empty one if never raced there.
    /// </summary>
    public PlayerStatistics.TrackCarPlayedData GetDetailsFor() {
        PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
        PlayerStatistics.TrackCarPlayedData details = Statistics.TrackCarsPlayed.FirstOrDefault(d => d.Track == prefs.Tracks.LastPlayedTrack && d.Car == prefs.Cars.LastPlayedCarType);
        if (details == null) {
            details = new PlayerStatistics.TrackCarPlayedData { Track = prefs.Tracks.LastPlayedTrack, Car = prefs.Cars.LastPlayedCarType };
            Statistics.TrackCarsPlayed.Add(details);
        }
        return details;
    }

    /// <summary>
    /// Races completed in the chosen modes (career races count as single player), optionally only
    /// on one car type and one track.
    /// </summary>
    public int GetRacesComplete(bool hotLaps = true, bool singlePlayer = true, bool multiPlayer = true,
                                bool filterByCar = false, GameConstants.CarTypes car = GameConstants.CarTypes.WingedCar,
                                bool filterByTrack = false, GameConstants.Tracks track = GameConstants.Tracks.CushinPushin) {
        int races = 0;
        foreach (PlayerStatistics.TrackCarPlayedData details in Statistics.TrackCarsPlayed) {
            if ((filterByCar && details.Car != car) || (filterByTrack && details.Track != track)) {
                continue;
            }
            if (hotLaps) races += details.RacesPerMode[(int)GameConstants.RaceType.HotLaps];
            if (singlePlayer) races += details.RacesPerMode[(int)GameConstants.RaceType.SinglePlayer] + details.RacesPerMode[(int)GameConstants.RaceType.Career];
            if (multiPlayer) races += details.RacesPerMode[(int)GameConstants.RaceType.MultiPlayer];
        }
        return races;
    }

    public int GetTotalLapsDone() {
        return Statistics.TrackCarsPlayed.Sum(d => d.Laps);
    }

    /// <summary>
    /// Fractions of all races finished first (w), second (x), third (y) and lower (z).
    /// </summary>
    public Vector4 GetNormalizedWinPercentage() {
        float races = Statistics.TrackCarsPlayed.Sum(d => d.FinishingPlaces.Sum());
        if (races <= 0.0f) {
            return new Vector4();
        }
        Func<int, float> share = place => Statistics.TrackCarsPlayed.Sum(d => d.FinishingPlaces[place]) / races;
        return new Vector4(share(1), share(2), share(3), share(0));
    }

    public GameConstants.Tracks GetMostPlayedTrack() {
        return GetMostPlayed(d => d.Track, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrack);
    }

    public GameConstants.CarTypes GetMostPlayedCarType() {
        return GetMostPlayed(d => d.Car, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType);
    }

    public GameConstants.Driver GetMostPlayedDriver() {
        if (Statistics.RacesPerDriver.Count == 0) {
            PlayerPreferences.CarData cars = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars;
            return cars.GetDriverForCarType(cars.LastPlayedCarType);
        }
        return (GameConstants.Driver)Enum.Parse(typeof(GameConstants.Driver), Statistics.RacesPerDriver.OrderByDescending(entry => entry.Value).First().Key);
    }

    private T GetMostPlayed<T>(Func<PlayerStatistics.TrackCarPlayedData, T> key, T fallback) {
        var mostPlayed = Statistics.TrackCarsPlayed.GroupBy(key).OrderByDescending(g => g.Sum(d => d.RacesPerMode.Sum())).FirstOrDefault();
        return (mostPlayed == null || mostPlayed.Sum(d => d.RacesPerMode.Sum()) == 0) ? fallback : mostPlayed.Key;
    }

    private void SaveStatistics() {
        PlayerPrefs.SetString(STATISTICS_PREFS_KEY, JsonWrapper.SerializeObject(Statistics, new FSGSerializerStrategy()));
        PlayerPrefs.Save();
    }
}
