// Stands in for the vehicle physics' keyboard input (patched with throttle limits): Up/W, Down/S step the throttle.
using ControlFreak2;
using UnityEngine;

namespace EVP
{
    public class VehicleStandardInput : MonoBehaviour
    {
        const float STEP = 0.25f;
        public float MaxThrottle { get; set; } = 1f;
        public float MinThrottle { get; set; }
        public float throttleInput { get { return Mathf.Clamp(_level, MinThrottle, MaxThrottle); } }
        float _level;

        void Update()
        {
            if (CF2Input.GetKeyDown(KeyCode.UpArrow) || CF2Input.GetKeyDown(KeyCode.W)) _level = Mathf.Min(1f, _level + STEP);
            if (CF2Input.GetKeyDown(KeyCode.DownArrow) || CF2Input.GetKeyDown(KeyCode.S)) _level = Mathf.Max(0f, _level - STEP);
        }
    }
}
