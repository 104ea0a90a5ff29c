// Stands in for the racing AI's car placement: the race's cars, their grid slots and the lap (a circle from the line).
using System.Collections.Generic;
using UnityEngine;

public class IRDSPlaceCars : MonoBehaviour
{
    internal const float GRID_GAP = 6f;
    public static IRDSPlaceCars instance;
    public float lapLength = 400f;
    internal readonly List<IRDSCarControllerAI> cars = new List<IRDSCarControllerAI>();

    void Awake() { instance = this; }

    /// <summary>Local cars take the next grid slot; a network car's slot is set by its owner.</summary>
    public void RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar)
    {
        car.carIndex = cars.Count;
        cars.Add(car);
        if (car.GetCarInputs().carPilot) IRDSStatistics.CurrentCar = car;
        if (!isNetworkCar) car.myGridPosition = car.carIndex;
    }

    public void RemoveCar(IRDSCarControllerAI car, bool keepObject)
    {
        cars.Remove(car);
        if (!keepObject) Destroy(car.gameObject);
    }

    internal void Place(Transform car, float distance)
    {
        float radius = lapLength / (2f * Mathf.PI), angle = distance / radius;
        car.position = new Vector3(radius * Mathf.Sin(angle), 0f, radius - radius * Mathf.Cos(angle));
        car.rotation = Quaternion.Euler(0f, 90f - angle * Mathf.Rad2Deg, 0f);
    }

    /// <summary>Metres round the lap (0..lapLength) of a point placed by Place.</summary>
    internal float LapDistanceAt(Vector3 position)
    {
        float radius = lapLength / (2f * Mathf.PI);
        return Mathf.Repeat(Mathf.Atan2(position.x, radius - position.z) * radius, lapLength);
    }
}
