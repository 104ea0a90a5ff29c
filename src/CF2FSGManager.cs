using UnityEngine;

namespace FSG.CF2FSG {
  /// <summary>
  /// Owns the on-screen touch control rigs, one per GameConstants.ControlMode in enum order: only
  /// the rig of the current mode shows, and none while the controls are disabled (every screen
  /// but the race).
  /// </summary>
  public class CF2FSGManager : FSGSingleton<CF2FSGManager> {
    public GameObject[] ControlRigs = new GameObject[0];
    private GameConstants.ControlMode _controlMode;
    private bool _controlsDisabled = true;

    public GameConstants.ControlMode ControlMode {
      get { return _controlMode; }
      set {
        _controlMode = value;
        RefreshRigs();
      }
    }

    public void DisableAllControls(bool disable) {
      _controlsDisabled = disable;
      RefreshRigs();
    }

    private void RefreshRigs() {
      for (int i = 0; i < ControlRigs.Length; i++) {
        ControlRigs[i].SetActive(!_controlsDisabled && i == (int)_controlMode);
      }
    }
  }
}
