// Stands in for the PlayFab client SDK's request and result models (PlayFab.ClientModels) that the game's managers use.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams { public bool GetPlayerProfile; public bool GetTitleData; }
    public class GetPlayerCombinedInfoResultPayload { public PlayerProfileModel PlayerProfile; public Dictionary<string, string> TitleData; }
    public class PlayerProfileModel { public string DisplayName; }

    public class LoginWithCustomIDRequest { public string CustomId; public bool CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginResult { public string PlayFabId; public string SessionTicket; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool ForceLink; }
    public class LinkFacebookAccountResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; }
    /// <summary>
    /// MaxResultsCount is a plain int, so leaving it unset asks for zero rows; in PlayFab it is
    /// nullable and an unset count gives 10 rows.
    /// </summary>
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
