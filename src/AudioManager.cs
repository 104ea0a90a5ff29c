using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays the game's sounds by name, each on its own source under this object, and the menu music; the
/// SFX and Music volumes (0..100 in the preferences) are set on the mixer's exposed parameters.
/// </summary>
public class AudioManager : FSGSingleton<AudioManager>
{
    private const string SOUNDS_RESOURCE_FOLDER = "Sounds/";
    private const float VEHICLE_FADE_TIME = 1f;

    public AudioMixer Mixer;

    private readonly Dictionary<SoundNames, AudioSource> _sources = new Dictionary<SoundNames, AudioSource>();
    private CoroutineHandle _fadeVehiclesHandle;
    private float _vehicleVolume = 1f;

    private void Start()
    {
        ApplyVolumes();
        PlayMusic(true);
    }

    public void PlaySound(SoundNames sound)
    {
        GetSource(sound).Play();
    }

    public void PlaySoundWithDelay(SoundNames sound, float delay)
    {
        GetSource(sound).PlayDelayed(delay);
    }

    public void StopSound(SoundNames sound)
    {
        GetSource(sound).Stop();
    }

    /// <summary>
    /// The menu music stops while a race car exists and starts again after it.
    /// </summary>
    public void PlayMusic(bool play)
    {
        AudioSource music = GetSource(SoundNames.music);
        if (!play)
            music.Stop();
        else if (!music.isPlaying)
            music.Play();
    }

    /// <summary>
    /// Pauses every sound but the music, the cars' included, while the race options are open.
    /// </summary>
    public void PauseSFXBus(bool pause)
    {
        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            if (source == GetSource(SoundNames.music))
                continue;
            if (pause)
                source.Pause();
            else
                source.UnPause();
        }
    }

    /// <summary>
    /// Fades the cars' sources (every source not under this object) out or back in over a second.
    /// </summary>
    public void FadeVehicleSounds(bool fadeOut)
    {
        Timing.KillCoroutines(_fadeVehiclesHandle);
        _fadeVehiclesHandle = Timing.RunCoroutine(FadeVehicles(fadeOut ? 0f : 1f));
    }

    /// <summary>
    /// Maps the 0..100 volumes onto the mixer range MIXER_MIN_VALUE..MIXER_MAX_VALUE (dB).
    /// </summary>
    public void ApplyVolumes()
    {
        PlayerPreferences.SettingsData settings = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings;
        Mixer.SetFloat(GameConstants.SFX_PARAMETER_NAME, Mathf.Lerp(GameConstants.MIXER_MIN_VALUE, GameConstants.MIXER_MAX_VALUE, settings.SFXVolume / 100f));
        Mixer.SetFloat(GameConstants.MUSIC_PARAMETER_NAME, Mathf.Lerp(GameConstants.MIXER_MIN_VALUE, GameConstants.MIXER_MAX_VALUE, settings.MusicVolume / 100f));
    }

    private IEnumerator<float> FadeVehicles(float targetVolume)
    {
        while (_vehicleVolume != targetVolume)
        {
            _vehicleVolume = Mathf.MoveTowards(_vehicleVolume, targetVolume, Time.deltaTime / VEHICLE_FADE_TIME);
            foreach (AudioSource source in FindObjectsOfType<AudioSource>())
            {
                if (source.transform.parent != transform)
                    source.volume = _vehicleVolume;
            }
            yield return 0f;
        }
    }

    private AudioSource GetSource(SoundNames sound)
    {
        AudioSource source;
        if (!_sources.TryGetValue(sound, out source))
        {
            GameObject soundObject = new GameObject(sound.ToString());
            soundObject.transform.SetParent(transform);
            source = soundObject.AddComponent<AudioSource>();
            // A clip missing from Resources/Sounds plays as a blank clip of the sound's name.
            source.clip = Resources.Load<AudioClip>(SOUNDS_RESOURCE_FOLDER + sound);
            if (source.clip == null)
                source.clip = AudioClip.Create(sound.ToString(), 1, 1, 44100, false);
            source.loop = sound == SoundNames.music;
            _sources.Add(sound, source);
        }
        return source;
    }
}
