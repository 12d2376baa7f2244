/*
 * Drives the login screen's sign-in, registration, Facebook login and team-registration flows, and
 * animates its panels between steps. Each server call follows the same pattern. It shows a splash
 * screen, calls an authentication method on UserGameDataController, then hides the splash and
 * forwards the outcome to caller-supplied callbacks. Email sign-in and registration store the
 * returned token in _registrationToken, which the resend-confirmation call later reuses. The panel
 * helpers chain Unity UI animations through completion callbacks, so later steps run only after
 * earlier animations finish.
 */
using System;
using System.Text.RegularExpressions;
using Cricket.Messaging;
using Facebook.Unity;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Substate bound to a LoginScreenBehaviour. It holds the per-screen registration status, the
    /// sign-in and register mode flags, and the chosen country used for team registration.
    /// </summary>
    public class LoginScreenState : CricketSubstate<LoginScreenBehaviour>
    {
        /// <summary>
        /// Error text used when the Facebook SDK reports no logged-in user, so no server request is
        /// made.
        /// </summary>
        private const string cFacebookLoginFailed = "Facebook sign in failed. Please try again.";
        private const string cAuthorizationFailedTitle = "Sign in failed!";
        private const float cAnimationTime = 0.2f;
        private const float cAnimationDelay = 0.04f;
        private const float cShadowTime = 0.4f;
        /// <summary>
        /// Target opacity of the shadow overlay while a panel is shown; hiding fades it to 0.
        /// </summary>
        private const float cShadowFade = 0.50f;
        /// <summary>
        /// Viewport coordinate that panels are moved to or placed at, i.e. the middle of the
        /// screen.
        /// </summary>
        private const float cCenterPosition = 0.5f;
        /// <summary>
        /// Set on successful email sign-in or registration. It is null until one of those succeeds.
        /// </summary>
        private string _registrationToken;
        public ERegistrationStatus RegistrationStatus { get; set; }
        public bool OnRegister { get; set; }
        public bool OnSignIn { get; set; }
        public ECountryName CountryName { get; set; }

        public void ProcessCloseClick()
        {
            SubSceneSwitcher.SwitchToScene("StartMenuScreen");
        }

        /// <summary>
        /// Resends the confirmation email for the token stored by the last email sign-in or
        /// registration. Both callbacks drop the server's payload and are invoked without
        /// arguments.
        /// </summary>
        public void ProcessResendButtonClick(Action successCallback, Action errorCallback)
        {
            UserGameDataController.Authentication.ResendConfirmationEmail(_registrationToken,
                email => { successCallback(); },
                data => { errorCallback(); });
        }

        /// <summary>
        /// Meant to run after the Facebook SDK login finishes. With an SDK session it exchanges the
        /// access token, plus device token and id, for a game login and reports the resulting
        /// registration status. Without one it calls onError immediately with cFacebookLoginFailed.
        /// </summary>
        public void FbLoginCallback(Action<ERegistrationStatus> onLoggedIn, Action<RequestErrorData> onError)
        {
            if (FB.IsLoggedIn)
            {
                var token = AccessToken.CurrentAccessToken.TokenString;
                SplashScreen.ShowSceneSplashScreen(string.Empty);
                UserGameDataController.Authentication.AuthByFacebook(token, AppRoot.DeviceToken, AppRoot.GetDeviceId(),
                    info =>
                    {
                        SplashScreen.HideSceneSplashScreen();
                        onLoggedIn(info.UserInfo.RegistrationStatus);
                    }, data =>
                    {
                        SplashScreen.HideSceneSplashScreen();
                        onError(data);
                    });
            }
            else
            {
                onError(new RequestErrorData(cFacebookLoginFailed));
            }
        }

        /// <summary>
        /// Animates the screen according to the status returned by a login.
        /// EmailConfirmationRequired hides the sign-in objects and ends the scene, then unlocks
        /// input, slides the team panel in with its shadow and scales the next button in.
        /// Registered hides and ends the scene, then leaves for the start menu. Any other status
        /// plays no animation. The flag and label reset at the end run synchronously, before any
        /// animation completes.
        /// </summary>
        public void ProcessAuthorization(UserDetails userDetails, GameObject inputLocker, GameObject[] signIn,
            GameObject nextButton, GameObject teamPanel, GameObject shadowImage,
            GameObject mainPanel, Text registerBackText)
        {
            switch (userDetails.RegistrationStatus)
            {
                case ERegistrationStatus.EmailConfirmationRequired:
                    ShowObjects(signIn, false, () =>
                    {
                        EndScene(shadowImage, nextButton, teamPanel, mainPanel,
                            () =>
                            {
                                EnableInputLock(false, inputLocker);
                                ShowPanel(shadowImage, true, teamPanel, () => { EnableInputLock(false, inputLocker); });
                                UiAnimationControllerBase.ScaleObject(nextButton, cAnimationTime);
                            });
                    });
                    break;
                case ERegistrationStatus.Registered:
                    ShowObjects(signIn, false, () =>
                    {
                        EndScene(shadowImage, nextButton, teamPanel, mainPanel,
                            () =>
                            {
                                EnableInputLock(false, inputLocker);
                                ProcessCloseClick();
                            });
                    });
                    break;
            }
            OnRegister = false;
            OnSignIn = false;
            registerBackText.text = "SIGN UP";
        }

        public void ProcessAuthorizationError(RequestErrorData data, GameObject inputLocker)
        {
            // Prefers the server's error description and falls back to the error message when the
            // description is null or empty. The input lock is then released so the user can retry.
            AppTools.MessageBox(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription,
                cAuthorizationFailedTitle);
            EnableInputLock(false, inputLocker);
        }

        /// <summary>
        /// A null locker is ignored. When enabled it becomes the last sibling, so Unity UI draws it
        /// above the other siblings and it receives clicks first. When disabled it moves back to
        /// the first sibling.
        /// </summary>
        public void EnableInputLock(bool enable, GameObject inputLocker)
        {
            if (inputLocker == null)
            {
                return;
            }

            inputLocker.SetActive(enable);
            if (enable)
            {
                inputLocker.transform.SetAsLastSibling();
            }
            else
            {
                inputLocker.transform.SetAsFirstSibling();
            }
        }

        public void ShowObjects(GameObject[] objs, bool show, Action callback = null)
        {
            // Scales the whole group with a per-item delay of cAnimationDelay. The callback is
            // handed to the group animation to run when it ends.
            UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, true, callback, objs);
        }

        public void ProcessSignInState(string email, string password, Action<ERegistrationStatus> onSuccess,
            Action<RequestErrorData> onError)
        {
            SplashScreen.ShowSceneSplashScreen(string.Empty);
            UserGameDataController.Authentication.AuthByEmail(AppRoot.GetDeviceId(), email, password,
                AppRoot.DeviceToken,
                info =>
                {
                    // Saved so that ProcessResendButtonClick can target this account if its email
                    // is still unconfirmed.
                    _registrationToken = info.Token;
                    SplashScreen.HideSceneSplashScreen();
                    onSuccess(info.UserInfo.RegistrationStatus);
                    SoundController.PlayWindowDisappearSound();
                }, data =>
                {
                    SplashScreen.HideSceneSplashScreen();
                    onError(data);
                });
        }

        /// <summary>
        /// Registers by email and stores the returned token. onSuccess receives no status, unlike
        /// sign-in.
        /// </summary>
        public void ProcessRegisterState(string emailReg, string passwordReg, string userNameReg, Action onSuccess, Action<RequestErrorData> onError)
        {
            SplashScreen.ShowSceneSplashScreen(string.Empty);
            UserGameDataController.Authentication.RegisterByEmail(AppRoot.GetDeviceId(), userNameReg, emailReg,
                passwordReg,
                AppRoot.DeviceToken,
                details =>
                {
                    _registrationToken = details.Token;
                    SplashScreen.HideSceneSplashScreen();
                    onSuccess();
                }, data =>
                {
                    SplashScreen.HideSceneSplashScreen();
                    onError(data);
                });
        }

        public void ProcessLoginSuccess()
        {
            SplashScreen.ShowLevelSplashScreen(null, false);
            // The tutorial state result is not used. Success and failure both lead to the start
            // menu, and the error path also hides the scene splash first.
            UserGameDataController.User.GetTutorialState(ETutorialState.StartMenu, state =>
                {
                    SubSceneSwitcher.SwitchToScene("StartMenuScreen");
                }, data =>
                {
                    SplashScreen.HideSceneSplashScreen();
                    SubSceneSwitcher.SwitchToScene("StartMenuScreen");
                });
        }

        public void ShowPanel(GameObject shadowImage, bool show, GameObject panel, Action callback = null)
        {
            // Showing moves the panel to the screen centre and fades the shadow to cShadowFade.
            // Hiding moves it off the bottom edge and fades the shadow to 0. The shadow is scaled
            // in or out in both cases.
            var shadowImageValue = show ? cShadowFade : 0;
            if (show)
            {
                UiAnimationControllerBase.MoveObject(panel, cAnimationTime, cCenterPosition, 1, callback);
            }
            else
            {
                UiAnimationControllerBase.MoveObjectOutOfScreen(panel, cAnimationTime,
                    UiAnimationController.EMoveDirection.Down, callback);
            }
            UiAnimationControllerBase.FadeObject(shadowImage.gameObject, cShadowTime, shadowImageValue);
            UiAnimationControllerV2.ScaleObject(shadowImage.gameObject, cShadowTime, show);
        }

        public void EndScene(GameObject shadowImage, GameObject nextButton, GameObject teamPanel, GameObject mainPanel,
            Action callback = null)
        {
            // Both panels are hidden with the same shadow. Only the main panel's slide-out carries
            // the callback, so the callback is timed by that animation.
            UiAnimationControllerBase.ScaleObject(nextButton, cAnimationTime, false, false);
            ShowPanel(shadowImage, false, teamPanel);
            ShowPanel(shadowImage, false, mainPanel, () => { ProcessCallback(callback); });
        }

        public void ResetScene(CanvasScaler scaler, GameObject mainPanel, GameObject teamPanel, Action callback = null)
        {
            // Places both panels at the centre viewport position without animating, then runs the
            // callback at once.
            UiAnimationControllerBase.SetObjectViewportPos(mainPanel, cCenterPosition, 2);
            UiAnimationControllerBase.SetObjectViewportPos(teamPanel, cCenterPosition, 2);
            ProcessCallback(callback);
        }

        public void SendsRegistrationRequestToServer(string teamName, Action onSuccess, Action<RequestErrorData> onError)
        {
            SplashScreen.ShowSceneSplashScreen(string.Empty);
            // Uses the CountryName property, so it must be set before this call. On success,
            // onSuccess runs before the socket token refresh and the switch to the start menu.
            UserGameDataController.Authentication.RegisterUserTeam(teamName, CountryName, team =>
            {
                onSuccess();
                WebSocketConnection.RefreshToken();
                SubSceneSwitcher.SwitchToScene("StartMenuScreen");
            }, data => {
                SplashScreen.HideSceneSplashScreen();
                onError(data);
            });
        }

        public void ExitButtonNotificationHandler(ENotificationButtonType buttonType)
        {
            switch (buttonType)
            {
                // Only the Yes button quits the application; every other button type is ignored.
                case ENotificationButtonType.Yes:
                    Application.Quit();
                    break;
            }
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // The push arguments must have at least two entries, with index 1 holding a boxed
            // ERegistrationStatus. Otherwise the indexer or the cast throws.
            RegistrationStatus = (ERegistrationStatus) args[1];
        }

        private static void ProcessCallback(Action callback)
        {
            // Lets callers pass null for every optional completion callback in this class.
            if (callback != null)
            {
                callback();
            }
        }

        public bool CheckEmailFormat(string email)
        {
            // Letters are matched in either case.
            var emailRegex = new Regex("^[-a-z0-9!#$%&'*+/=?^_`\\.{|}~]+(\\.?)(?:[-a-z0-9!#$%&'*+/=?^_`\\.{|}~]+)*@(?:[a-z0-9]([-a-z0-9]{0,61}[a-z0-9])?\\.)*(?:com|edu|gov|info|net|org|com.ua|ru|[a-z][a-z])$", RegexOptions.IgnoreCase);
            // Regex.IsMatch throws on a null email.
            var isMatch = emailRegex.IsMatch(email);
            if (isMatch)
            {
                var emailParts = email.Split('@');
                if (emailParts[0].Length >= 2)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool CheckUserName(string userName)
        {
            // Accepts 2 to 25 characters. Each must be a word character (letters, digits,
            // underscore) or one of the listed punctuation marks. Spaces and hyphens are rejected,
            // so "John Doe" fails and "John_Doe" passes.
            var emailRegex = new Regex("^(\\w|#|\\.|~|`|\\,|\\*|\\!|\\&|\\?|\\%|_|\\)|\\(|\\{|\\}|\\[|\\]|\\^|\\$|\\:|\\;|\\|){2,25}$");
            return emailRegex.IsMatch(userName);
        }
    }
}
