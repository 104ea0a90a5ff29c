using System;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The game's side of an IRDS race: creates the player's car (PlayerAPI) and the AI cars (AIAPI)
/// from the scene's car of the chosen class, dresses them in their drivers' liveries, keeps the
/// other cars and runs the start countdown. Outside multiplayer the race starts by itself; in
/// multiplayer the cars arrive through OnCarCreated and StartRace comes with the start message.
/// </summary>
public class IRDSManagerFSGAssistant : FSGSingleton<IRDSManagerFSGAssistant> {
  private const float COUNTDOWN_STEP_TIME = 1f;
  /// <summary>One car per GameConstants.CarTypes, in enum order.</summary>
  public GameObject[] CarPrefabs;
  public List<AIAPI> OtherPlayers = new List<AIAPI>();
  private CoroutineHandle _countdownHandle;

  private void Start() {
    if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode != GameConstants.RaceType.MultiPlayer) {
      CreateCars();
      StartRace();
    }
  }

  private void OnDestroy() {
    Timing.KillCoroutines(_countdownHandle);
  }

  /// <summary>
  /// The other car now at the 1-based race position, or null.
  /// </summary>
  public AIAPI GetPlayerAtPosition(int position) {
    return OtherPlayers.Find(p => p.CarControllerAiInstance.racePosition == position);
  }

  /// <summary>
  /// Gives a car that has joined the race its game side: PlayerAPI and the player's livery for the
  /// local player's car, otherwise AIAPI, the livery of its driver (its driver name) and a tracker.
  /// </summary>
  public void OnCarCreated(GameObject car, bool isLocalPlayer) {
    PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
    GameConstants.CarTypes carType = prefs.Cars.LastPlayedCarType;

    if (isLocalPlayer) {
      car.AddComponent<PlayerAPI>().SetTexturesTo(GameConstants.GetDriverResource(prefs.Cars.GetDriverForCarType(carType), carType));
      return;
    }

    GameConstants.Driver driver = (GameConstants.Driver)Enum.Parse(typeof(GameConstants.Driver), car.GetComponent<IRDSCarControllerAI>().GetDriverName());
    FSGDriver driverData = GameConstants.GetDriverData(driver);
    car.name = driverData != null ? driverData.RealName : driver.ToString();

    AIAPI aiApi = car.AddComponent<AIAPI>();
    aiApi.SetTexturesTo(GameConstants.GetDriverResource(driver, carType));
    OtherPlayers.Add(aiApi);
    FSGSingleton<UIManager>.Instance.InGameScreenUIInstance.AddTracker(aiApi);
  }

  /// <summary>
  /// Routes a network car's sound to the player's effects volume.
  /// </summary>
  public void OnAudioSourceCreated(AudioSource audioSource) {
    audioSource.volume = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.SFXVolume / 100f;
  }

  /// <summary>
  /// Shows the race HUD and counts down; the cars may go once the last sprite has gone.
  /// </summary>
  public void StartRace() {
    _countdownHandle = Timing.RunCoroutine(Countdown());
  }

  /// <summary>
  /// The player's car first (driver settings slot 0, last on the grid), then AIQuantity AI cars
  /// with drivers of the car class other than the player's own livery, in random grid order.
  /// </summary>
  private void CreateCars() {
    PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
    GameConstants.CarTypes carType = prefs.Cars.LastPlayedCarType;
    GameConstants.Driver playerDriver = prefs.Cars.GetDriverForCarType(carType);
    int aiQuantity = prefs.Tracks.AIQuantity;
    IRDSLevelLoadVariables loader = FSGSingleton<ApplicationManager>.Instance.IRDSLoader;
    IRDSDriverSettings aiSettings = ImportSpreadSheetDataManager.Instance.GetDriverSettings(prefs.Tracks.LastPlayedTrack, carType, prefs.Tracks.AIDifficultyLevel);
    List<GameConstants.Driver> drivers = GameConstants.GetDriversForCarType().Where(d => d != playerDriver).OrderBy(d => Random.value).ToList();

    IRDSStatistics.totalLaps = prefs.Settings.LastLapsCount;
    loader.gridPosNumber = aiQuantity;

    for (int i = 0; i <= aiQuantity; i++) {
      loader.driverSettings[i] = aiSettings;
      GameObject car = Instantiate(CarPrefabs[(int)carType]);
      IRDSCarControllerAI controller = car.GetComponent<IRDSCarControllerAI>();
      controller.GetCarInputs().carPilot = i == 0;
      controller.driverName = i == 0 ? prefs.Settings.PlayerName : drivers[i - 1].ToString();
      IRDSPlaceCars.instance.RegisterNewCar(controller, false);
      controller.myGridPosition = i == 0 ? loader.gridPosNumber : i - 1;
      OnCarCreated(car, i == 0);
    }
  }

  private IEnumerator<float> Countdown() {
    // One frame first, so the player's car has run its Start (camera, best lap time) before the
    // HUD reads it.
    yield return 0f;

    InGameScreenUI inGameScreen = FSGSingleton<UIManager>.Instance.InGameScreenUIInstance;
    FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.InGame);

    for (int i = 0; i < inGameScreen.CountdownSprites.Length; i++) {
      inGameScreen.UpdateCountdownValue(i);
      yield return Timing.WaitForSeconds(COUNTDOWN_STEP_TIME);
    }

    inGameScreen.HideCountdown();
    IRDSStatistics.canRace = true;
  }
}
