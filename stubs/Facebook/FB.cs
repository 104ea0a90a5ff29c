// Stands in for the Facebook SDK for Unity (Facebook.Unity): logs in the Facebook user of this device (setting FACEBOOK_USER); callbacks arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    /// <summary>The token string names the user, so the PlayFab stand-in can tell who it belongs to.</summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get { return UserId; } }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public AccessToken AccessToken { get; set; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>An empty FACEBOOK_USER means nobody logs in: the login is cancelled.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER") ?? "fb-user-1";
            if (user.Length > 0 && !IsLoggedIn) AccessToken.CurrentAccessToken = new AccessToken { UserId = user };
            LoginResult result = new LoginResult { AccessToken = AccessToken.CurrentAccessToken, Cancelled = user.Length == 0 };
            EngineHost.Post(() => callback?.Invoke(result));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
