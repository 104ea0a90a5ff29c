// Stands in for the racing AI's car input: the player's throttle (carPilot) or the driver's pace, drawn each lap.
using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour
{
    public bool carPilot { get; set; }
    int _paceLap = -1;
    float _lapPace;

    void Update()
    {
        IRDSCarControllerAI car = GetComponent<IRDSCarControllerAI>();
        EVP.VehicleController vehicle = GetComponent<EVP.VehicleController>();
        if (vehicle == null) return;
        if (!IRDSStatistics.canRace || car.finishOrder > 0)
        {
            vehicle.throttleInput = 0f;
        }
        else if (carPilot)
        {
            EVP.VehicleStandardInput input = GetComponent<EVP.VehicleStandardInput>();
            vehicle.throttleInput = input != null ? input.throttleInput : 0f;
        }
        else
        {
            if (_paceLap != car.crossings)
            {
                _paceLap = car.crossings;
                IRDSDriverSettings settings = IRDSLevelLoadVariables.SettingsFor(car.carIndex);
                _lapPace = settings.pace * (1f - Random.value * settings.paceVariation);
            }
            vehicle.throttleInput = vehicle.speed < vehicle.maxSpeed * _lapPace ? 1f : 0f;
        }
    }
}
