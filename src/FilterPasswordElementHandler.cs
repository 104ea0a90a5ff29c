/*
 * Drives the private-race filter toggle in the multiplayer filter list. Init copies the saved
 * PrivateRaceFilterState onto the toggle. Each later change goes through SetToggleState, which
 * swaps the sprite, writes the preference and saves, and then an analytics event is sent.
 */
using System.Collections.Generic;
using FSG.MobileFramework.Analytics;
using FSG.Util.MonoBehaviourSingletons;
using UnityEngine;

public class FilterPasswordElementHandler : FilterElementHandler
{
    #region Event Override Methods

    /// <summary>
    /// Toggle this toggle on/off.
    /// Save it to preferences
    /// </summary>
    protected override void OnToggleValueChanged(bool state)
    {
        base.OnToggleValueChanged(state);
        SetToggleState(state);

        // The reported value is Off when state is true, the same inversion SetToggleState uses
        // when it picks OffState for a true state.
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.MPFilters,
            new Dictionary<string, object>()
            {
                {
                    AnalyticsConstants.MPPasswordFilter,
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
        ToggleInstance.isOn = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PrivateRaceFilterState;
        SetToggleState(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PrivateRaceFilterState);
    }

    #endregion

    #region Private Methods

    private void SetToggleState(bool state)
    {
        OnOffToggleImage.sprite = (state) ? OffState : OnState;
        // The preference is written before the save call, so the save picks up the new value; a
        // false state is stored and saved too.
        FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PrivateRaceFilterState = state;
        FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();
    }

    #endregion
}
