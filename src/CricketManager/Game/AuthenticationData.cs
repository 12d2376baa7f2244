/*
 * Client-side login and session handling: it builds server requests for the client version check,
 * device, email, Facebook and Google login, registration, team registration, logout, daily bonus,
 * asset bundles, push registration, loading hints and user options. Each method packs name/value
 * ServerApiArgument pairs and hands them to SendRequest, with a success callback that usually
 * stores part of the response before passing it on. The login and team-registration callbacks
 * write the returned token into DataControllerRoot.Token and then refresh the websocket
 * controller, and later requests read that token back as "userToken". Version info, daily bonus,
 * hints and user options are cached in this instance and served without a request while still
 * fresh.
 */
using System;
using System.Collections.Generic;
using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Holds per-instance caches and timestamps; shared session state such as the token and user
    /// data lives on DataControllerRoot.
    /// </summary>
    public class AuthenticationData : DataControllerSection, IAuthenticationData
    {
        /// <summary>
        /// Filled in ProcessVersionChecking, with {0} as the running app version.
        /// </summary>
        private const string cVersionSupported = "Current client ({0}) version is supported.";
        /// <summary>
        /// Filled in ProcessVersionChecking, with {0} as the app version and {1} as the server's
        /// supported version.
        /// </summary>
        private const string cVersionNotSupported = "Current client version ({0}) is not supported. Please, install supported application version - {1}.";
        /// <summary>
        /// Fallback from GetCurrentDeviceType for any platform not listed in _deviceTypes.
        /// </summary>
        private const string cOtherDevice = "other";
        /// <summary>
        /// Sent as "apiAccessToken" by the calls that go out before or alongside login.
        /// </summary>
        private const string cDefaultSessionToken = "YOUR_API_ACCESS_TOKEN";
        /// <summary>
        /// Two-digit hours and minutes. For example, an offset of 5h30 becomes "05:30", with no
        /// leading sign for positive offsets.
        /// </summary>
        private const string cTimezoneOffsetFormat = "{0:00}:{1:00}";
        /// <summary>
        /// Compared against whole TimeSpan.Days in GetClientVersion, so the version is re-fetched
        /// only once a full day has passed.
        /// </summary>
        private const int cDaysToUpdateInfo = 1;

        /// <summary>
        /// Window during which CheckAuthDailyBonus answers from DataControllerRoot.DailyBonusInfo
        /// instead of calling the server.
        /// </summary>
        private readonly TimeSpan _dailyBonusTimeSpan;
        /// <summary>
        /// Freshness limit for cached Hints in GetLoadingHints.
        /// </summary>
        private readonly TimeSpan _hintsTimeSpan;
        /// <summary>
        /// Maps the Unity platform to the deviceType string sent with login and registration calls.
        /// </summary>
        private readonly Dictionary<RuntimePlatform, string> _deviceTypes;
        private readonly IWebSocketRequests _websocketController;

        /// <summary>
        /// Moment of the last bonus request, held as a TimeSpan of absolute UTC ticks so it can be
        /// subtracted from the current tick count.
        /// </summary>
        private TimeSpan _lastBonusTimeSpan;
        /// <summary>
        /// Moment of the last processed version response, in the same absolute-tick form as
        /// _lastBonusTimeSpan.
        /// </summary>
        private TimeSpan _lastVersionCheckTimeSpan;
        /// <summary>
        /// Last processed version response. It is handed back while the one-day window holds.
        /// </summary>
        private ServerApiData.GetClientVersion _lastClientVersion;


        public AuthenticationData(UserGameDataController controllerBase, IServerApi serverApi)
            : base(controllerBase, serverApi)
        {
            // 2 hours interval
            _dailyBonusTimeSpan = new TimeSpan(2, 0, 0);
            // 49 hours interval 
            _hintsTimeSpan = new TimeSpan(49, 0, 0);

            // Editor and standalone builds share strings with their player platform, for example
            // OSXEditor and OSXPlayer both send "iOSDesktop".
            _deviceTypes = new Dictionary<RuntimePlatform, string>()
            {
                {RuntimePlatform.IPhonePlayer, "iOSMobile"},
                {RuntimePlatform.OSXEditor,"iOSDesktop"},
                {RuntimePlatform.OSXPlayer, "iOSDesktop"},
                {RuntimePlatform.Android, "androidMobile"},
                {RuntimePlatform.WindowsEditor,"windowsDesktop"},
                {RuntimePlatform.WindowsPlayer, "windowsDesktop"},
                {RuntimePlatform.LinuxPlayer, "linuxMobile"},
            };

            // Resolved once here, then used by the login callbacks and by Logout to refresh or
            // drop socket subscriptions.
            _websocketController = DataControllerRoot.ResolveDependency<IWebSocketRequests>();
            // TimeOfDay is always under a day, so its Days is 0 and this becomes minus one day.
            // Now minus this is the full tick count plus a day, far beyond both windows, so the
            // first version check and the first bonus check each go to the server.
            _lastBonusTimeSpan = new TimeSpan(DateTime.UtcNow.TimeOfDay.Days - 1, 0, 0, 0);
            _lastVersionCheckTimeSpan = new TimeSpan(DateTime.UtcNow.TimeOfDay.Days - 1, 0, 0, 0);
        }

        /// <summary>
        /// Set from the share popup part of each fresh daily bonus response; cached bonus answers
        /// leave it unchanged.
        /// </summary>
        public SharePopupInfo DailyBonusSharePopupInfo { get; private set; }
        /// <summary>
        /// Filled only by AuthByDevice; the email and social logins do not set it.
        /// </summary>
        public BaseUserInfo AuthUserInfo { get; private set; }
        /// <summary>
        /// Set to true as soon as RegisterPushNotification is called, before the server answers.
        /// </summary>
        public bool IsPushNotificationRegistered { get; private set; }
        /// <summary>
        /// Null until the first hints response; GetLoadingHints requests whenever it is null.
        /// </summary>
        public string[] Hints { get; set; }
        /// <summary>
        /// Null means not yet known. GetUserOptions fetches from the server until both option flags
        /// are non-null.
        /// </summary>
        public bool? DisablePushNotifications { get; set; }
        public bool? DisableMatchResultNotifications { get; set; }
        #region public service methods

        public void GetClientVersion(Action<ServerApiData.GetClientVersion> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Both sides are full UTC timestamps held as ticks. For example, a check at 09:00 and
            // another at 15:00 the same day give 6 hours, which has Days == 0, so the cached result is
            // returned.
            var lastTime = new TimeSpan(DateTime.UtcNow.Ticks) - _lastVersionCheckTimeSpan;
            // Only whole days count. For example, 23h59 since the last check gives Days 0, so the
            // cached response is returned.
            if (lastTime.Days < cDaysToUpdateInfo)
            {
                // Passes the cached response, with the support flag and message set when it was
                // first processed.
                DataControllerRoot.ProcessCallback(onDataUpdated, _lastClientVersion);
                return;
            }

            IServerApiArgument sessionToken = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);

            // The raw response goes through ProcessVersionChecking, which marks support and caches
            // it, before onDataUpdated sees it.
            SendRequest<ServerApiData.GetClientVersion>(false, s => ProcessVersionChecking(s, onDataUpdated),
                onRequestFailed, sessionToken);
        }

        public void AuthByDevice(string deviceIdentifier, Action<ServerApiData.AuthByDevice> onDataUpdated = null,
            Action<RequestErrorData> onRequestFailed = null)
        {
            // Stores the user info and token before the caller's handler runs. Unlike the other
            // logins, this one does not refresh the websocket controller.
            Action<ServerApiData.AuthByDevice> callback = response =>
            {
                AuthUserInfo = response.UserInfo;
                DataControllerRoot.Token = response.Token;
                DataControllerRoot.ProcessCallback(onDataUpdated, response);
            };
            IServerApiArgument sessionTokenArgument = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceIdArgument = new ServerApiArgument("deviceId", deviceIdentifier);
            IServerApiArgument deviceTypeArgument = new ServerApiArgument("deviceType", GetCurrentDeviceType());
            // Offset for the current local time, so daylight saving changes the value that is
            // sent.
            var timezoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // For example, an offset of +3h gives Hours 3 and Minutes 0, which becomes "03:00".
            var timezoneOffsetString = string.Format(cTimezoneOffsetFormat, timezoneOffset.Hours, timezoneOffset.Minutes);
            IServerApiArgument timezoneOffsetArgument = new ServerApiArgument("timezoneOffset", timezoneOffsetString);

            SendRequest(false, callback, onRequestFailed,
                sessionTokenArgument, deviceIdArgument, deviceTypeArgument, timezoneOffsetArgument);
        }
        /// <summary>
        /// Register by email.
        /// </summary>
        public void RegisterByEmail(string deviceId, string userName, string email, string password,
                                                string deviceToken,
                                                Action<ServerApiData.RegisterByEmail> onDataUpdated = null,
                                                Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument usernameArg = new ServerApiArgument("username", userName);
            IServerApiArgument emailArg = new ServerApiArgument("email", email);
            IServerApiArgument passwordArg = new ServerApiArgument("password", password);
            // Filled from the same password argument, so the confirmation always matches.
            IServerApiArgument confirmPasswordArg = new ServerApiArgument("confirmPassword", password);
            IServerApiArgument sessionTokenArguemnt = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceIdArg = new ServerApiArgument("deviceId", deviceId);
            IServerApiArgument deviceTypeArg = new ServerApiArgument("deviceType", GetCurrentDeviceType());
            IServerApiArgument registerIdArg = new ServerApiArgument("pushRegistrationId", deviceToken);
            // Sends whatever token the root holds now, for example the one from an earlier device
            // login. After Logout it is an empty string.
            IServerApiArgument userTokenArg = new ServerApiArgument("userToken", DataControllerRoot.Token);

            // onDataUpdated is passed straight through, so no token from this response is stored
            // here.
            SendRequest(false, onDataUpdated, onRequestFailed, usernameArg, emailArg, passwordArg,
                confirmPasswordArg, sessionTokenArguemnt, deviceIdArg, deviceTypeArg, registerIdArg, userTokenArg);
        }
        /// <summary>
        /// Resend confirmation email.
        /// </summary>
        public void ResendConfirmationEmail(string registrationToken,
                                            Action<ServerApiData.ResendRegistrationEmail> onDataUpdated = null,
                                            Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument tokenArg = new ServerApiArgument("token", registrationToken);

            // The registration token is passed through unchanged, and the response goes straight
            // to onDataUpdated.
            SendRequest(false, onDataUpdated, onRequestFailed, tokenArg);
        }
        /// <summary>
        /// Register a new user team.
        /// </summary>
        public void RegisterUserTeam(string teamName, ECountryName countryName,
                                                     Action<ServerApiData.RegisterTeam> onDataUpdated = null,
                                                     Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument teamNameArg = new ServerApiArgument("teamName", teamName);
            // The country is sent as the enum's integer value in text form, for example a member
            // with value 3 becomes "3".
            IServerApiArgument countryNameArg = new ServerApiArgument("tournamentCountryId", Convert.ToString((int)countryName));
            // Replaces the token and refreshes the websocket controller before onDataUpdated runs,
            // so handlers see the new session.
            Action<ServerApiData.RegisterTeam> callback = team =>
            {
                DataControllerRoot.Token = team.Token;
                _websocketController.RefreshController();
                DataControllerRoot.ProcessCallback(onDataUpdated, team);
            };

            // Uses the SendRequest overload without the leading flag that most other calls pass.
            SendRequest(callback, onRequestFailed, teamNameArg, countryNameArg);
        }

        /// <summary>
        /// Logout.
        /// </summary>
        public void Logout(Action<ServerApiData.Logout> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            // Socket subscriptions, the local database and cached root data are cleared before the
            // request is sent, whatever its outcome.
            _websocketController.UnsubscribeAll();
            ResetDatabase();
            DataControllerRoot.ResetUpdatedRequest();
            Action<ServerApiData.Logout> callback = logout =>
            {
                // The token is cleared only when the server answers with success.
                DataControllerRoot.Token = string.Empty;
                DataControllerRoot.ProcessCallback(onDataUpdated, logout);
            };

            SendRequest(callback, onRequestFailed);
        }

        /// <summary>
        /// Login by email.
        /// </summary>
        public void AuthByEmail(string deviceId,string email, string password, string deviceToken, Action<ServerApiData.AuthByEmailData> onDataUpdated,                                        Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument emailArg = new ServerApiArgument("email", email);
            IServerApiArgument passwordArg = new ServerApiArgument("password", password);
            IServerApiArgument sessionTokenArgument = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceIdArgument = new ServerApiArgument("deviceId", deviceId);
            IServerApiArgument deviceTypeArgument = new ServerApiArgument("deviceType", GetCurrentDeviceType());
            IServerApiArgument registerIdArg = new ServerApiArgument("pushRegistrationId", deviceToken);
            // Carries the current token so the server receives the session that existed before
            // this login.
            IServerApiArgument userTokenArg = new ServerApiArgument("userToken", DataControllerRoot.Token);

            // Same order as the other logins: token first, then socket refresh, then the caller's
            // handler.
            Action<ServerApiData.AuthByEmailData> callback = data =>
            {
                DataControllerRoot.Token = data.Token;
                _websocketController.RefreshController();
                DataControllerRoot.ProcessCallback(onDataUpdated, data);
            };

            SendRequest(false, callback, onRequestFailed, emailArg, passwordArg,
                deviceIdArgument, deviceTypeArgument, sessionTokenArgument, registerIdArg, userTokenArg);
        }

        /// <summary>
        /// login by facebook.
        /// </summary>
        public void AuthByFacebook(string fbAccessToken, string deviceToken, string deviceId,
                                              Action<ServerApiData.AuthByFacebook> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            // The Facebook access token goes to the server as is; the returned session token is
            // stored by the callback below.
            IServerApiArgument fbAccessTokenArg = new ServerApiArgument("facebookAccessToken", fbAccessToken);
            IServerApiArgument sessionTokenArguemnt = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceIdArg = new ServerApiArgument("deviceId", deviceId);
            IServerApiArgument deviceTypeArg = new ServerApiArgument("deviceType", GetCurrentDeviceType());
            IServerApiArgument registerIdArg = new ServerApiArgument("pushRegistrationId", deviceToken);
            IServerApiArgument userTokenArg = new ServerApiArgument("userToken", DataControllerRoot.Token);

            // Stores the returned session token, then refreshes the socket controller before the
            // caller's handler.
            Action<ServerApiData.AuthByFacebook> callback = login =>
            {
                DataControllerRoot.Token = login.Token;
                _websocketController.RefreshController();
                DataControllerRoot.ProcessCallback(onDataUpdated, login);
            };

            SendRequest(false, callback, onRequestFailed, fbAccessTokenArg, sessionTokenArguemnt,
                deviceIdArg, deviceTypeArg, registerIdArg, userTokenArg);
        }
        /// <summary>
        /// login by google plus.
        /// </summary>
        public void AuthByGooglePlus(string googleId, string deviceToken, string deviceId,
                                              Action<ServerApiData.AuthByGoogle> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            // The Google id goes to the server as is, together with the same device and push
            // arguments as the other logins.
            IServerApiArgument googleIdArg = new ServerApiArgument("googleId", googleId);
            IServerApiArgument sessionTokenArguemnt = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceIdArgument = new ServerApiArgument("deviceId", deviceId);
            IServerApiArgument deviceTypeArg = new ServerApiArgument("deviceType", GetCurrentDeviceType());
            IServerApiArgument registerIdArg = new ServerApiArgument("pushRegistrationId", deviceToken);
            IServerApiArgument userTokenArg = new ServerApiArgument("userToken", DataControllerRoot.Token);

            // Same token store and socket refresh sequence as the Facebook and email logins.
            Action<ServerApiData.AuthByGoogle> callback = login =>
            {
                DataControllerRoot.Token = login.Token;
                _websocketController.RefreshController();
                DataControllerRoot.ProcessCallback(onDataUpdated, login);
            };

            SendRequest(false, callback, onRequestFailed, googleIdArg, sessionTokenArguemnt,
                deviceIdArgument, deviceTypeArg, registerIdArg, userTokenArg);
        }

        /// <summary>
        /// Check user info if require daily bonus.
        /// </summary>
        public void CheckAuthDailyBonus(ELoginMethod loginMethod,
                                                        Action<ServerApiData.GetDailyBonusInfo> onDataUpdated = null,
                                                        Action<RequestErrorData> onRequestFailed = null)
        {
            // The difference is between full UTC timestamps. For example, a last fetch at 10:00 and a
            // call at 11:30 the same day give 1h30, which is under the 2-hour window, so the stored bonus is
            // returned.
            var lastTime = new TimeSpan(DateTime.UtcNow.Ticks) - _lastBonusTimeSpan;
            // Compares the full span rather than Days, so 1h59 still reuses the stored bonus while
            // 2h00 triggers a request.
            if(lastTime < _dailyBonusTimeSpan)
            {
                // Wraps the single stored bonus in a one-element array so callers get the same
                // shape as a server response.
                var tempBonusInfo = new ServerApiData.GetDailyBonusInfo
                {
                    DailyBonus = new DailyBonusInfo[]
                    {
                        DataControllerRoot.DailyBonusInfo
                    }
                };
                DataControllerRoot.ProcessCallback(onDataUpdated, tempBonusInfo);
                return;
            }
            Action<ServerApiData.GetDailyBonusInfo> callback = info =>
            {
                // Only the first bonus entry is kept as the root's current bonus.
                DataControllerRoot.DailyBonusInfo = info.DailyBonus[0];
                DailyBonusSharePopupInfo = info.SharePopupInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            };
            // Facebook maps to "fb" and Google to "gp"; every other login method is sent as
            // "email".
            string loginType = "email";
            switch(loginMethod)
            {
                case ELoginMethod.Facebook:
                    loginType = "fb";
                    break;
                case ELoginMethod.Google:
                    loginType = "gp";
                    break;
            }
            IServerApiArgument loginMethodArgument = new ServerApiArgument("loginType", loginType);
            SendRequest(callback, onRequestFailed, loginMethodArgument);
            // The timestamp is taken as soon as the request is sent, without waiting for the
            // response.
            _lastBonusTimeSpan = new TimeSpan(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Get a list of needed asset bundles.
        /// </summary>
        public void GetAssetBundleInfo(Action<ServerApiData.GetAssetBundleInfo> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            // Every non-Android platform, editors included, is reported as "ios" here.
            var deviceOS = Application.platform == RuntimePlatform.Android ? "android" : "ios";
            IServerApiArgument sessionTokenArg = new ServerApiArgument("apiAccessToken", cDefaultSessionToken);
            IServerApiArgument deviceTypeArg = new ServerApiArgument("deviceType" , deviceOS);
            // Keeps only the bundles whose target platform matches the running one, using the same
            // Android-or-iOS split as deviceOS.
            Action<ServerApiData.GetAssetBundleInfo> callback = info => {
                var list = new List<AssetBundleInfo>();
                EAssetBundleTargetPlatform currentPlatform;
                if (Application.platform == RuntimePlatform.Android)
                {
                    currentPlatform = EAssetBundleTargetPlatform.Android;
                }
                else
                {
                    currentPlatform = EAssetBundleTargetPlatform.Ios;
                }
                foreach (var bundle in info.AssetBundles)
                {
                    if (bundle.AssetBundleTargetPlatform == currentPlatform)
                        list.Add(bundle);
                }
                // The response's array is replaced in place, so onDataUpdated receives only
                // matching bundles.
                info.AssetBundles = list.ToArray();
                Helper.Callback.Invoke(onDataUpdated, info);
            };
            SendRequest(false, callback, onRequestFailed, deviceTypeArg, sessionTokenArg);
        }
        /// <summary>
        /// Register device for push notification.
        /// </summary>
        public void RegisterPushNotification(string deviceId, string pushNotificationId,
                                             Action<ServerApiData.RegisterPushNotification> onDataUpdated = null,
                                             Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument deviceIdArg = new ServerApiArgument("deviceId", deviceId);
            IServerApiArgument pushNotificationArg = new ServerApiArgument("pushRegistrationId", pushNotificationId);
            IsPushNotificationRegistered = true;


            // The flag was already raised above, so a failed request still leaves
            // IsPushNotificationRegistered true.
            SendRequest(true, onDataUpdated, onRequestFailed, deviceIdArg, pushNotificationArg);

        }
        /// <summary>
        /// Get loading hints.
        /// </summary>
        public void GetLoadingHints(Action<ServerApiData.GetLoadingHints> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Reuses the hints only when they exist and the root reports less than 49 hours since
            // the last GetLoadingHints request, looked up under key "0".
            if(Hints != null && DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetLoadingHints), "0") < _hintsTimeSpan)
            {
                // Wraps the cached array so the caller gets the same response type as from the
                // server.
                var tempHints = new ServerApiData.GetLoadingHints { Hints = Hints };
                Helper.Callback.Invoke(onDataUpdated, tempHints);
                return;
            }
            Action<ServerApiData.GetLoadingHints> callback = hints =>
            {
                // Caches the array for later calls before forwarding the response.
                Hints = hints.Hints;
                Helper.Callback.Invoke(onDataUpdated, hints);
            };
            SendRequest(true, callback, onRequestFailed);

        }
        /// <summary>
        /// Get user options. Make matches hide or pushes.
        /// </summary>
        public void GetUserOptions(Action<ServerApiData.GetUserOptions> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Both flags must be known. If either is still null, the full options are fetched
            // again.
            if (DisableMatchResultNotifications != null && DisablePushNotifications != null)
            {
                var userOptions = new ServerApiData.GetUserOptions
                {
                    DisableMatchResultNotifications = DisableMatchResultNotifications.Value,
                    DisablePushNotifications = DisablePushNotifications.Value
                };
                Helper.Callback.Invoke(onDataUpdated, userOptions);
                return;
            }
            Action<ServerApiData.GetUserOptions> callback = options =>
            {
                // Fills both nullable caches, so the next call takes the cached branch.
                DisableMatchResultNotifications = options.DisableMatchResultNotifications;
                DisablePushNotifications = options.DisablePushNotifications;
                Helper.Callback.Invoke(onDataUpdated, options);
            };
            SendRequest(true, callback, onRequestFailed);
        }

        public void SetUserOptions(bool disablePushNotifications, bool disableMatchResultNotifications,
                                    Action<ServerApiData.SetUserOptions> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Builds a JSON object by hand. For example, true and false give
            // {"disablePushNotifications":true,"disableMatchResultNotifications":false}; ToLower
            // turns "True" into JSON's "true".
            string options = string.Format("{{\"{0}\":{1},\"{2}\":{3}}}",
                "disablePushNotifications", disablePushNotifications.ToString().ToLower(),
                "disableMatchResultNotifications", disableMatchResultNotifications.ToString().ToLower());
            IServerApiArgument optionsArg = new ServerApiArgument("options", options);
            // The caches are updated only after the server accepts, and they take the values that
            // were sent, not values from the response.
            Action<ServerApiData.SetUserOptions> callback = resultas =>
            {
                DisableMatchResultNotifications = disableMatchResultNotifications;
                DisablePushNotifications = disablePushNotifications;
                Helper.Callback.Invoke(onDataUpdated, resultas);
            };
            SendRequest(true, callback, onRequestFailed, optionsArg);
        }
        #endregion
        #region private methods
        
        /// <summary>
        /// Marks the response as supported or not and attaches a message. It then caches the
        /// response, notifies the caller and restarts the one-day window.
        /// </summary>
        private void ProcessVersionChecking(ServerApiData.GetClientVersion response,
                                            Action<ServerApiData.GetClientVersion> callback)
        {
            var applicationVersion = Application.version;
            Debug.LogFormat("applicationVersion : {0}", applicationVersion);
            // Writes into the response object itself, so both the cache and the caller see the
            // computed flag.
            response.Version.IsClientVersionSupported =
                    CheckVersionSupport(applicationVersion, response.Version.SupportedClientVersion);
            var versionSupportMessage = string.Format(cVersionSupported, applicationVersion);
            var versionNotSupportMessage = string.Format(cVersionNotSupported, applicationVersion, response.Version.SupportedClientVersion);
            response.Version.VersionSupportMessage =
                response.Version.IsClientVersionSupported ? versionSupportMessage : versionNotSupportMessage;
            _lastClientVersion = response;
            DataControllerRoot.ProcessCallback(callback, response);
            // The window restarts only after a response has been processed, so a failed request
            // leaves the previous timestamp in place.
            _lastVersionCheckTimeSpan = new TimeSpan(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Compares versions part by part as numbers. For example, "1.2.10" against "1.2.9" is
        /// supported, because 10 &gt; 9. System.Version throws if either string is not two to four
        /// numeric parts.
        /// </summary>
        private bool CheckVersionSupport(string applicationVersion, string serverVersionString)
        {
            var appVersion = new Version(applicationVersion);
            var serverVersion = new Version(serverVersionString);
            return appVersion >= serverVersion;
        }

        /// <summary>
        /// Splits on '.' and parses each part, with parts that fail to parse left as 0. For
        /// example, "1.x.3" becomes [1,0,3], and null or empty gives an empty array.
        /// </summary>
        private int[] GetVersionFromString(string version)
        {
            var values = new int[0];
            if (!string.IsNullOrEmpty(version))
            {
                var versions = version.Split('.');
                values = new int[versions.Length];
                for (int i = 0; i < versions.Length; i++)
                {
                    int.TryParse(versions[i], out values[i]);
                }
            }
            return values;
        }


        /// <summary>
        /// Looks up the current platform in _deviceTypes and falls back to cOtherDevice. For
        /// example, a WebGL build sends "other".
        /// </summary>
        private string GetCurrentDeviceType()
        {
            var deviceType = cOtherDevice;
            if (_deviceTypes.ContainsKey(Application.platform))
            {
                deviceType = _deviceTypes[Application.platform];
            }
            return deviceType;
        }

        /// <summary>
        /// Clears locally held account data so that nothing from the previous session remains after
        /// Logout.
        /// </summary>
        private void ResetDatabase()
        {
            // Drops the persisted tables first, then clears the in-memory copies held on the root
            // and its sub-objects.
            DataControllerRoot.DatabaseController.DeleteAllTables();
            DataControllerRoot.User.TutorialStates.Clear();

            DataControllerRoot.UserInfo = null;
            DataControllerRoot.UserPlayers = null;
            DataControllerRoot.CareerPlayOffLosers = null;
            DataControllerRoot.CareerPlayOffLeaders = null;
            DataControllerRoot.CurrentTournamentInfo = null;
            DataControllerRoot.TournamentStatistics = null;
            DataControllerRoot.ScheduledMatchesInfo = null;

            DataControllerRoot.DefaultSettings.DefaultBatsmenOrder = null;
            DataControllerRoot.DefaultSettings.DefaultBowlers = null;
            DataControllerRoot.DefaultSettings.DefaultStrategy = -1;

            DataControllerRoot.Hospital.FitnessPlayerInfos = null;
            DataControllerRoot.Hospital.FitnessSlotItems = null;
            DataControllerRoot.Hospital.MoraleSlotItems = null;

            DataControllerRoot.BoosterItems = null;
            DataControllerRoot.SoftCurrencyItems = null;
            DataControllerRoot.HardCurrencyItems = null;

            DataControllerRoot.LogoConstructorInfo = null;
            DataControllerRoot.PlayerForms = null;

            DataControllerRoot.ProfileTrophies = null;
            DataControllerRoot.ProfileAchievements = null;

            DataControllerRoot.TrainingSlots = null;

            if(DataControllerRoot.UserInfo != null)
                DataControllerRoot.UserInfo.ProfileUserInfo = null;
            DataControllerRoot.ProfileUser = null;
            DataControllerRoot.BoughtAvatar = null;
            DataControllerRoot.StockAvatar = null;
            DataControllerRoot.AvailableFrames = null;

            DataControllerRoot.User.MarkCountersInfo = null;
            DataControllerRoot.FinancePlayers = null;
            DataControllerRoot.FinanceSeasonReport = null;
            DataControllerRoot.FinanceDailyReport = null;
            DataControllerRoot.FinanceStadiumData = null;

            DataControllerRoot.FinancePlayers = null;
        }
        #endregion
    }
}
