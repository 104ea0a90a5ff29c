using System;
using System.Collections.Generic;
using System.Linq;
using FSG.Log;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// One PlayFab leaderboard per track and car. A lap time is posted as negative milliseconds, so the
/// service's ranking (highest first) and its update (keeps the highest) give the fastest lap first
/// and each player's best.
/// </summary>
public class LeaderboardManager : FSGSingleton<LeaderboardManager>
{
    public class LeaderboardEntry
    {
        public int Position;
        public string PlayerName;
        public float BestLapTime;
    }

    /// <summary>Posts to the board of the last played track and car; no lap (0) is not posted.</summary>
    public void PushLeaderboardTime(float lapTime)
    {
        if (lapTime <= 0f) return;

        PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
        string statisticName = GetStatisticName(prefs.Cars.LastPlayedCarType, prefs.Tracks.LastPlayedTrack);
        PlayFabClientAPI.UpdatePlayerStatistics(
            new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = statisticName, Value = -Mathf.RoundToInt(lapTime * 1000f) } } },
            (result) => FSGDebug.LogFormat("Posted {0} to {1}.", lapTime, statisticName),
            (error) => FSGDebug.LogWarningFormat("Failed posting to {0}: {1}", statisticName, error.GenerateErrorReport()));
    }

    /// <summary>The top rows, or with aroundPlayer the rows around the player's own (just it for maxResults 1). An error gives no rows.</summary>
    public void GetLeaderboardsData(GameConstants.CarTypes car, GameConstants.Tracks track, Action<List<LeaderboardEntry>> onResult, bool aroundPlayer, int maxResults)
    {
        string statisticName = GetStatisticName(car, track);
        Action<PlayFabError> onError = (error) => {
            FSGDebug.LogWarningFormat("Failed reading {0}: {1}", statisticName, error.GenerateErrorReport());
            onResult(new List<LeaderboardEntry>());
        };

        if (aroundPlayer)
        {
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statisticName, MaxResultsCount = maxResults },
                (result) => onResult(ToEntries(result.Leaderboard)), onError);
        }
        else
        {
            PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, StartPosition = 0, MaxResultsCount = maxResults },
                (result) => onResult(ToEntries(result.Leaderboard)), onError);
        }
    }

    private static List<LeaderboardEntry> ToEntries(List<PlayerLeaderboardEntry> rows)
    {
        return rows.Select(row => new LeaderboardEntry { Position = row.Position, PlayerName = row.DisplayName, BestLapTime = -row.StatValue / 1000f }).ToList();
    }

    private static string GetStatisticName(GameConstants.CarTypes car, GameConstants.Tracks track)
    {
        return string.Format("{0}_{1}", track, car);
    }
}
