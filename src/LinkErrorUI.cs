/*
 * Offers two ways out of a failed Facebook link: force the link onto the current account, or reset
 * local statistics and log in with the previous Facebook account. Each choice sends an analytics
 * event naming it and starts the PlayFab or Facebook call. It then goes to the home screen at
 * once, without waiting for the callback.
 */
using FSG.Util.Helpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LinkErrorUI : UIScreen
{
	public Button ForceLinkButton;
	public Button LoginWithOldAccountButton;

	void Awake()
	{
		this.CheckReferenceSet(LoginWithOldAccountButton);
		this.CheckReferenceSet(ForceLinkButton);

		ForceLinkButton.onClick.AddListener(OnForceLinkClicked);
		LoginWithOldAccountButton.onClick.AddListener(LoginWithOldFacebookAccount);
	}

	public void Show(bool state)
	{
		if (IsShowing == state)
		{
			return;
		}
		IsShowing = state;
		MainBackgroundButton.gameObject.SetActive(state);
	}

	private void OnForceLinkClicked()
	{
		FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnLinkFacebook, new Dictionary<string, object>{
			{AnalyticsConstants.State, AnalyticsConstants.FacebookLinkAnalyticsStates.ForceLink.ToString() }
		});

		FSGSingleton<PlayFabManager>.Instance.ForceLinkWithFacebook(() => {
			FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.success);
		});
		FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
	}

	private void LoginWithOldFacebookAccount()
	{
		FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.OnLinkFacebook, new Dictionary<string, object>{
			{AnalyticsConstants.State, AnalyticsConstants.FacebookLinkAnalyticsStates.LoginPreviousAccount.ToString() }
		});

		// Local statistics are replaced by a new PlayerStatistics before the login starts.
		FSGSingleton<PlayerStatisticsManager>.Instance.Statistics = new PlayerStatistics();
		FSGSingleton<FacebookManager>.Instance.LoginToPFbWithFB((error) => {
			FSG.Log.FSGDebug.LogFormat("Error : {0}", error.Description());

			// On a no-internet error the callback stops after logging; any other error falls back
			// to a guest login.
			if(error == FSGErrorCode.IRV_NoInternet)
			{
				return;
			}

			FSGSingleton<PlayFabManager>.Instance.LoginAsGuest();
		});
		FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
	}
}
