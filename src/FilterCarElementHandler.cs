/*
 * Binds one car-type filter toggle to its CarFilter entry in saved preferences. Init copies the
 * saved state onto the toggle. Each later change updates the sprites, writes the state back, saves
 * and sends analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FSG.Util.Helpers;

public class FilterCarElementHandler : FilterElementHandler
{
	public Image CarImage;
	public GameConstants.CarTypes CarType;
	/// <summary>
	/// Stays null when no saved filter has this CarType. State changes then still update the
	/// visuals and call save, but store nothing.
	/// </summary>
	private PlayerPreferences.SettingsData.CarFilter _carFilter;

	void Start ()
	{
		this.CheckReferenceSet(CarImage);
	}

	protected override void OnToggleValueChanged(bool state)
	{
		base.OnToggleValueChanged(state);
		RefreshVisualsAndSave(state);
		FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.MPFilters, new Dictionary<string, object>{
			{CarType.Description(), state ? AnalyticsConstants.Off : AnalyticsConstants.On}
		});
	}

	public override void Init ()
	{
		base.Init();
		// If more than one saved filter has this CarType, each is applied in turn and the last one
		// is kept.
		foreach(PlayerPreferences.SettingsData.CarFilter carFilter in FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.CarFilters)
		{
			if(carFilter.CarType == CarType)
			{
				_carFilter = carFilter;
				ToggleInstance.isOn = carFilter.State;
                RefreshVisualsAndSave(carFilter.State);
				
			}
		}

		if(_carFilter == null)
		{
			FSG.Log.FSGDebug.LogWarningFormat("Car filter {0} - {1} data will not be saved", name, CarType);
		}
	}

	private void RefreshVisualsAndSave(bool state)
	{
		if (_carFilter != null)
		{
			_carFilter.State = state;
		}
		OnOffToggleImage.sprite = state ? OffState : OnState;
		FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();
		CarImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(CarType, false);
	}
}
