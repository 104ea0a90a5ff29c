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
        LoginToPFbWithFB,
    }

    /// <summary>The flow in progress; it is back to None once a flow ends, except after a link error (see AppSettingsUI).</summary>
    public FBState State { get; set; }

    public void LinkPFWithFB(Action onSuccess, Action<FSGErrorCode> onError)
    {
        State = FBState.LinkPFWithFB;
        LoginToFacebook(() => FSGSingleton<PlayFabManager>.Instance.LinkWithFacebook(false, () => {
            State = FBState.None;
            onSuccess();
        }, OnFailed(onError)), onError);
    }

    public void LoginToPFbWithFB(Action<FSGErrorCode> onError)
    {
        State = FBState.LoginToPFbWithFB;
        LoginToFacebook(() => FSGSingleton<PlayFabManager>.Instance.LoginWithFacebook(() => State = FBState.None, OnFailed(onError)), onError);
    }

    /// <summary>Logs out of Facebook only; the PlayFab account stays, and the next start logs in as guest.</summary>
    public void Logout()
    {
        FB.LogOut();
        State = FBState.None;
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
                OnFailed(onError)(FSGErrorCode.FB_LoginFailed);
            }
        });
    }

    private Action<FSGErrorCode> OnFailed(Action<FSGErrorCode> onError)
    {
        return (error) => {
            State = FBState.None;
            onError(error);
        };
    }
}
