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
    GameConstants.CarTypes carType = (GameConstants.CarTypes)Enum.Parse(typeof(GameConstants.CarTypes), FSGSingleton<ApplicationManager>.Instance.IRDSLoader.selectedCar);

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
  /// The player's car first (driver settings slot 0, last on the grid), then the AI cars in random
  /// grid order: a career race fields the series' drivers at the series' difficulty, any other race
  /// AIQuantity drivers of the car class other than the player's own livery.
  /// </summary>
  private void CreateCars() {
    PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
    IRDSLevelLoadVariables loader = FSGSingleton<ApplicationManager>.Instance.IRDSLoader;
    GameConstants.CarTypes carType = (GameConstants.CarTypes)Enum.Parse(typeof(GameConstants.CarTypes), loader.selectedCar);
    GameConstants.Driver playerDriver = prefs.Cars.GetDriverForCarType(carType);
    GameConstants.AIDifficulty difficulty = prefs.Tracks.AIDifficultyLevel;
    IEnumerable<GameConstants.Driver> field = GameConstants.GetDriversForCarType().Where(d => d != playerDriver);
    int aiQuantity = prefs.Tracks.AIQuantity;

    if (prefs.Settings.LastRaceMode == GameConstants.RaceType.Career) {
      GameConstants.CareerSeries series = CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId;
      // The series standings hold the drivers' real names and "(Player)", which matches no driver.
      field = CareerModeManager.Instance.CareerStagesDataInstance[series].CareerSeriesDriversAndScore.Keys
        .Select(GameConstants.GetDriverDataFromRealName).Where(d => d != null).Select(d => d.DriverRef);
      difficulty = (GameConstants.AIDifficulty)((int)series % 3);
      aiQuantity = field.Count();
    }

    List<GameConstants.Driver> drivers = field.OrderBy(d => Random.value).Take(aiQuantity).ToList();
    IRDSDriverSettings aiSettings = ImportSpreadSheetDataManager.Instance.GetDriverSettings(prefs.Tracks.LastPlayedTrack, carType, difficulty);
    IRDSStatistics.totalLaps = prefs.Settings.LastLapsCount;
    loader.gridPosNumber = drivers.Count;

    for (int i = 0; i <= drivers.Count; i++) {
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
