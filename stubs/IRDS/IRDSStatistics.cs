// Stands in for the racing AI's race statistics: once canRace is set, the race clock, the cars' moves and ranks.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IRDSStatistics : MonoBehaviour
{
    /// <summary>The local player's car; null outside a race.</summary>
    public static IRDSCarControllerAI CurrentCar;
    public static int totalLaps;
    public static bool canRace;
    internal static float raceTime;
    internal static int finishedCars;

    void Awake()
    {
        canRace = false;
        raceTime = 0f;
        finishedCars = 0;
    }

    void OnDestroy() { canRace = false; }

    void Update()
    {
        if (IRDSPlaceCars.instance == null || !canRace) return;
        raceTime += Time.deltaTime;
        foreach (IRDSCarControllerAI car in Cars()) car.Move(Time.deltaTime);
        foreach (IRDSCarControllerAI car in RaceOrder()) car.CheckLine(IRDSPlaceCars.instance.lapLength);
    }

    void LateUpdate() { UpdatePositions(); }

    /// <summary>The cars in race order: finishers in finishing order, then by distance run.</summary>
    public List<IRDSCarControllerAI> GetAllDriversList() { return RaceOrder(); }

    internal static void UpdatePositions()
    {
        List<IRDSCarControllerAI> order = RaceOrder();
        for (int i = 0; i < order.Count; i++) order[i].SetPosition(i + 1);
    }

    static List<IRDSCarControllerAI> Cars()
    {
        return IRDSPlaceCars.instance == null ? new List<IRDSCarControllerAI>() : IRDSPlaceCars.instance.cars.Where(c => c != null).ToList();
    }

    static List<IRDSCarControllerAI> RaceOrder()
    {
        return Cars().OrderBy(c => c.finishOrder > 0 ? c.finishOrder : int.MaxValue).ThenByDescending(c => c.distance).ToList();
    }
}
