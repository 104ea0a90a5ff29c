/*
 * Singleton front for the player's car. It listens to the car controller's lap, position and
 * race-end events, stages position changes until LateUpdate, stores lap values per lap and, when
 * the race ends, passes results to the UI, leaderboards, statistics and experience. It also sets
 * the car texture, plus shadow and helmet visibility from the camera preference. On disable it
 * cleans the screen and restores music unless the application is quitting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSG.CF2FSG;
using FSG.Util.Helpers;
using UnityEngine;

public class PlayerAPI : FSGSingleton<PlayerAPI> {
  private PilotAnimator _pilotAnimator;
  private MeshRenderer[] _meshRenderers;
  private int _futurePosition;
  private int _currentPosition;
  /// <summary>
  /// Unity calls OnApplicationQuit before OnDisable when quitting, so this flag is already set when
  /// OnDisable runs.
  /// </summary>
  private bool isApplicationQuitting;
  private bool _shouldChangePlayerPosition;
  public IRDSCarControllerAI CarControllerAiInstance;
  private Dictionary<int, float> _lapTimesDictionary = new Dictionary<int, float>();
  public int CurrentLap { get; private set; }
  public List<Material> MaterialsOnCar { get; private set; }
  public DirtScript DirtScriptInstance { get; private set; }
  public EVP.VehicleAudio VehicleAudioInstance { get; private set; }
  public IOrderedEnumerable<KeyValuePair<int, float>> SortedLapTimes { get; private set; }
  public int RacePosition => _currentPosition;
  public float CurrentLapTime => CarControllerAiInstance.GetCurrentLapTime();
  public float FastestLapTime => CarControllerAiInstance.GetFastestLapTime();

  protected override void Awake() {
    base.Awake();

    name = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
    _meshRenderers = MonobehaviourHelpers.CheckChildComponentsExist<MeshRenderer>(this);
    _pilotAnimator = MonobehaviourHelpers.CheckChildComponentExists<PilotAnimator>(this);
    CarControllerAiInstance = MonobehaviourHelpers.CheckComponentExists<IRDSCarControllerAI>(this);
    DirtScriptInstance = MonobehaviourHelpers.CheckComponentExists<DirtScript>(this);
    VehicleAudioInstance = MonobehaviourHelpers.CheckComponentExists<EVP.VehicleAudio>(this);
    CarControllerAiInstance.onLapCompletedValue += OnLapComplete;
    CarControllerAiInstance.onPositionChanged += OnPositionChange;
    CarControllerAiInstance.onRaceEnd += OnRaceEnded;

    FSGSingleton<AudioManager>.Instance.PlayMusic(false);
  }

  private void Start() {
    FSGSingleton<CF2FSGManager>.Instance.DisableAllControls(false);
    FSGSingleton<TrackManager>.Instance.IRDSCarCameraInstance.ChangeToPlayerCar();

    SetCarShadowsState();
    FSGSingleton<AudioManager>.Instance.FadeVehicleSounds(false);
    FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.PlayerFastestLapTimeOverall = FSGSingleton<PlayerStatisticsManager>.Instance.GetDetailsFor().BestTime;
  }

  private void LateUpdate() {
    if (_shouldChangePlayerPosition) {
      _shouldChangePlayerPosition = false;
      // Applying the staged value here keeps RacePosition, and the position sent with lap updates,
      // fixed through a frame's Update calls.
      _currentPosition = _futurePosition;
      FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.PositionVisualsRequireRefresh = true;
    }
  }

  private void OnDisable() {
    if (!isApplicationQuitting) {
      DirtScriptInstance.TryCleanScreen();
      FSGSingleton<AudioManager>.Instance.PlayMusic(true);
    }
  }

  private void OnApplicationQuit() {
    isApplicationQuitting = true;
  }

  public void SetPreferredControls() {
    // Only these three modes are mapped; any other value leaves the current control mode
    // unchanged.
    switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PreferedControlMode) {
      case GameConstants.ControlMode.TiltSteering:
        FSGSingleton<CF2FSGManager>.Instance.ControlMode = GameConstants.ControlMode.TiltSteering;
        break;
      case GameConstants.ControlMode.DirectionalArrows:
        FSGSingleton<CF2FSGManager>.Instance.ControlMode = GameConstants.ControlMode.DirectionalArrows;
        break;
      case GameConstants.ControlMode.VirtualWheel:
        FSGSingleton<CF2FSGManager>.Instance.ControlMode = GameConstants.ControlMode.VirtualWheel;
        break;
    }
  }

  public void SetTexturesTo(Texture texture) {
    MaterialsOnCar = new List<Material>();

    // Needs at least one mesh renderer; its material is cloned once and that same clone is given
    // to every renderer.
    Material mat = new Material(_meshRenderers[0].material) {
      mainTexture = texture,
      name = "CarMaterial"
    };

    foreach (MeshRenderer mr in _meshRenderers) {
      mr.material = mat;
      MaterialsOnCar.Add(mr.material);
    }
  }

  public void SortLapTimesByValue() {
    // OrderBy is deferred, so SortedLapTimes re-sorts the live dictionary each time it is
    // enumerated, including laps added later.
    SortedLapTimes = _lapTimesDictionary.OrderBy(entry => entry.Value);
  }

  public IEnumerable<KeyValuePair<int, float>> GetLastLaps(int numberOfLaps) {
    // Assumes keys 1..Count. With 5 laps and numberOfLaps 3, start is 2 and count is 3, giving
    // keys 3 to 5; numberOfLaps 10 gives keys 1 to 5. A negative numberOfLaps makes the capacity
    // negative, which the Dictionary constructor rejects.
    int startIndex = Mathf.Max(0, _lapTimesDictionary.Count - numberOfLaps);
    int count = Mathf.Min(_lapTimesDictionary.Count, numberOfLaps);
    Dictionary<int, float> result = new Dictionary<int, float>(count);

    for (int i = startIndex; i < startIndex + count; i++) {
      result.Add(i + 1, _lapTimesDictionary[i + 1]);
    }

    return result;
  }

  public void SetCarShadowsState() {
    GameConstants.CarCameraTypes cameraType = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CameraLocation;
    // Shadows are cast and received only for the two exterior cameras.
    bool exteriorCamera = cameraType == GameConstants.CarCameraTypes.ExteriorFar || cameraType == GameConstants.CarCameraTypes.ExteriorNear;

    foreach (MeshRenderer r in _meshRenderers) {
      r.shadowCastingMode = exteriorCamera ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
      r.receiveShadows = exteriorCamera;
    }

    // The helmet is hidden only for the interior camera; every other camera keeps it shown.
    _pilotAnimator.PilotHelmetMeshRenderer.enabled = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.CameraLocation != GameConstants.CarCameraTypes.Interior;
  }

  private void OnRaceEnded() {
    switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode) {
      case GameConstants.RaceType.HotLaps:
        // Hot laps and multiplayer both push the fastest lap to the leaderboard; multiplayer also
        // sends it to PhotonManager first.
        FSGSingleton<LeaderboardManager>.Instance.PushLeaderboardTime(IRDSStatistics.CurrentCar.GetFastestLapTime());
        break;
      case GameConstants.RaceType.MultiPlayer:
        FSGPunSingleton<PhotonManager>.Instance.SetBestLapTime(FastestLapTime);
        FSGSingleton<LeaderboardManager>.Instance.PushLeaderboardTime(IRDSStatistics.CurrentCar.GetFastestLapTime());
        break;
      case GameConstants.RaceType.Career:
        CareerModeManager.Instance.UpdateResultsForRace();
        break;
    }

    FSGSingleton<ExperienceManager>.Instance.AddPlayerExp(GameConstants.GetXpValueToGrant());
    FSGSingleton<PlayerStatisticsManager>.Instance.AddStatistics(IRDSStatistics.CurrentCar.racePosition, IRDSStatistics.CurrentCar.GetFastestLapTime());
    FSGSingleton<RateAppManager>.Instance.ShowRateApp(false);
    // Sorting before the end screen opens means SortedLapTimes is already set when that screen is
    // shown.
    SortLapTimesByValue();

    if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.Career) {
      FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.EndOfGameCareer);
    } else {
      FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.EndOfGame);
    }
  }

  private void OnLapComplete(int currentLap) {
    // Same rule as in AIAPI: a reported lap n is stored as n-1 unless n-1 is already taken, and
    // lap 0 is ignored.
    EnsureUniqueLapIndex(ref currentLap);

    if (currentLap == 0) {
      return;
    }

    CurrentLap = currentLap;

    _lapTimesDictionary.Add(currentLap, CarControllerAiInstance.GetEllapsedTime());

    // The final lap is stored but sends no lap update to the in-game UI.
    if (currentLap == IRDSStatistics.totalLaps) {
      return;
    }

    // _currentPosition is the value last applied in LateUpdate, not any position staged during
    // this frame.
    FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.OnPlayerCompleteLap(
      currentLap,
      _lapTimesDictionary[currentLap],
      CarControllerAiInstance.fastestLapTime,
      CarControllerAiInstance.GetCurrentTotalRaceTime(),
      _currentPosition);
  }

  private void OnPositionChange() {
    _shouldChangePlayerPosition = true;
    _futurePosition = CarControllerAiInstance.racePosition;
  }

  private void EnsureUniqueLapIndex(ref int currentLap) {
    currentLap--;

    if (_lapTimesDictionary.ContainsKey(currentLap)) {
      currentLap++;
    }
  }
}
