// Stands in for the vehicle physics' car controller: no solver; the speed follows the throttle against drag.
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public Wheel[] wheels = new Wheel[0];
        public WheelData[] wheelData = new WheelData[0];
        /// <summary>Speed (m/s) that full throttle settles at.</summary>
        public float maxSpeed = 30f;
        /// <summary>Acceleration (m/s²) of full throttle from a standstill.</summary>
        public float acceleration = 8f;
        /// <summary>0..1, set by whoever drives the car.</summary>
        public float throttleInput;
        public float centerOfMassPosition { get; set; }
        public float centerOfMassHeightOffset { get; set; }
        public float speed { get; private set; }
        Rigidbody _rigidbody;

        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            wheelData = new WheelData[wheels.Length];
            for (int i = 0; i < wheels.Length; i++)
                wheelData[i] = new WheelData { collider = wheels[i].wheelCollider, transform = wheels[i].wheelCollider.transform };
        }

        void Update()
        {
            float drag = acceleration * speed * speed / (maxSpeed * maxSpeed);
            speed = Mathf.Max(0f, speed + (Mathf.Clamp01(throttleInput) * acceleration - drag) * Time.deltaTime);
            if (_rigidbody != null) _rigidbody.velocity = transform.forward * speed;
        }
    }

    [System.Serializable]
    public class Wheel
    {
        public WheelCollider wheelCollider;
        public Transform wheelTransform;
    }

    public class WheelData
    {
        public WheelCollider collider;
        public Transform transform;
        public bool grounded;
        public WheelHit hit;
        public RaycastHit rayHit;
        public Vector3 origin;
        public Vector3 velocity;
        public float downforceRatio;
        public float combinedTireSlip;
    }
}
