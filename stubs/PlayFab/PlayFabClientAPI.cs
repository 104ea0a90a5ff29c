// Stands in for the PlayFab client SDK (PlayFabClientAPI): the calls the game makes, answered from the shared store file; callbacks arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Members are numbered from 0 here, whereas the SDK's enum gives each code its service number,
    /// such as 1000 for InvalidParams.
    /// </summary>
    public enum PlayFabErrorCode { InvalidParams, AccountNotFound, AccountBanned, NotAuthenticated, LinkedAccountAlreadyClaimed, NameNotAvailable }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return Error + ": " + ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        class ServiceException : Exception
        {
            public PlayFabError Error;
        }

        static string _playFabId;

        public static bool IsClientLoggedIn()
        {
            return _playFabId != null;
        }

        public static void ForgetAllCredentials()
        {
            _playFabId = null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d => Login(d, request.CustomId, request.CreateAccount, request.InfoRequestParameters, a => a.CustomId, (a, v) => a.CustomId = v), resultCallback, errorCallback);
        }

        /// <summary>The access token names the Facebook user it was issued to.</summary>
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The token string itself is stored and matched as the account key, with no check
            // against Facebook as PlayFab makes.
            Call(d => Login(d, request.AccessToken, request.CreateAccount, request.InfoRequestParameters, a => a.FacebookId, (a, v) => a.FacebookId = v), resultCallback, errorCallback);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d =>
            {
                StoreAccount me = Me(d);
                if (string.IsNullOrEmpty(request.AccessToken)) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid Facebook access token");
                foreach (var other in d.Accounts.Where(p => p.Key != _playFabId && p.Value.FacebookId == request.AccessToken))
                {
                    if (!request.ForceLink) throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is already linked to another player");
                    other.Value.FacebookId = null;
                }
                me.FacebookId = request.AccessToken;
                return new LinkFacebookAccountResult();
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d =>
            {
                StoreAccount me = Me(d);
                // Only an empty name is refused; PlayFab also requires a display name of 3 to 25
                // characters.
                if (string.IsNullOrEmpty(request.DisplayName)) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid display name");
                if (d.Accounts.Any(p => p.Key != _playFabId && string.Equals(p.Value.DisplayName, request.DisplayName, StringComparison.OrdinalIgnoreCase)))
                    throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
                me.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
            }, resultCallback, errorCallback);
        }

        /// <summary>Each statistic keeps the highest value pushed.</summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d =>
            {
                StoreAccount me = Me(d);
                foreach (StatisticUpdate update in request.Statistics)
                {
                    int old;
                    // Keeping the maximum matches a statistic set to Max aggregation in PlayFab;
                    // with PlayFab's default Last aggregation the newest value would be kept
                    // instead.
                    me.Statistics[update.StatisticName] = me.Statistics.TryGetValue(update.StatisticName, out old) ? Math.Max(old, update.Value) : update.Value;
                }
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d =>
            {
                Me(d);
                // The requested count is taken as given, with no default for zero and no upper
                // limit, whereas PlayFab returns at most 100 rows.
                return new GetLeaderboardResult { Leaderboard = Ranking(d, request.StatisticName).Skip(request.StartPosition).Take(request.MaxResultsCount).ToList() };
            }, resultCallback, errorCallback);
        }

        /// <summary>A window of rows with the player's in the middle; empty while the player has no value.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(d =>
            {
                Me(d);
                List<PlayerLeaderboardEntry> rows = Ranking(d, request.StatisticName);
                int index = rows.FindIndex(r => r.PlayFabId == _playFabId);
                int start = Math.Max(0, Math.Min(index - request.MaxResultsCount / 2, rows.Count - request.MaxResultsCount));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = index < 0 ? new List<PlayerLeaderboardEntry>() : rows.Skip(start).Take(request.MaxResultsCount).ToList() };
            }, resultCallback, errorCallback);
        }

        static LoginResult Login(StoreData d, string key, bool createAccount, GetPlayerCombinedInfoRequestParams info, Func<StoreAccount, string> keyOf, Action<StoreAccount, string> setKey)
        {
            if (string.IsNullOrEmpty(key)) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid login id");
            string id = d.Accounts.Where(p => keyOf(p.Value) == key).Select(p => p.Key).FirstOrDefault();
            if (id == null)
            {
                if (!createAccount) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                d.Accounts[id] = new StoreAccount();
                setKey(d.Accounts[id], key);
            }
            StoreAccount account = d.Accounts[id];
            if (account.Banned) throw Fail(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            _playFabId = id;
            return new LoginResult
            {
                PlayFabId = id,
                SessionTicket = id + "-" + Guid.NewGuid().ToString("N"),
                InfoResultPayload = info == null ? null : new GetPlayerCombinedInfoResultPayload
                {
                    PlayerProfile = info.GetPlayerProfile ? new PlayerProfileModel { DisplayName = account.DisplayName } : null,
                    TitleData = info.GetTitleData ? new Dictionary<string, string>(d.TitleData) : null
                }
            };
        }

        /// <summary>Highest value first, as PlayFab ranks statistics.</summary>
        static List<PlayerLeaderboardEntry> Ranking(StoreData d, string statisticName)
        {
            return d.Accounts.Where(p => p.Value.Statistics.ContainsKey(statisticName))
                .OrderByDescending(p => p.Value.Statistics[statisticName]).ThenBy(p => p.Key, StringComparer.Ordinal)
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.Key, DisplayName = p.Value.DisplayName, Position = i, StatValue = p.Value.Statistics[statisticName] })
                .ToList();
        }

        static StoreAccount Me(StoreData d)
        {
            StoreAccount me;
            if (_playFabId == null) throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            if (!d.Accounts.TryGetValue(_playFabId, out me)) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            if (me.Banned) throw Fail(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned");
            return me;
        }

        static ServiceException Fail(PlayFabErrorCode code, string message)
        {
            return new ServiceException { Error = new PlayFabError { Error = code, ErrorMessage = message } };
        }

        static void Call<T>(Func<StoreData, T> operation, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            T result = default(T);
            PlayFabError error = null;
            try
            {
                result = ServiceStore.Use(operation);
            }
            catch (ServiceException e)
            {
                error = e.Error;
            }
            EngineHost.Post(() =>
            {
                if (error == null) resultCallback?.Invoke(result);
                else errorCallback?.Invoke(error);
            });
        }
    }
}
