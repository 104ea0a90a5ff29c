using System.Collections.Generic;
using FSG.Log;
using FSG.MobileFramework.Analytics;
using FSG.Util.Helpers;
using FSG.Util.MonoBehaviourSingletons;
using static GameConstants;
using UnityEngine;
using UnityEngine.UI;
using MonobehaviourHelpers = FSG.Util.Helpers.MonobehaviourHelpers;

public class FilterTrackElementHandler : FilterElementHandler
{
    public Text TrackText;
    public Image TrackImage;
    public Tracks Track;

    private PlayerPreferences.SettingsData.TrackFilter _trackFilter;

    #region Monobehavior Methods

    private void Start()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, TrackText);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackImage);
    }

    #endregion

    #region Abstract Methods Override Methods

    /// <summary>
    /// Toggle this toggle on/off.
    /// Save it to preferences
    /// </summary>
    protected override void OnToggleValueChanged(bool state)
    {
        base.OnToggleValueChanged(state);
        RefreshVisualsAndSave(state);

        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.MPFilters,
            new Dictionary<string, object>()
            {
                {
                    Track.Description(),
                    state ? AnalyticsConstants.Off : AnalyticsConstants.On
                }
            });
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// This is called from FilterElementHandlers
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Loop through preferences, find this toggles track and set its previous state
        foreach (PlayerPreferences.SettingsData.TrackFilter trackFilter in FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.TrackFilters)
        {
            if (trackFilter.Track == Track)
            {
                // Keeps a reference to the preference entry itself, so later toggles write
                // straight into the saved filter list.
                _trackFilter = trackFilter;

                // Setting isOn may raise OnToggleValueChanged, which saves and sends analytics
                // before RefreshVisualsAndSave runs again.
                ToggleInstance.isOn = trackFilter.State;
                RefreshVisualsAndSave(trackFilter.State);
            }
        }

        // When no preference entry matches this track, _trackFilter stays null and its toggle
        // state is not kept.
        if (_trackFilter == null)
        {
            FSGDebug.LogWarningFormat("Track filter filter {0} - {1} data will not be saved", name, Track);
        }
    }

    #endregion

    #region Private Methods

    private void RefreshVisualsAndSave(bool state)
    {
        // Writes into the shared preferences object before saving, when Init found a matching
        // entry.
        if (_trackFilter != null)
            _trackFilter.State = state;
        TrackText.text = Track.Description();

        // Same inverted mapping as the password filter: a true state shows the OffState sprite.
        OnOffToggleImage.sprite = (state) ? OffState : OnState;
        FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();

        TrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(Track, UIManager.TrackIconType.Transparent);
    }

    #endregion
}
