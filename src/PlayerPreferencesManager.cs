/*
 * Keeps a single PlayerPreferences object for the session, loaded on first read of Prefs from a
 * JSON string in PlayerPrefs and written back in full by every setter. Each setter changes one
 * field under Cars, Tracks or Settings and then calls SavePlayerPrefChanges. The car and skin
 * setters also redraw the car preview through the CarRenderTexture singleton, and the volume
 * setters call AudioManager.ApplyVolumes. The sensitivity setters share one helper indexed by
 * control mode.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Holds the player's preferences, read from PlayerPrefs on first use; each setter changes one value and
/// saves the whole set at once.
/// </summary>
public class PlayerPreferencesManager : FSGSingleton<PlayerPreferencesManager>
{
    /// <summary>
    /// Every preference is stored as one JSON string under this single PlayerPrefs key.
    /// </summary>
    private const string PREFS_KEY = "PlayerPreferences";

    // Replace, so the lists a PlayerPreferences constructor fills are not added to on load.
    private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

    /// <summary>
    /// Stays null until Prefs is first read, and is not reset afterwards.
    /// </summary>
    private PlayerPreferences _prefs;

    public PlayerPreferences Prefs
    {
        get
        {
            if (_prefs == null)
            {
                string json = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
                // A key that is missing or empty gives a new default PlayerPreferences; otherwise
                // the stored JSON is read using the Replace setting.
                _prefs = string.IsNullOrEmpty(json) ? new PlayerPreferences() : JsonConvert.DeserializeObject<PlayerPreferences>(json, _jsonSettings);
            }
            return _prefs;
        }
    }

    public void SavePlayerPrefChanges()
    {
        // Reading Prefs here loads the preferences first if nothing has touched them yet. Saving
        // is done without the Replace setting, which only matters when loading.
        PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(Prefs));
        // PlayerPrefs.Save writes the stored values to disk right away.
        PlayerPrefs.Save();
    }

    public void SetPreferredCar(GameConstants.CarTypes car)
    {
        Prefs.Cars.LastPlayedCarType = car;
        SavePlayerPrefChanges();
        // The preview shows the driver stored for the chosen car, which is fetched after the save.
        FSGSingleton<CarRenderTexture>.Instance.SetCarTexture(Prefs.Cars.GetDriverForCarType(car), car);
    }

    public void ChangeSkin(GameConstants.Driver driver)
    {
        // The skin is set for the last played car, the one SetPreferredCar stored.
        Prefs.Cars.SetSkin(Prefs.Cars.LastPlayedCarType, driver);
        SavePlayerPrefChanges();
        FSGSingleton<CarRenderTexture>.Instance.SetCarTexture(driver, Prefs.Cars.LastPlayedCarType);
    }

    public void SetCameraLocation(GameConstants.CarCameraTypes camera)
    {
        Prefs.Cars.CameraLocation = camera;
        SavePlayerPrefChanges();
    }

    public void SetLastPlayedTrack(GameConstants.Tracks track)
    {
        Prefs.Tracks.LastPlayedTrack = track;
        SavePlayerPrefChanges();
    }

    public void SetTimeTrack(GameConstants.DayNight time)
    {
        Prefs.Tracks.LastPlayedTrackDayNight = time;
        SavePlayerPrefChanges();
    }

    public void SetAIQuantity(int count)
    {
        Prefs.Tracks.AIQuantity = count;
        SavePlayerPrefChanges();
    }

    public void SetAIDifficulty(GameConstants.AIDifficulty level)
    {
        Prefs.Tracks.AIDifficultyLevel = level;
        SavePlayerPrefChanges();
    }

    public void SetNumberOfLaps(int laps)
    {
        Prefs.Settings.LastLapsCount = laps;
        SavePlayerPrefChanges();
    }

    public void SetRaceMode(GameConstants.RaceType mode)
    {
        Prefs.Settings.LastRaceMode = mode;
        SavePlayerPrefChanges();
    }

    public void SetPreferredInputMode(GameConstants.ControlMode mode)
    {
        Prefs.Settings.PreferedControlMode = mode;
        SavePlayerPrefChanges();
    }

    public void SetArrowsSensitivity(float sensitivity)
    {
        // The three sensitivity setters differ only in which ControlMode entry they change.
        SetSensitivity(GameConstants.ControlMode.DirectionalArrows, sensitivity);
    }

    public void SetVirtualWheel(float sensitivity)
    {
        SetSensitivity(GameConstants.ControlMode.VirtualWheel, sensitivity);
    }

    public void SetTiltSensitivity(float sensitivity)
    {
        SetSensitivity(GameConstants.ControlMode.TiltSteering, sensitivity);
    }

    /// <summary>
    /// The slider gives whole degrees (0..10); the tilt setting keeps them as a fraction, 5 as 0.05.
    /// </summary>
    public void SetDeadZoneSensitivity(float degrees)
    {
        // ControlsSensitivity is indexed by the mode's value, and only the TiltSteering entry's
        // dead zone is changed here.
        Prefs.Settings.ControlsSensitivity[(int)GameConstants.ControlMode.TiltSteering].TiltDeadZonePercentage = degrees / 100f;
        SavePlayerPrefChanges();
    }

    public void SetSFXVolume(float volume)
    {
        Prefs.Settings.SFXVolume = volume;
        SavePlayerPrefChanges();
        // ApplyVolumes is called after the new volume is stored in Prefs.
        FSGSingleton<AudioManager>.Instance.ApplyVolumes();
    }

    public void SetMusicVolume(float volume)
    {
        Prefs.Settings.MusicVolume = volume;
        SavePlayerPrefChanges();
        FSGSingleton<AudioManager>.Instance.ApplyVolumes();
    }

    private void SetSensitivity(GameConstants.ControlMode mode, float sensitivity)
    {
        // The mode's value is the list index, so the list needs an entry for every mode that is
        // passed in.
        Prefs.Settings.ControlsSensitivity[(int)mode].Sensitivity = sensitivity;
        SavePlayerPrefChanges();
    }
}
