using System;
using Facebook.Unity;

/// <summary>
/// Logs the device's Facebook user in and hands on to PlayFabManager to link it to the current
/// account or to log into the account it is linked to.
/// </summary>
public class FacebookManager : FSGSingleton<FacebookManager>
{
    public enum FBState
    {
        None,
        LinkPFWithFB,
    }

    /// <summary>Set by AppSettingsUI after a link error; nothing here reads it.</summary>
    public FBState State { get; set; }

    public void LinkPFWithFB(Action onSuccess, Action<FSGErrorCode> onError)
    {
        LoginToFacebook(() => FSGSingleton<PlayFabManager>.Instance.LinkWithFacebook(false, onSuccess, onError), onError);
    }

    public void LoginToPFbWithFB(Action<FSGErrorCode> onError)
    {
        LoginToFacebook(() => FSGSingleton<PlayFabManager>.Instance.LoginWithFacebook(onError), onError);
    }

    /// <summary>Logs out of Facebook only; the PlayFab account stays, and the next start logs in as guest.</summary>
    public void Logout()
    {
        FB.LogOut();
        FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LoginPreference = GameConstants.LogInMode.Guest;
        FSGSingleton<PlayerPreferencesManager>.Instance.SavePlayerPrefChanges();
    }

    private void LoginToFacebook(Action onLoggedIn, Action<FSGErrorCode> onError)
    {
        FB.LogInWithReadPermissions(new[] { "public_profile" }, (result) => {
            if (FB.IsLoggedIn)
            {
                onLoggedIn();
            }
            else
            {
                onError(FSGErrorCode.FB_LoginFailed);
            }
        });
    }
}
