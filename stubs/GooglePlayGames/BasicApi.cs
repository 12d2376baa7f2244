// Plain stand-in for the Google Play Games plug-in (GooglePlayGames.BasicApi): only the members
// the project uses. The configuration keeps what the builder was given.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SuccessCached = -1,
        Success = 0,
        ServiceMissing = 1,
        ServiceVersionUpdateRequired = 2,
        ServiceDisabled = 3,
        SignInRequired = 4,
        InvalidAccount = 5,
        ResolutionRequired = 6,
        NetworkError = 7,
        InternalError = 8,
        ServiceInvalid = 9,
        DeveloperError = 10,
        LicenseCheckFailed = 11,
        Error = 13,
        Interrupted = 14,
        Timeout = 15,
        Canceled = 16,
        ApiNotConnected = 17,
        AuthApiInvalidCredentials = 3000,
        AuthApiAccessForbidden = 3001,
        AuthApiClientError = 3002,
        AuthApiServerError = 3003,
        AuthTokenError = 3004,
        AuthUrlResolution = 3005
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private readonly bool _enableSavedGames;
        private readonly bool _requireGooglePlus;
        private readonly string _permissionRationale;
        private readonly string[] _scopes;

        private PlayGamesClientConfiguration(Builder builder)
        {
            _enableSavedGames = builder.HasEnableSaveGames();
            _requireGooglePlus = builder.HasRequireGooglePlus();
            _permissionRationale = builder.GetPermissionRationale();
            _scopes = builder.GetOAuthScopes();
        }

        public bool EnableSavedGames { get { return _enableSavedGames; } }
        public bool IsRequiringGooglePlus { get { return _requireGooglePlus; } }
        public string PermissionRationale { get { return _permissionRationale; } }
        public string[] Scopes { get { return _scopes ?? new string[0]; } }

        public class Builder
        {
            private bool _enableSaveGames;
            private bool _requireGooglePlus;
            private string _rationale;
            private readonly List<string> _scopes = new List<string>();

            public Builder EnableSavedGames() { _enableSaveGames = true; return this; }
            public Builder RequireGooglePlus() { _requireGooglePlus = true; return this; }
            public Builder WithPermissionRationale(string rationale) { _rationale = rationale; return this; }
            public Builder AddOauthScope(string scope) { _scopes.Add(scope); return this; }
            /// <summary>
            /// RequestIdToken, RequestServerAuthCode and RequestEmail only hand back the builder
            /// here, so the configuration never records them. The plug-in's builder records each of
            /// these requests in the configuration it builds.
            /// </summary>
            public Builder RequestIdToken() { return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { return this; }
            public Builder RequestEmail() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(this); }

            internal bool HasEnableSaveGames() { return _enableSaveGames; }
            internal bool HasRequireGooglePlus() { return _requireGooglePlus; }
            internal string GetPermissionRationale() { return _rationale; }
            internal string[] GetOAuthScopes() { return _scopes.ToArray(); }
        }
    }
}
