// Stands in for the racing AI's waypoint follower: a network copy's progress round the lap, read from where it is.
using UnityEngine;

public class IRDSNavigateTWaypoints : MonoBehaviour
{
    void Update()
    {
        IRDSPlaceCars track = IRDSPlaceCars.instance;
        if (track == null) return;
        IRDSCarControllerAI car = GetComponent<IRDSCarControllerAI>();
        float step = track.LapDistanceAt(transform.position) - Mathf.Repeat(car.distance, track.lapLength);
        car.distance += Mathf.Repeat(step + track.lapLength / 2f, track.lapLength) - track.lapLength / 2f;
    }
}
