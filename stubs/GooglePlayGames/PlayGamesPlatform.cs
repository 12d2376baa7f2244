// Plain stand-in for the Google Play Games plug-in (GooglePlayGames): only the members the
// project uses. There is no Google account on this machine: the platform is signed out and
// authentication reports false, unless a test signs an account in with the stand-in-only
// PlayGamesPlatform.StandInSignIn.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;
        private static bool _signedInAccount;
        private static string _idToken;
        private static string _serverAuthCode;
        private static string _userId;
        private static string _userName;

        private readonly PlayGamesClientConfiguration _configuration;
        private readonly PlayGamesLocalUser _localUser;
        private bool _authenticated;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            _configuration = configuration;
            _localUser = new PlayGamesLocalUser(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null) _instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return _instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get { return _configuration; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance != null) Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
            else _instance = new PlayGamesPlatform(configuration);
        }

        // Makes this platform Social.Active.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // Stand-in only: a test's own call signs an account in (then Authenticate reports true and the
        // token calls answer with these values), or out.
        public static void StandInSignIn(string userId, string userName, string idToken, string serverAuthCode)
        {
            _signedInAccount = true;
            _userId = userId;
            _userName = userName;
            _idToken = idToken;
            _serverAuthCode = serverAuthCode;
        }

        public static void StandInSignOut()
        {
            _signedInAccount = false;
            _userId = _userName = _idToken = _serverAuthCode = null;
            if (_instance != null) _instance._authenticated = false;
        }

        // Stand-in only: forget the instance and the activation (for tests).
        public static void StandInReset()
        {
            StandInSignOut();
            _instance = null;
            Social.Active = null;
            DebugLogEnabled = false;
        }

        public ILocalUser localUser { get { return _localUser; } }

        public void Authenticate(Action<bool> callback) { Authenticate(callback, false); }

        /// <summary>
        /// Here silent is ignored, and the result depends only on whether StandInSignIn was called.
        /// The plug-in uses silent to decide whether it may show its sign-in UI.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            _authenticated = _signedInAccount;
            if (DebugLogEnabled) Debug.Log("[Play Games stand-in] Authenticate: " + (_authenticated ? "signed in" : "no account"));
            if (callback != null) callback(_authenticated);
        }

        public bool IsAuthenticated() { return _authenticated; }

        public void SignOut() { _authenticated = false; }

        public string GetUserId() { return _authenticated ? _userId : "0"; }

        public string GetUserDisplayName() { return _authenticated ? _userName : string.Empty; }

        public void GetIdToken(Action<string> idTokenCallback)
        {
            if (idTokenCallback != null) idTokenCallback(_authenticated ? _idToken : null);
        }

        public string GetIdToken() { return _authenticated ? _idToken : null; }

        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            if (callback == null) return;
            if (_authenticated) callback(CommonStatusCodes.Success, _serverAuthCode);
            else callback(CommonStatusCodes.SignInRequired, null);
        }

        private sealed class PlayGamesLocalUser : ILocalUser
        {
            private readonly PlayGamesPlatform _platform;

            public PlayGamesLocalUser(PlayGamesPlatform platform) { _platform = platform; }

            public string userName { get { return _platform.GetUserDisplayName(); } }
            public string id { get { return _platform.GetUserId(); } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return _platform.IsAuthenticated() ? UserState.Online : UserState.Offline; } }
            public bool authenticated { get { return _platform.IsAuthenticated(); } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback) { _platform.Authenticate(callback); }

            public void Authenticate(Action<bool, string> callback)
            {
                _platform.Authenticate(ok => { if (callback != null) callback(ok, ok ? null : "No account is signed in."); });
            }
        }
    }
}
