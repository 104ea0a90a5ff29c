// Stands in for the racing AI's per-car controller: progress round the lap, line crossings, lap times, race place.
using System;
using UnityEngine;

public class IRDSCarControllerAI : MonoBehaviour
{
    public event Action<int> onLapCompletedValue;
    public event Action onPositionChanged;
    public event Action onRaceEnd;
    public int racePosition;
    public float fastestLapTime;
    public string driverName { get; set; }
    /// <summary>0-based grid slot; setting it puts the car there, behind the line.</summary>
    public int myGridPosition
    {
        get { return _gridPosition; }
        set
        {
            _gridPosition = value;
            distance = -IRDSPlaceCars.GRID_GAP * (value + 1);
            if (IRDSPlaceCars.instance != null) IRDSPlaceCars.instance.Place(transform, distance);
        }
    }
    /// <summary>Metres run from the line (negative on the grid).</summary>
    internal float distance;
    /// <summary>Line crossings: the first is the start (lap 1 is timed from the green), crossing totalLaps + 1 finishes.</summary>
    internal int crossings;
    /// <summary>1-based order of finishing, 0 while racing.</summary>
    internal int finishOrder;
    internal int carIndex;
    int _gridPosition;
    float _lapStart, _lastLapTime;

    public float GetEllapsedTime() { return _lastLapTime; }
    public float GetCurrentLapTime() { return IRDSStatistics.raceTime - _lapStart; }
    public float GetFastestLapTime() { return fastestLapTime; }
    public float GetCurrentTotalRaceTime() { return IRDSStatistics.raceTime; }
    public string GetDriverName() { return driverName; }
    public int GetLap() { return crossings; }
    public IRDSCarControllInput GetCarInputs() { return GetComponent<IRDSCarControllInput>(); }

    internal void Move(float deltaTime)
    {
        EVP.VehicleController vehicle = GetComponent<EVP.VehicleController>();
        if (!enabled || vehicle == null || !vehicle.enabled) return;
        distance += vehicle.speed * deltaTime;
        IRDSPlaceCars.instance.Place(transform, distance);
    }

    internal void CheckLine(float lapLength)
    {
        if (!enabled || finishOrder > 0 || distance < crossings * lapLength) return;
        crossings++;
        if (crossings > 1)
        {
            _lastLapTime = IRDSStatistics.raceTime - _lapStart;
            _lapStart = IRDSStatistics.raceTime;
            if (fastestLapTime <= 0f || _lastLapTime < fastestLapTime) fastestLapTime = _lastLapTime;
        }
        if (crossings > IRDSStatistics.totalLaps) finishOrder = ++IRDSStatistics.finishedCars;
        onLapCompletedValue?.Invoke(crossings);
        if (finishOrder > 0)
        {
            IRDSStatistics.UpdatePositions();
            onRaceEnd?.Invoke();
        }
    }

    internal void SetPosition(int position)
    {
        if (position == racePosition) return;
        racePosition = position;
        onPositionChanged?.Invoke();
    }
}
