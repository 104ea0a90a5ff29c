/*
 * Holds one race room's settings, player counts and status as public fields, with two derived
 * properties: ServerID, parsed once from ID and cached, and IsPrivate, which depends only on
 * Password.
 */
using System;
using Photon;
using UnityEngine;
using FSG.Log;
using FSG.Util.Extensions;
using FSG.Util.Helpers;

public class FSGRaceRoom
{
    public string ID;
    public string Name;
    public GameConstants.Tracks Track;
    public GameConstants.CarTypes Car;
    public GameConstants.DayNight Time;
    public int Laps;
    public string Password;
    public int PlayersInRoom;
    public byte MaxPlayersInRoom;
    public State Status;

    /// <summary>
    /// -1 marks the value as not yet parsed.
    /// </summary>
    private int _serverId = -1;
    public int ServerID
    {
        get
        {
            if (_serverId == -1)
            {
                // Takes the third comma-separated field of ID, so "a,b,7" gives 7; fewer than
                // three fields or a non-numeric field makes this throw instead of caching.
                _serverId = int.Parse(ID.Split(',')[2]);
            }

            return _serverId;
        }
    }

    public bool IsPrivate
    {
        get
        {
            return !string.IsNullOrEmpty(Password);
        }
    }

    public enum State
    {
        None,
        WaitingRoom,
        Ingame,
    };
}
