// Stands in for the vehicle physics' audio and tyre effects: the game only looks them up; there is no sound or smoke.
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour { }

    public class VehicleTireEffects : MonoBehaviour { }
}
