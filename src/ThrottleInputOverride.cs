/*
 * Caps and floors the throttle by speed each physics step, keyed on squared velocity. The first
 * VelocityVSMaxThrottle entry whose x exceeds it sets MaxThrottle, so a squared speed of 200 gives
 * 0.5. Only past all of those entries do the min entries apply: with the default table, a squared
 * speed above 300 sets MinThrottle to 0.25, otherwise to 0.
 */
using EVP;
using UnityEngine;

public class ThrottleInputOverride : MonoBehaviour {
  private Rigidbody _rigidBody;
  private VehicleStandardInput _stdInput;
  public GUIStyle _guiStyle;
  public Vector2[] VelocityVSMinThrottle = new[] {
    new Vector2(300.0f, 0.25f),
  };
  public Vector2[] VelocityVSMaxThrottle = new[] {
    new Vector2(0.0f, 0.25f),
    new Vector2(175.0f, 0.5f),
    new Vector2(250.0f, 1.0f),
  };

  private void Awake() {
    _rigidBody = GetComponent<Rigidbody>();
    _stdInput = GetComponent<VehicleStandardInput>();
    _guiStyle.fontSize = 16;
    _guiStyle.normal.textColor = Color.white;
  }

  private void FixedUpdate() {
    float velocity = _rigidBody.velocity.sqrMagnitude;

    for (int i = 0; i < VelocityVSMaxThrottle.Length; i++) {
      if (velocity < VelocityVSMaxThrottle[i].x) {
        _stdInput.MaxThrottle = VelocityVSMaxThrottle[i].y;
        return;
      }
    }

    for (int i = 0; i < VelocityVSMinThrottle.Length; i++) {
      if (velocity > VelocityVSMinThrottle[i].x) {
        _stdInput.MinThrottle = VelocityVSMinThrottle[i].y;
        return;
      }

      _stdInput.MinThrottle = 0.0f;
    }
  }
}
