/*
 * Holds the event names and parameter keys that AnalyticsManager sends to Unity Analytics as
 * public static strings, plus two enums of outcome states. SendCustomEvent receives these values
 * as the event name and as dictionary keys, so analytics sees the string value and not the field
 * name. Changing a value sends later events under the new name.
 */
using FSG.Analytics;
using UnityEngine;

public class AnalyticsConstants
{
    public static string On = "On";
    public static string Off = "Off";

    /// <summary>
    /// Shared keys and result values. AppVersion is the key under which AnalyticsManager.Start
    /// sends Application.version with the app-started event.
    /// </summary>
    public static string State = "State";
    public static string Failed = "Failed";
    public static string Success = "Success";
    public static string AppVersion = "AppVersion";

    public static string AppStartediOs = "AppStartediOS";
    public static string AppStartedAndroid = "AppStartedAndroid";

    /// <summary>
    /// Keys describing the device and install. AnalyticsManager.Start sends InstallerName and
    /// InstallMode inside the AppStartedSource event, and Awake sends CurrentLanguage inside
    /// DefaultLanguageOnStartup.
    /// </summary>
    public static string IosDeviceGeneration = "IosDeviceGeneration";
    public static string InstallMode = "InstallMode";
    public static string InstallerName = "InstallerName";
    public static string AppStartedSource = "AppStartedSource";
    public static string CurrentLanguage = "CurrentLanguage";

    public static string DefaultLanguageOnStartup = "DefaultLanguageOnStartup";

    public static string OnLinkFacebook = "OnLinkFacebook";
    /// <summary>
    /// Outcomes of linking a Facebook account, for reporting under OnLinkFacebook.
    /// </summary>
    public enum FacebookLinkAnalyticsStates
    {
        Success,
        ForceLink,
        LoginPreviousAccount,
    }

    public static string OnNameChangeResult = "OnNameChangeResult";
    /// <summary>
    /// Outcomes of a display-name change, for OnNameChangeResult; PFFailed, BadWord, TooLong and
    /// TooShort separate the failure causes.
    /// </summary>
    public enum NameChangeStates
    {
        Success,
        PFFailed,
        BadWord,
        TooLong,
        TooShort,
    }

    public static string LoginSuccess = "LoginSucess";
    public static string LoginPreference = "LoginPreference";
    public static string LoginFailed = "LoginFailed";
    public static string LoginFailErrorCode = "LoginFailErrorCode";


    /// <summary>
    /// Race setup keys. SendEndOfRaceEvent uses SelectedCameraView, SelectedControls,
    /// ControlsSensitivity, TiltDeadZoneValue, IsSFXOn and IsMusicOn as the keys of the
    /// OnRaceComplete payload.
    /// </summary>
    public static string RaceMode = "RaceMode";
    public static string SelectedCarType = "SelectedCarType";
    public static string SelectedTrack = "SelectedTrack";
    public static string SelectedTime = "SelectedTime";
    public static string SelectedLaps = "SelectedLaps";
    public static string SelectedAICount = "SelectedAICount";
    public static string SelectedAIDifficulty = "SelectedAIDifficulty";
    public static string SelectedCameraView = "SelectedCameraView";
    public static string IsSFXOn = "IsSFXOn";
    public static string IsMusicOn = "IsMusicOn";
    public static string SelectedControls = "SelectedControls";
    public static string TiltDeadZoneValue = "TiltDeadZoneValue";
    public static string ControlsSensitivity = "ControlsSensitivity";
    public static string PreferredSkin = "PreferredSkin";

    /// <summary>
    /// Race lifecycle event names; OnRaceComplete is the one sent by
    /// AnalyticsManager.SendEndOfRaceEvent.
    /// </summary>
    public static string OnRaceStarting = "OnRaceStarting";
    public static string OnRaceRestart = "OnRaceRestart";
    public static string OnRaceComplete = "OnRaceComplete";
    public static string OnRaceEarlyQuit = "OnRaceEarlyQuit";

    /// <summary>
    /// Keys inside the PlayerStats event sent from AnalyticsManager.Start: the level plus one, and
    /// whole hours played.
    /// </summary>
    public static string XPLevel = "XPLevel";
    public static string HoursPlayed = "HoursPlayed";

    public static string PlayerStats = "PlayerStats";

    public static string ContactCS = "ContactCS";

    // Menu Access
    public static string AccessCredits = "AccessCredits";
    public static string AccessContactCS = "AccessContactCS";
    public static string AccessLeaderboards = "AccessLeaderboard";
    public static string AccessStatistics = "AccessStatistics";
    public static string AccessAppSettings = "AccessAppSettings";

    public static string PressCleanVisorButton = "PressCleanVisorButton";
    public static string ChangedNotificationsState = "ChangedNotificationsState";

    //multiplayer events
    public static string PublicRace = "PublicRace";
    public static string PrivateRace = "PrivateRace";
    public static string CreateMpRace = "CreateMpRace";

    // MP - Lobby
    public static string ClickedJoinRandomRace = "ClickedJoinRandomRace";
    public static string AttemptJoinMPRace = "AttemptJoinMPRace";

    // MP - WaitingRoom
    public static string LeftLobbyWaitingRoom = "LeftLobbyWaitingRoom";

    // MP - Common
    public static string IsPublicOrPrivateRace = "IsPublicOrPrivateRace";
    public static string SuccessJoinMpRoom = "SuccessJoinMpRoom";
    public static string PressedReadyToStartMpRace = "PressedReadyToStartMpRace";
    public static string FailedJoiningMPRace = "FailedJoiningMPRace";
    public static string FailedCreatingMPRace = "FailedCreatingMPRace";
    public static string HostStartingMPRace = "HostStartingMPRace";
    public static string CountOfPlayersInMPRace = "CountOfPlayersInMPRace";

    /// <summary>
    /// Event name and count key for players who timed out of a multiplayer race.
    /// </summary>
    public static string MPTimedOutPlayers = "MPTimeOutPlayers";
    public static string MPTimedOutPlayerCount = "MPTimeOutPlayerCount";

    public static string MPFilters = "MPFilters";
    public static string MPPasswordFilter = "MPPasswordFilter";

    /// <summary>
    /// Career progression events, from a failed series up to completing the whole mode.
    /// </summary>
    public static string FailedCareerSeries = "FailedCareerSeries";
    public static string ResetCareerProgress = "ResetCareerProgress";
    public static string CompletedACareerRace = "CompletedACareerRace";
    public static string CompletedCareerSeries = "CompletedCareerSeries";
    public static string CompletedFullCareerMode = "CompletedFullCareerMode";

    /// <summary>
    /// Event names for clicks on the two logos; unlike the other fields, these use upper-case
    /// names.
    /// </summary>
    public static string CLICKED_FSG_LOGO = "ClickedFSGLogo";
    public static string CLICKED_ALMENEX_LOGO = "ClickedAlmenexLogo";
}
