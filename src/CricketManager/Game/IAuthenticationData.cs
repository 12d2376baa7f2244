/*
 * Server calls for accounts: sign-in by device, email, Facebook or Google, email registration and
 * confirmation resend, team registration and logout, plus client version, asset bundle info, push
 * registration, loading hints and user options. Each call returns nothing and reports through
 * callbacks: a typed ServerApiData response goes to onDataUpdated, or RequestErrorData goes to
 * onRequestFailed. Properties expose the signed-in user info, the push registration state, the
 * loading hints and the two notification options.
 */
using System;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public interface IAuthenticationData
    {
        SharePopupInfo DailyBonusSharePopupInfo { get; }

        void AuthByDevice(string deviceIdentifier, 
                          Action<ServerApiData.AuthByDevice> onDataUpdated = null, 
                          Action<RequestErrorData> onRequestFailed = null);

        void ResendConfirmationEmail(string registrationToken,
                                     Action<ServerApiData.ResendRegistrationEmail> onDataUpdated = null,
                                     Action<RequestErrorData> onRequestFailed = null);

        void RegisterByEmail(string deviceId, 
                             string userName, 
                             string email, 
                             string password, 
                             string deviceToken,
                             Action<ServerApiData.RegisterByEmail> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null);

        void RegisterUserTeam(string teamName,
                              ECountryName countryName,
                              Action<ServerApiData.RegisterTeam> onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null);

        void Logout(Action<ServerApiData.Logout> onDataUpdated = null, 
                    Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Here and in AuthByFacebook, AuthByGooglePlus and GetAssetBundleInfo, onDataUpdated has
        /// no default, so callers must pass a success callback, even if it is null.
        /// </summary>
        void AuthByEmail(string deviceId, 
                         string email, 
                         string password,
                         string deviceToken,
                         Action<ServerApiData.AuthByEmailData> onDataUpdated,
                         Action<RequestErrorData> onRequestFailed = null);

        void AuthByFacebook(string fbAccessToken,
                            string deviceToken,
                            string deviceId,
                            Action<ServerApiData.AuthByFacebook> onDataUpdated, 
                            Action<RequestErrorData> onRequestFailed = null);

        void AuthByGooglePlus(string googleId,
                              string deviceToken,
                              string deviceId,
                              Action<ServerApiData.AuthByGoogle> onDataUpdated,
                              Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Takes the login method used; the share data for a daily bonus popup is read from
        /// DailyBonusSharePopupInfo.
        /// </summary>
        void CheckAuthDailyBonus(ELoginMethod loginMethod,
                                 Action<ServerApiData.GetDailyBonusInfo> onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null);

        void GetClientVersion(Action<ServerApiData.GetClientVersion> onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null);

        void GetAssetBundleInfo(Action<ServerApiData.GetAssetBundleInfo> onDataUpdated, 
                                Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Takes both the device id and the push notification id; IsPushNotificationRegistered
        /// reports the registration state.
        /// </summary>
        void RegisterPushNotification(string deviceId, string pushNotificationId,
                                      Action<ServerApiData.RegisterPushNotification> onDataUpdated = null,
                                      Action<RequestErrorData> onRequestFailed = null);

        void GetLoadingHints(Action<ServerApiData.GetLoadingHints> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null);

        void GetUserOptions(Action<ServerApiData.GetUserOptions> onDataUpdated = null,
                            Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Both flags go in one call, so changing one still needs the current value of the other.
        /// </summary>
        void SetUserOptions(bool disablePushNotifications, bool disableMatchResultNotifications,
                            Action<ServerApiData.SetUserOptions> onDataUpdated = null,
                            Action<RequestErrorData> onRequestFailed = null);

        BaseUserInfo AuthUserInfo { get; }

        bool IsPushNotificationRegistered { get; }

        string[] Hints { get; set; }

        /// <summary>
        /// Nullable, so besides true and false there is a null state that callers must handle
        /// before using the value as a bool.
        /// </summary>
        bool? DisablePushNotifications { get; set; }

        bool? DisableMatchResultNotifications { get; set; }
    }
}
