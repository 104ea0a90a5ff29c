/*
 * Shifts the vehicle's centre of mass while the car spins. Below MinSlideToMoveCOG the squared
 * angular velocity keeps the default position and height; above it, both lerp toward their targets
 * by angularSpeed / MaxSlideToMoveCOG, clamped to 1.
 */
using UnityEngine;

public class CoGController : MonoBehaviour {
  private Rigidbody _rigidBodyInstance;
  private EVP.VehicleController _vehicleControllerInstance;
  [Header("Height")]
  public float DefaultCOGHeight = 0.4f;
  public float TargetCOGHeight = -0.095f;
  [Header("Position")]
  public float DefaultCOGPosition = 0.4f;
  public float TargetCOGPosition = 0.4f;
  [Header("Slide")]
  public float MinSlideToMoveCOG = 1.0f;
  public float MaxSlideToMoveCOG = 5.0f;

  private void Awake() {
    _rigidBodyInstance = GetComponent<Rigidbody>();
    _vehicleControllerInstance = GetComponent<EVP.VehicleController>();
  }

  private void Update() {
    float angularSpeed = _rigidBodyInstance.angularVelocity.sqrMagnitude;

    if (angularSpeed < MinSlideToMoveCOG) {
      _vehicleControllerInstance.centerOfMassPosition = DefaultCOGPosition;
      _vehicleControllerInstance.centerOfMassHeightOffset = DefaultCOGHeight;
    } else {
      // Blending starts at Min/Max, 0.2 with the defaults, not at 0: a squared speed of 2.5 gives
      // 0.5 and a height of 0.1525.
      float normalizedNumber = Mathf.Clamp01(angularSpeed / MaxSlideToMoveCOG);
      _vehicleControllerInstance.centerOfMassPosition =
          Mathf.Lerp(DefaultCOGPosition, TargetCOGPosition, normalizedNumber);
      _vehicleControllerInstance.centerOfMassHeightOffset =
          Mathf.Lerp(DefaultCOGHeight, TargetCOGHeight, normalizedNumber);
    }
  }
}
