using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Race formatting and standings helpers for the HUD and the results.
/// </summary>
public static class RaceHelpers
{
    /// <summary>
    /// Minutes, seconds and milliseconds, e.g. 75.5 gives "1:15.500".
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int milliseconds = Mathf.RoundToInt(seconds * 1000f);
        return string.Format("{0}:{1:00}.{2:000}", milliseconds / 60000, milliseconds / 1000 % 60, milliseconds % 1000);
    }

    /// <summary>
    /// The name shown for a zero-based grid slot before the race: the player's name on the
    /// player's slot, otherwise the driver's real name.
    /// </summary>
    public static string GetDriverOnGridPos(int gridIndex)
    {
        foreach (IRDSCarControllerAI car in FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList())
        {
            if (car.myGridPosition != gridIndex)
            {
                continue;
            }

            if (car.GetComponent<PlayerAPI>() != null)
            {
                return FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
            }

            FSGDriver driverData = GameConstants.GetDriverData(car.GetDriverName());
            return driverData != null ? driverData.RealName : car.GetDriverName();
        }

        return InGameScreenUI.EMPTY_DRIVER_NAME;
    }

    /// <summary>
    /// Up to maxRows cars keyed by zero-based race position: everyone when they fit or the player
    /// is among the first maxRows, otherwise the top 3 and then the cars down to the player, who
    /// takes the last row.
    /// </summary>
    public static Dictionary<int, IRDSCarControllerAI> GetSubsetOfDriversToDisplay(int maxRows)
    {
        List<IRDSCarControllerAI> drivers = FSGSingleton<TrackManager>.Instance.IRDSStatisticsInstance.GetAllDriversList();
        Dictionary<int, IRDSCarControllerAI> result = new Dictionary<int, IRDSCarControllerAI>();
        int rows = Mathf.Min(maxRows, drivers.Count);
        int playerPosition = GetPlayerFinishPosition(drivers);
        int topRows = playerPosition < rows ? rows : 3;

        for (int i = 0; i < topRows; i++)
        {
            result.Add(i, drivers[i]);
        }

        for (int i = playerPosition - (rows - topRows) + 1; i <= playerPosition && topRows < rows; i++)
        {
            result.Add(i, drivers[i]);
        }

        return result;
    }

    /// <summary>
    /// Zero-based index of the car carrying PlayerAPI; the last index when none does.
    /// </summary>
    public static int GetPlayerFinishPosition(List<IRDSCarControllerAI> drivers)
    {
        for (int i = 0; i < drivers.Count; i++)
        {
            if (drivers[i].GetComponent<PlayerAPI>() != null)
            {
                return i;
            }
        }

        return drivers.Count - 1;
    }
}
