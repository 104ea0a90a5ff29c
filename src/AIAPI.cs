/*
 * Tracks one AI car's race position, lap values and body shader from its controller's events.
 * Position changes are staged by OnPositionChange and applied in LateUpdate, and lap completions
 * are stored per lap for GetTimeUntilLap to sum. SetDirtShader and SetOutlineShader swap the
 * shader on all child renderers, and _isOnDirtShader makes repeated calls do nothing.
 */
using System.Collections.Generic;
using FSG.Util.Helpers;
using UnityEngine;

public class AIAPI : MonoBehaviour {
  public IRDSCarControllerAI CarControllerAiInstance;
  private Shader _fsgDirtShader;
  private Shader _outlineShader;
  private Renderer[] _meshRenderers;
  private int _futureRacePosition;
  private int _currentRacePosition;
  private bool _shouldChangePlayerPosition;
  private bool _isOnDirtShader = true;
  private Dictionary<int, float> _lapTimesDictionary = new Dictionary<int, float>();
  public int RacePosition => _currentRacePosition;

  public List<Material> MaterialsOnCar {
    get;
    private set;
  }

  private void Awake() {
    _meshRenderers = MonobehaviourHelpers.CheckChildComponentsExist<Renderer>(this);
    CarControllerAiInstance = MonobehaviourHelpers.CheckComponentExists<IRDSCarControllerAI>(this);
    CarControllerAiInstance.onLapCompletedValue += OnLapComplete;
    CarControllerAiInstance.onPositionChanged += OnPositionChange;
    _fsgDirtShader = Shader.Find("FSG/Dirt");
    _outlineShader = Shader.Find("Outlined/Silhouette Only");
  }

  /// <summary>
  /// Applying the staged value here keeps RacePosition fixed through a frame's Update calls and
  /// raises the UI refresh flag once per frame, even if several changes arrived.
  /// </summary>
  private void LateUpdate() {
    if (_shouldChangePlayerPosition) {
      _shouldChangePlayerPosition = false;
      _currentRacePosition = _futureRacePosition;
      FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.PositionVisualsRequireRefresh = true;
    }
  }

  public void SetDirtShader() {
    if (_isOnDirtShader) {
      return;
    }

    _isOnDirtShader = true;

    foreach (Renderer r in _meshRenderers) {
      r.material.shader = _fsgDirtShader;
    }
  }

  public void SetOutlineShader() {
    if (!_isOnDirtShader) {
      return;
    }

    // The outline is applied only when the camera is neither exterior one; otherwise the dirt
    // shader and the flag stay as they are.
    if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CameraLocation != GameConstants.CarCameraTypes.ExteriorFar &&
        FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CameraLocation != GameConstants.CarCameraTypes.ExteriorNear) {
      _isOnDirtShader = false;

      foreach (Renderer r in _meshRenderers) {
        r.material.shader = _outlineShader;
      }
    }
  }

  /// <summary>
  /// Adds the stored values for keys 1 to lap; a lap of 0 or below returns 0, and a missing key
  /// throws KeyNotFoundException.
  /// </summary>
  public float GetTimeUntilLap(int lap) {
    float result = 0;
    for (int i = 1; i <= lap; i++) {
      result += _lapTimesDictionary[i];
    }

    return result;
  }

  public void SetTexturesTo(Texture texture) {
    MaterialsOnCar = new List<Material>();

    Material mat = new Material(_meshRenderers[0].material) {
      mainTexture = texture,
      name = "CarMaterial"
    };

    foreach (Renderer r in _meshRenderers) {
      r.material = mat;
      MaterialsOnCar.Add(r.material);
    }
  }

  private void OnPositionChange() {
    _shouldChangePlayerPosition = true;
    _futureRacePosition = CarControllerAiInstance.racePosition;
  }

  private void OnLapComplete(int currentLap) {
    EnsureUniqueLapIndex(ref currentLap);

    if (currentLap == 0) {
      return;
    }

    _lapTimesDictionary.Add(currentLap, CarControllerAiInstance.GetEllapsedTime());

    if (currentLap == IRDSStatistics.totalLaps) {
      return;
    }

    // Lap delta updates in the in-game UI are switched off only when the player leads and this car
    // is second.
    if (FSGSingleton<PlayerAPI>.Instance.RacePosition == 1 && _currentRacePosition == 2) {
      FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.ShouldUpdateLapDeltaTime = false;
    }
  }

  /// <summary>
  /// Lowers the reported lap by one unless that key is already taken: lap 1 becomes 0 and is
  /// skipped, and a repeated report of 2 is stored under 2 instead of 1.
  /// </summary>
  private void EnsureUniqueLapIndex(ref int currentLap) {
    currentLap--;

    if (_lapTimesDictionary.ContainsKey(currentLap)) {
      currentLap++;
    }
  }
}
