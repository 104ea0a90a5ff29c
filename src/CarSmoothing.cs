/*
 * Synchronises a car over Photon. On the owning client, OnPhotonSerializeView packs pose, wheel
 * angles, wheel data and body velocity into one byte array; on other clients it unpacks them into
 * targets and wheel state. Once ShouldHandlePosition is set, which MPAPI does for remote cars,
 * Update moves the car toward the received pose, extrapolated by the last received velocity.
 * GetMessage and ParseMessage must write and read the fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSG.Util.Helpers;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CarSmoothing : MonoBehaviour {
  private Rigidbody _rigidBody;
  private float _updateTime;
  private Vector3 _targetPosition;
  private Vector3 _currentVelocity;
  private Quaternion _targetRotation;
  private const float SMOOTHING_DELAY = 2.5f;
  private EVP.VehicleController _vehicleController;
  private EVP.VehicleTireEffects _vehicleTireEffects;
  public bool ShouldHandlePosition {
    get;
    set;
  }

  private void Awake() {
    MonobehaviourHelpers.CheckComponentExists(this, out _rigidBody);
    MonobehaviourHelpers.CheckComponentExists(this, out _vehicleController);
    MonobehaviourHelpers.CheckComponentExists(this, out _vehicleTireEffects);

    // This is a PhotonNetwork-wide setting, not one for this car: serialization runs 20 times per
    // second.
    PhotonNetwork.sendRateOnSerialize = 20;

    // Seeding the target with the spawn position gives Update a target before the first packet
    // arrives.
    _targetPosition = transform.position;
  }

  public void Update() {
    if (ShouldHandlePosition) {
      // Extrapolation example: a last velocity of (10, 0, 0) and 0.1 s since the packet put the
      // target 1 unit ahead of the received position.
      Vector3 targetPosition = _targetPosition + _currentVelocity * (Time.time - _updateTime);
      // The lerp factor is deltaTime × 2.5, about 0.042 at 60 fps, so each frame closes roughly 4%
      // of the remaining gap.
      transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * SMOOTHING_DELAY);
      transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation, Time.deltaTime * SMOOTHING_DELAY);
    }
  }

  public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
    if (stream.isWriting) {
      stream.SendNext(GetMessage());
    } else {
      ParseMessage((byte[])stream.ReceiveNext());
      // Stamping the receive time after parsing restarts the extrapolation in Update from the new
      // target.
      _updateTime = Time.time;
    }
  }

  /// <summary>
  /// Order: position, rotation, X angles of wheels 0 and 1, Y angle of wheel 1 as the shared steer,
  /// X angles of wheels 2 and 3, wheel 0 velocity, downforce of wheels 0 and 2, tire slip of all
  /// four wheels, then body velocity.
  /// </summary>
  private byte[] GetMessage() {
    IEnumerable<byte> message = SerializationHelpers.Vector3ToBytes(transform.position)
      .Concat(SerializationHelpers.QuaternionToBytes(transform.rotation))
      .Concat(BitConverter.GetBytes(_vehicleController.wheels[0].wheelTransform.localEulerAngles.x))
      .Concat(BitConverter.GetBytes(_vehicleController.wheels[1].wheelTransform.localEulerAngles.x))
      .Concat(BitConverter.GetBytes(_vehicleController.wheels[1].wheelTransform.localEulerAngles.y))
      .Concat(BitConverter.GetBytes(_vehicleController.wheels[2].wheelTransform.localEulerAngles.x))
      .Concat(BitConverter.GetBytes(_vehicleController.wheels[3].wheelTransform.localEulerAngles.x))
      .Concat(SerializationHelpers.Vector3ToBytes(_vehicleController.wheelData[0].velocity))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[0].downforceRatio))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[2].downforceRatio))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[0].combinedTireSlip))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[1].combinedTireSlip))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[2].combinedTireSlip))
      .Concat(BitConverter.GetBytes(_vehicleController.wheelData[3].combinedTireSlip))
      .Concat(SerializationHelpers.Vector3ToBytes(_rigidBody.velocity));

    return message.ToArray();
  }

  private void ParseMessage(byte[] data) {
    int offset = 0;
    _targetPosition = SerializationHelpers.BytesToVector3(data, ref offset);
    _targetRotation = SerializationHelpers.BytesToQuaternion(data, ref offset);

    float wheelFrontLeftX = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelFrontRightX = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelFrontY = SerializationHelpers.BytesToFloat(data, ref offset);

    // A steer angle above 100 degrees in magnitude is shifted back to correct the local Euler
    // value: by 360 degrees where it wrapped below zero, else by 180 degrees.
    if (Mathf.Abs(wheelFrontY) > 100.0f) {
      // For example, 350 becomes -10 and 190 becomes 10.
      wheelFrontY -= wheelFrontY > 270.0f ? 360.0f : 180.0f;
    }

    float wheelRearLeftX = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelRearRightX = SerializationHelpers.BytesToFloat(data, ref offset);

    Vector3 wheelVelocity = SerializationHelpers.BytesToVector3(data, ref offset);
    float wheelFrontDownforce = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelRearDownforce = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelFLCombinedTireSlip = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelFRCombinedTireSlip = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelRLCombinedTireSlip = SerializationHelpers.BytesToFloat(data, ref offset);
    float wheelRRCombinedTireSlip = SerializationHelpers.BytesToFloat(data, ref offset);
    _currentVelocity = SerializationHelpers.BytesToVector3(data, ref offset);

    SetWheelLocalEuler(0, wheelFrontLeftX, wheelFrontY);
    SetWheelLocalEuler(1, wheelFrontRightX, wheelFrontY);
    // Rear wheels get only their spin angle, and their Y keeps its current local value.
    SetWheelLocalEuler(2, wheelRearLeftX);
    SetWheelLocalEuler(3, wheelRearRightX);
    // Wheel 0's velocity is applied to all four wheels, and the downforce of wheels 0 and 2 serves
    // the front and rear pairs.
    UpdateNetworkedWheelData(_vehicleController.wheelData[0], wheelVelocity, wheelFrontDownforce, wheelFLCombinedTireSlip);
    UpdateNetworkedWheelData(_vehicleController.wheelData[1], wheelVelocity, wheelFrontDownforce, wheelFRCombinedTireSlip);
    UpdateNetworkedWheelData(_vehicleController.wheelData[2], wheelVelocity, wheelRearDownforce, wheelRLCombinedTireSlip);
    UpdateNetworkedWheelData(_vehicleController.wheelData[3], wheelVelocity, wheelRearDownforce, wheelRRCombinedTireSlip);
  }

  private void SetWheelLocalEuler(int index, float x) {
    Vector3 euler = _vehicleController.wheels[index].wheelTransform.localEulerAngles;
    SetWheelLocalEuler(index, x, euler.y);
  }

  private void SetWheelLocalEuler(int index, float x, float y) {
    Vector3 euler = _vehicleController.wheels[index].wheelTransform.localEulerAngles;
    euler.x = x;
    euler.y = y;
    _vehicleController.wheels[index].wheelTransform.localEulerAngles = euler;
  }

  /// <summary>
  /// Besides copying the received values, fills ground contact locally: grounded and hit come from
  /// the wheel collider, origin is the collider centre in world space, and rayHit comes from a
  /// downward ray of suspension travel plus radius that ignores triggers.
  /// </summary>
  private void UpdateNetworkedWheelData(EVP.WheelData wd, Vector3 velocity, float downforce, float slip) {
    wd.velocity = velocity;
    wd.downforceRatio = downforce;
    wd.combinedTireSlip = slip;

    wd.grounded = wd.collider.GetGroundHit(out wd.hit);
    wd.origin = wd.transform.TransformPoint(wd.collider.center);

    Physics.Raycast(
      wd.origin,
      wd.transform.up * -1.0f,
      out wd.rayHit,
      wd.collider.suspensionDistance + wd.collider.radius,
      Physics.DefaultRaycastLayers,
      QueryTriggerInteraction.Ignore);
  }
}
