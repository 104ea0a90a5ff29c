using System;
using Facebook.Unity;
using FSG.Log;
using FSG.Util.Helpers;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Owns the PlayFab session: at start a guest login with this device's id (or the Facebook login when
/// that was the last one used), then the display name, the LED news and the latest-version check from
/// the title data. A banned account is refused by the service and sees the banned screen.
/// </summary>
public class PlayFabManager : FSGSingleton<PlayFabManager>
{
    private const string LED_NEWS_KEY = "LEDNews";
    private const string LATEST_VERSION_KEY = "LatestVersion";

    public string PFID { get; private set; }
    public string LEDNews { get; private set; } = string.Empty;
    /// <summary>Set when the service refused the login for a ban: no leaderboard posts, online or career races.</summary>
    public bool IsBanned { get; private set; }

    void Start()
    {
        if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LoginPreference == GameConstants.LogInMode.Facebook)
        {
            FSGSingleton<FacebookManager>.Instance.LoginToPFbWithFB((error) => {
                if (!IsBanned) LoginAsGuest();
            });
        }
        else
        {
            LoginAsGuest();
        }
    }

    public void LoginAsGuest()
    {
        PlayFabClientAPI.LoginWithCustomID(
            new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true, InfoRequestParameters = GetInfoRequest() },
            (result) => OnLoggedIn(result, GameConstants.LogInMode.Guest),
            (error) => OnLoginFailed(error));
    }

    /// <summary>Logs into the account linked to the Facebook user logged in on this device.</summary>
    public void LoginWithFacebook(Action<FSGErrorCode> onError)
    {
        PlayFabClientAPI.LoginWithFacebook(
            new LoginWithFacebookRequest { AccessToken = AccessToken.CurrentAccessToken?.TokenString, InfoRequestParameters = GetInfoRequest() },
            (result) => OnLoggedIn(result, GameConstants.LogInMode.Facebook),
            (error) => onError(OnLoginFailed(error)));
    }

    /// <summary>Links the logged-in Facebook user to this account; forceLink takes it from the account that holds it.</summary>
    public void LinkWithFacebook(bool forceLink, Action onSuccess, Action<FSGErrorCode> onError)
    {
        PlayFabClientAPI.LinkFacebookAccount(
            new LinkFacebookAccountRequest { AccessToken = AccessToken.CurrentAccessToken?.TokenString, ForceLink = forceLink },
            (result) => {
                FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LoginPreference = GameConstants.LogInMode.Facebook;
                FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();
                onSuccess();
            },
            (error) => onError(GetErrorCode(error)));
    }

    public void ForceLinkWithFacebook(Action onSuccess)
    {
        LinkWithFacebook(true, onSuccess, (error) => FSGDebug.LogWarningFormat("Force link failed: {0}", error.Description()));
    }

    /// <summary>The result is "Success", or the service's message ("Name not available" when another player holds the name).</summary>
    public void SetPlayerDisplayName(string displayName, Action<string> result)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(
            new UpdateUserTitleDisplayNameRequest { DisplayName = displayName },
            (response) => {
                FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName = response.DisplayName;
                FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();
                result(GameConstants.SUCCESS_KEY);
            },
            (error) => result(error.ErrorMessage));
    }

    private GetPlayerCombinedInfoRequestParams GetInfoRequest()
    {
        return new GetPlayerCombinedInfoRequestParams { GetPlayerProfile = true, GetTitleData = true };
    }

    private void OnLoggedIn(LoginResult result, GameConstants.LogInMode mode)
    {
        IsBanned = false;
        PFID = result.PlayFabId;
        PlayerPreferences.SettingsData settings = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings;
        settings.PlayFabId = PFID;
        settings.PlayFabSessionToken = result.SessionTicket;
        settings.LoginPreference = mode;
        // An account that has a display name brings it to this device.
        if (!string.IsNullOrEmpty(result.InfoResultPayload.PlayerProfile.DisplayName))
        {
            settings.PlayerName = result.InfoResultPayload.PlayerProfile.DisplayName;
        }
        FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();

        string news;
        LEDNews = result.InfoResultPayload.TitleData.TryGetValue(LED_NEWS_KEY, out news) ? news : string.Empty;

        // Home was shown before the login answered: refresh its name and LED board.
        UIManager uiManager = FSGSingleton<UIManager>.Instance;
        if (uiManager.HomeScreenUIInstance.IsShowing) uiManager.HomeScreenUIInstance.RefreshMainMenuUI();

        string latestVersion;
        if (GameConstants.VERSION_MANAGER_PERFORM_LATEST_APPLICATION_VERSION_CHECK
            && result.InfoResultPayload.TitleData.TryGetValue(LATEST_VERSION_KEY + GameConstants.APPLICATION_VERSION_PLATFORM_SUFFIX, out latestVersion)
            && IsNewerVersion(latestVersion, Application.version))
        {
            uiManager.ShowUI(UIManager.UIScreen.VersionError);
        }
    }

    private FSGErrorCode OnLoginFailed(PlayFabError error)
    {
        FSGDebug.LogWarningFormat("PlayFab login failed: {0}", error.GenerateErrorReport());
        if (error.Error == PlayFabErrorCode.AccountBanned)
        {
            IsBanned = true;
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.BannedWarningScreen);
        }
        return GetErrorCode(error);
    }

    private static FSGErrorCode GetErrorCode(PlayFabError error)
    {
        switch (error.Error)
        {
            case PlayFabErrorCode.LinkedAccountAlreadyClaimed:
                return FSGErrorCode.PF_FBAccountAlreadyClaimed;
            case PlayFabErrorCode.AccountBanned:
                return FSGErrorCode.PF_AccountBanned;
            default:
                return FSGErrorCode.PF_RequestFailed;
        }
    }

    private static bool IsNewerVersion(string latest, string current)
    {
        Version latestVersion, currentVersion;
        return Version.TryParse(latest, out latestVersion) && Version.TryParse(current, out currentVersion) && latestVersion > currentVersion;
    }
}
