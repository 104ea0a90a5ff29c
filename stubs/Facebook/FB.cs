// Stands in for the Facebook SDK for Unity (Facebook.Unity): logs in the Facebook user of this device (setting FACEBOOK_USER); callbacks arrive on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult { }

    /// <summary>The token string names the user, so the PlayFab stand-in can tell who it belongs to.</summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult { }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>An empty FACEBOOK_USER means nobody logs in.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string user = Environment.GetEnvironmentVariable("FACEBOOK_USER") ?? "fb-user-1";
            if (user.Length > 0 && !IsLoggedIn) AccessToken.CurrentAccessToken = new AccessToken { TokenString = user };
            EngineHost.Post(() => callback(new LoginResult()));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
