using System.Collections.Generic;
using FSG.Log;
using MovementEffects;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Device facts, the registered driver profiles and the race scene loads: a race scene is loaded with
/// its activation held until the loading screen asks for it, and left by loading the empty scene.
/// </summary>
public class ApplicationManager : FSGSingleton<ApplicationManager>
{
    // Driver profiles as the inspector held them, shipped as Resources/DriverProfiles.json.
    private const string DRIVER_PROFILES_RESOURCE = "DriverProfiles";

    public List<FSGDriver> RegisteredDrivers;
    public IRDSLevelLoadVariables IRDSLoader;

    private bool _isPaused;

    public AsyncOperation SceneLoadingRoutine { get; private set; }

    /// <summary>
    /// The 2436x1125 screen, which InitLoadingUI also treats as the iPhone X.
    /// </summary>
    public bool IsIphoneX
    {
        get { return Screen.width == 2436 && Screen.height == 1125; }
    }

    public string DeviceName
    {
        get
        {
            string deviceName = SystemInfo.deviceName;
            if (string.IsNullOrEmpty(deviceName))
                return GameConstants.DEFAULT_DEVICE_NAME;
            return deviceName.Length > GameConstants.MAX_CHARS_IN_DEVICE_NAME ? deviceName.Substring(0, GameConstants.MAX_CHARS_IN_DEVICE_NAME) : deviceName;
        }
    }

    /// <summary>
    /// Pausing stops the race clock; every race component runs on scaled time.
    /// </summary>
    public bool IsPaused
    {
        get { return _isPaused; }
        set
        {
            _isPaused = value;
            Time.timeScale = value ? 0f : 1f;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        RegisteredDrivers = JsonConvert.DeserializeObject<List<FSGDriver>>(Resources.Load<TextAsset>(DRIVER_PROFILES_RESOURCE).text);
        // The race settings chosen on the menus live on this object, which outlasts the scene loads.
        IRDSLoader = gameObject.AddComponent<IRDSLevelLoadVariables>();
    }

    public bool IsDefaultName()
    {
        return string.IsNullOrEmpty(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName);
    }

    /// <summary>
    /// "", ".", ".." and "..." in turn, two steps a second.
    /// </summary>
    public string GetEllipse()
    {
        return GameConstants.ELLIPSES_TEXT.Substring(0, (int)(Time.time * 2f) % (GameConstants.ELLIPSES_TEXT.Length + 1));
    }

    /// <summary>
    /// Starts loading the scene of the last played track; it activates on ActivateSceneNow/In. A career
    /// race is driven in the car class of its series (Midgets, Non-Winged, Winged in threes).
    /// </summary>
    public void LoadSceneToStartRace()
    {
        PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
        GameConstants.CarTypes car = prefs.Cars.LastPlayedCarType;
        if (prefs.Settings.LastRaceMode == GameConstants.RaceType.Career)
        {
            int carClass = (int)CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId / 3;
            car = carClass == 0 ? GameConstants.CarTypes.MidgetCar : carClass == 1 ? GameConstants.CarTypes.NonWingedCar : GameConstants.CarTypes.WingedCar;
            FSGSingleton<PlayerPreferencesManager>.Instance.SetPreferredCar(car);
        }
        IRDSLoader.selectedCar = car.ToString();

        string sceneName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrack.ToString();
        FSGDebug.LogFormat("Loading race scene {0}", sceneName);
        SceneLoadingRoutine = SceneManager.LoadSceneAsync(sceneName);
        SceneLoadingRoutine.allowSceneActivation = false;
    }

    public void ActivateSceneNow()
    {
        if (SceneLoadingRoutine == null)
            return;
        SceneLoadingRoutine.allowSceneActivation = true;
        SceneLoadingRoutine = null;
    }

    public void ActivateSceneIn(float seconds)
    {
        Timing.RunCoroutine(ActivateSceneAfter(seconds));
    }

    private IEnumerator<float> ActivateSceneAfter(float seconds)
    {
        yield return Timing.WaitForSeconds(seconds);
        ActivateSceneNow();
    }

    /// <summary>
    /// Leaves the race scene for the empty scene, then starts the same race again, the next career race,
    /// or shows the menu of the last race mode; with no flag the caller shows its own screen.
    /// </summary>
    public void ExitRace(bool restartRace = false, bool nextCareerRace = false, bool showMenu = false)
    {
        IsPaused = false;
        SceneLoadingRoutine = null;
        SceneManager.LoadScene(GameConstants.EMPTY_SCENE);

        if (nextCareerRace)
        {
            FSGSingleton<PlayerPreferencesManager>.Instance.SetRaceMode(GameConstants.RaceType.Career);
            FSGSingleton<PlayerPreferencesManager>.Instance.SetLastPlayedTrack(CareerModeManager.Instance.GetCurrentRaceTrack());
        }

        if (restartRace || nextCareerRace)
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.LoadingScreen);
            LoadSceneToStartRace();
        }
        else if (showMenu)
        {
            FSGSingleton<UIManager>.Instance.OnHomeButtonPress();
        }
    }

    public void RestartGame()
    {
        ExitRace(true);
    }

    /// <summary>A banned player may only practice: the banned screen shows instead.</summary>
    public void LoadNextCareerTrackScene()
    {
        if (FSGSingleton<PlayFabManager>.Instance.IsBanned) FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.BannedWarningScreen);
        else ExitRace(false, true);
    }
}
