// Stands in for the FSG framework's error codes, the errors of the sign-in flows (PlayFab, Facebook, reachability).
using System.ComponentModel;

public enum FSGErrorCode
{
    [Description("No internet connection")]
    IRV_NoInternet,
    [Description("Facebook login failed or was cancelled")]
    FB_LoginFailed,
    [Description("The Facebook account is already linked to another player")]
    PF_FBAccountAlreadyClaimed,
    [Description("The account is banned")]
    PF_AccountBanned,
    [Description("PlayFab request failed")]
    PF_RequestFailed,
}
