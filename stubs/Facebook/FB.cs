// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): only the members the project
// uses. There is no Facebook account on this machine: Init completes at once, no one is signed in
// (IsLoggedIn false, AccessToken.CurrentAccessToken null) and a login reports a cancelled result.
// A test's own call can give the machine an account through the stand-in-only
// FB.StandInSetAccount: logins then sign it in, and the share, invite and request calls report
// success while it is signed in (nothing is posted anywhere). Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static string _accountUserId;
        private static string _accountToken;
        private static int _requests;

        public static bool IsInitialized { get; private set; }
        public static string AppId { get; private set; }
        public static string GraphApiVersion { get; set; } = "v2.8";
        public static bool LimitAppEventUsage { get; set; }

        public static bool IsLoggedIn
        {
            get
            {
                AccessToken token = AccessToken.CurrentAccessToken;
                return token != null && token.ExpirationTime > DateTime.UtcNow;
            }
        }

        // Stand-in only: the account that a login signs in (null: none); signedIn makes it the
        // current session at once, as if it had been kept from an earlier run.
        public static void StandInSetAccount(string userId, string tokenString, bool signedIn)
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(tokenString))
            {
                _accountUserId = _accountToken = null;
                AccessToken.CurrentAccessToken = null;
                return;
            }
            _accountUserId = userId;
            _accountToken = tokenString;
            AccessToken.CurrentAccessToken = signedIn ? NewToken() : null;
        }

        // Stand-in only: back to the start (no account, not initialized).
        public static void StandInReset()
        {
            _accountUserId = _accountToken = null;
            AccessToken.CurrentAccessToken = null;
            IsInitialized = false;
            AppId = null;
        }

        private static AccessToken NewToken()
        {
            return new AccessToken(_accountToken, _accountUserId, DateTime.UtcNow.AddDays(60), new[] { "public_profile" }, DateTime.UtcNow);
        }

        private static ResultContainer Container(string raw, params KeyValuePair<string, object>[] values)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> v in values) dict[v.Key] = v.Value;
            return new ResultContainer(raw, dict);
        }

        private static KeyValuePair<string, object> Pair(string key, object value) { return new KeyValuePair<string, object>(key, value); }

        private static ResultContainer NotSignedIn()
        {
            return Container("{\"error\":\"No Facebook session is signed in.\"}", Pair("error", "No Facebook session is signed in."));
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // The app id is a fixed text here and authResponse is ignored; the SDK takes the app
            // id from the project's Facebook settings.
            Init("stand-in-app-id", true, true, true, false, true, null, "en_US", onHideUnity, onInitComplete);
        }

        public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
            bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
            HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            // No checks here: the SDK throws on an empty appId and only warns on a second Init,
            // while this accepts both; onHideUnity is never called.
            AppId = appId;
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// Does nothing here, whereas the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // permissions is ignored: a login here always grants a token listing only
            // public_profile, whereas the SDK asks for the permissions given; it also works before
            // Init, which the SDK requires first.
            LogIn(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(callback);
        }

        private static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            LoginResult result;
            if (_accountToken != null)
            {
                AccessToken.CurrentAccessToken = NewToken();
                result = new LoginResult(Container("{\"access_token\":\"" + _accountToken + "\",\"user_id\":\"" + _accountUserId + "\"}"))
                {
                    AccessToken = AccessToken.CurrentAccessToken
                };
            }
            else
            {
                Debug.Log("[Facebook stand-in] No Facebook account on this machine: login cancelled.");
                result = new LoginResult(Container("{\"cancelled\":true}", Pair("cancelled", true)));
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
            Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            ShareResult result = IsLoggedIn
                ? new ShareResult(Container("{\"id\":\"stand-in-post\"}", Pair("id", "stand-in-post")))
                : new ShareResult(NotSignedIn());
            if (callback != null) callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            AppRequestResult result;
            if (IsLoggedIn)
            {
                _requests++;
                string[] recipients = to == null ? new string[0] : to.ToArray();
                result = new AppRequestResult(Container("{\"request\":\"stand-in-request-" + _requests + "\"}",
                    Pair("request", "stand-in-request-" + _requests), Pair("to", (IEnumerable<string>)recipients)));
            }
            else
            {
                result = new AppRequestResult(NotSignedIn());
            }
            if (callback != null) callback(result);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                AccessTokenRefreshResult result;
                if (IsLoggedIn && _accountToken != null)
                {
                    AccessToken.CurrentAccessToken = NewToken();
                    result = new AccessTokenRefreshResult(Container("{\"access_token\":\"" + _accountToken + "\"}"))
                    {
                        AccessToken = AccessToken.CurrentAccessToken
                    };
                }
                else
                {
                    result = new AccessTokenRefreshResult(NotSignedIn());
                }
                if (callback != null) callback(result);
            }

            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                AppInviteResult result = IsLoggedIn
                    ? new AppInviteResult(Container("{\"didComplete\":true}", Pair("didComplete", true)))
                    : new AppInviteResult(NotSignedIn());
                if (callback != null) callback(result);
            }
        }
    }
}
