/*
 * Holds one player's end-of-race status and fastest lap time, which starts at -1.
 */
using UnityEngine;

public class MPEndOfRacePlayerStatus
{
    public MultiPlayerResultElement.CurrentPlayerStatus CurrentPlayerStatus;
    public float FastestLapTime = -1;
}
