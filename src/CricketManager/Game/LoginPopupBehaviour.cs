/*
 * Runs a login popup that offers social sign-in through the Facebook SDK or Google Play Games,
 * plus email registration and email sign-in, all inside one scaled main panel. OnStart groups the
 * UI objects of each sub-panel into arrays. SetPanel then swaps between them: the group recorded
 * in _currentActiveObjects scales out, and the next group scales in from the completion callback.
 * Errors and confirmation states show through one cross-fading notification slot, tracked in
 * _currentNotification, and a resend button is tied to it. Every server call goes through
 * ParentState.UserGameDataController.Authentication. Each call is bracketed by the splash screen
 * and the input locker, and a success ends in a state switch or a scene switch.
 */
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using static CricketManager.Game.ServerApiData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

namespace CricketManager.Game
{
    /// <summary>
    /// Game popup behaviour.
    /// </summary>
    /// \ingroup Cricket
    public class LoginPopupBehaviour : CricketPopupLevel
    {
        #region Constants

        /// <summary>
        /// Duration in seconds of each scale or fade step used throughout the popup.
        /// </summary>
        private const float cAnimationTime = 0.2f;
        /// <summary>
        /// Stagger in seconds between objects when a group is scaled with ScaleObjectGroup.
        /// </summary>
        private const float cAnimationDelay = 0.05f;
        private const float cCenterPosition = 0.5f;
        /// <summary>
        /// Seconds the registration success panel stays visible. ShowRegistrationSuccessPanel adds
        /// cAnimationTime so this counts from the end of the scale-in.
        /// </summary>
        private const float cRegistrationSuccessTime = 2f;
        private const float cRotationTime = 7f;
        private const float cOutOfScreenPosition = 2f;
        /// <summary>
        /// Target alpha of _fadingPanel while the popup is open. ClosePanels fades it back to 0.
        /// </summary>
        private const float cFadeAmount = 0.7f;
        /// <summary>
        /// Character budget per line for SetCustomNotification word wrapping. Shorter texts are
        /// shown unchanged.
        /// </summary>
        private const int cMaxLineLength = 40;
        /// <summary>
        /// Minimum password length, checked on both sign-in and registration before any request is
        /// sent.
        /// </summary>
        private const int cPasswordLimit = 6;
        /// <summary>
        /// Seconds used by both resend coroutines: the delay before the button appears, and the
        /// lockout after a resend.
        /// </summary>
        private const int cResendButtonTimeOut = 30;
        /// <summary>
        /// Must equal the name of the ProcessResendButtonActivation method. That coroutine is
        /// started and stopped by string name, and StopCoroutine(string) can only stop coroutines
        /// that were started by name.
        /// </summary>
        private const string cResendButtonCoroutine = "ProcessResendButtonActivation";
        private const string cBackText = "BACK";
        private const string cSignInText = "SIGN IN";
        private const string cProfileScope = "profile";
        private const string cEmailScope = "email";
        private const string cEmailIncorrectFormat = "Email format is incorrect. Please enter correct email address";
        private const string cShortPasswordText = "Password must contain at least 6 characters. Please enter correct password";
        private const string cUserNameIncorrectFormat = "User name is incorrect";
        private const string cPanelMissing = "UI panel is missing!";
        private const string cLoginTitle = "Login with a social media account";
        private const string cRegistrationTitle = "Registration";
        private const string cSignInTitle = "Sign in";
        private const string cFacebookLoginFailed = "Facebook sign in failed. Please try again.";
        private const string cAuthorizationFailedTitle = "Sign in failed!";
        /// <summary>
        /// Duration of the shadow fade and scale in ShowPanel. It is longer than cAnimationTime, so
        /// the shadow finishes after the panel itself.
        /// </summary>
        private const float cShadowTime = 0.4f;
        /// <summary>
        /// Shadow alpha while a panel is shown by ShowPanel.
        /// </summary>
        private const float cShadowFade = 0.5f;
        #endregion

        #region Inspector variables
        /// <summary>
        /// Full-screen blocker. EnableInputLock activates it and moves it to the top while a
        /// request is pending.
        /// </summary>
        [SerializeField]
        private GameObject _inputLocker = null;

        /// <summary>
        /// Root panel of the popup. It is scaled in for ELoginPanel.Main and scaled out by
        /// ClosePanels.
        /// </summary>
        [SerializeField]
        private GameObject _mainPanel = null;

        [SerializeField]
        private Text _titleText = null;

        /// <summary>
        /// Background dimmer, faded to cFadeAmount on start and to 0 on close.
        /// </summary>
        [SerializeField]
        private GameObject _fadingPanel = null;

        /// <summary>
        /// Shared button whose label switches between "SIGN UP" and cBackText depending on the
        /// panel. It sits in every panel array.
        /// </summary>
        [SerializeField]
        private GameObject _registerBackButton = null;

        /// <summary>
        /// Shared confirm button, present in every panel group. Its action depends on
        /// _currentPanel, as chosen in OnSignInClicked.
        /// </summary>
        [SerializeField]
        private GameObject _signInButton = null;

        [SerializeField]
        private Text _signInText = null;

        [SerializeField]
        private Text _registerBackText = null;

        [SerializeField]
        private GameObject _facebookButton = null;

        [SerializeField]
        private GameObject _googleButton = null;

        [SerializeField]
        private MobileInputField _userNameInput = null;

        [SerializeField]
        private MobileInputField _emailInput = null;

        [SerializeField]
        private MobileInputField _passwordInput = null;

        [SerializeField]
        private MobileInputField _emailSignInInput = null;

        [SerializeField]
        private MobileInputField _passwordSignInInput = null;

        /// <summary>
        /// Separator that belongs to the login group. It is also scaled out directly when a social
        /// or email login succeeds.
        /// </summary>
        [SerializeField]
        private GameObject _mainPanelLine = null;

        [SerializeField]
        private GameObject _registrationSuccessPanel = null;

        [SerializeField]
        private GameObject _glowEffect = null;

        /// <summary>
        /// The four notification canvases are registered in _notificationCanvases by OnStart and
        /// shown only through SetNotification.
        /// </summary>
        [SerializeField]
        private CanvasGroup _wrongEmailOrPassNotification = null;

        [SerializeField]
        private CanvasGroup _emailNotConfirmedNotification = null;

        [SerializeField]
        private CanvasGroup _checkConfirmationNotification = null;

        [SerializeField]
        private CanvasGroup _customNotification = null;

        [SerializeField]
        private Text _customNotificationText = null;

        /// <summary>
        /// Shown for the confirmation notifications. Its interactable flag is toggled by the click
        /// handler and the lock coroutine.
        /// </summary>
        [SerializeField]
        private Button _resendButton = null;
        #endregion
        #region Private variables
        /// <summary>
        /// Object groups for each sub-panel, built in OnStart. _registerBackButton and
        /// _signInButton appear in all three, so every panel switch scales these buttons out and
        /// back in.
        /// </summary>
        private GameObject[] _login = null;
        private GameObject[] _register = null;
        private GameObject[] _signIn = null;
        /// <summary>
        /// Group currently scaled in. It is null before the first panel is shown and after a hide,
        /// and ProcessScaling then skips straight to its callback.
        /// </summary>
        private GameObject[] _currentActiveObjects = null;

        /// <summary>
        /// Maps each notification kind to its canvas. ELoginNotification.None is never added, and
        /// SetNotification handles it before any lookup.
        /// </summary>
        private Dictionary<ELoginNotification, CanvasGroup> _notificationCanvases = new Dictionary<ELoginNotification, CanvasGroup>();
        /// <summary>
        /// Updated by SetPanel right after the transition starts, not when it finishes. Click
        /// handlers therefore see the target panel while it is still animating.
        /// </summary>
        private ELoginPanel _currentPanel = ELoginPanel.Login;
        /// <summary>
        /// Notification canvas currently visible or fading in. Null means the notification slot is
        /// empty.
        /// </summary>
        private CanvasGroup _currentNotification = null;

        /// <summary>
        /// Set when the register form is submitted, so that the next ShowSignInPanel keeps the
        /// email and password that were copied over. ShowSignInPanel then clears it.
        /// </summary>
        private bool _justRegistered = false;

        /// <summary>
        /// Guards OnTokenReceived so only the first ID token of an attempt starts a server login.
        /// It is reset when a new Google attempt starts and on a Google login error.
        /// </summary>
        private bool _isGoogleTokenReceived = false;

        /// <summary>
        /// Token from the last successful email sign-in or registration. ProcessResendButtonClick
        /// sends it to request another confirmation email.
        /// </summary>
        private string _registrationToken = null;
        #endregion
        #region Public variables
        /// <summary>
        /// Registratoin status
        /// </summary>
        public ERegistrationStatus RegistrationStatus { get; set; }

        /// <summary>
        /// On register panel.
        /// </summary>
        public bool OnRegister { get; set; }

        /// <summary>
        /// On sign in panel.
        /// </summary>
        public bool OnSignIn { get; set; }
        #endregion
        #region Properties

        /// <summary>
        /// Chosen by OnCountryToggleClicked and sent with the team registration request.
        /// </summary>
        public ECountryName CountryName { get; set; }

        /// <summary>
        /// Gets the game scene switcher.
        /// </summary>
        /// <value>
        /// The game scene switcher.
        /// </value>
        public ISubSceneSwitcher SubSceneSwitcher { get; protected set; }





        #endregion


        #region protected methods

        /// <summary>
        /// Called on start. 
        /// </summary>
        /// <remarks>Should be used instead of Unity "Start" and "Awake" methods.</remarks>
        public override void OnStart()
        {

            // The panel arrays below read inspector fields, so OnStart must build them before
            // ResetSceneState scales their objects to zero.
            base.OnStart();
            _login = new GameObject[] { _facebookButton, _googleButton, _mainPanelLine, _registerBackButton, _signInButton };
            _register = new GameObject[] { _emailInput.gameObject, _passwordInput.gameObject, _userNameInput.gameObject, _registerBackButton, _signInButton };
            _signIn = new GameObject[] { _emailSignInInput.gameObject, _passwordSignInInput.gameObject, _registerBackButton, _signInButton };

            AddNotificationCanvases(ELoginNotification.CheckConfirmation, _checkConfirmationNotification);
            AddNotificationCanvases(ELoginNotification.EmailNotConfirmed, _emailNotConfirmedNotification);
            AddNotificationCanvases(ELoginNotification.WrongEmailOrPass, _wrongEmailOrPassNotification);
            AddNotificationCanvases(ELoginNotification.CustomError, _customNotification);
            // Registration order is fixed, and AddNotificationCanvases ignores a duplicate key, so
            // the first canvas registered for a kind wins.
            _isGoogleTokenReceived = false;

            // Everything is first collapsed to zero scale. ProcessSceneStart then scales in the
            // main panel and, once that finishes, the login group.
            ResetSceneState();
            ProcessSceneStart();
        }

        /// <summary>
        /// Called when scene is finished.
        /// </summary>
        /// <remarks>Should be used instead of Unity "OnDestroy" method.</remarks>
        public override void FinishScene(System.Action callback)
        {
            // Fades out any notification first. The panels close only after that fade, and
            // callback runs when the main panel has scaled out.
            SetNotification(ELoginNotification.None, () => SetPanel(ELoginPanel.None, callback)); // Reset and hide all panels to reduce input.
        }

        /// <summary>
        /// On resend button was clicked.
        /// </summary>
        public void OnResendButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // Disabled right away so repeated taps cannot send several requests. On success the
            // 30-second lock keeps it disabled. On failure it is enabled again at once.
            _resendButton.interactable = false;
            ProcessResendButtonClick(() => StartCoroutine(ProcessResendButtonLock()), () => { _resendButton.interactable = true; });
        }

        /// <summary>
        /// Toggles between the login and register panels. From the register or sign-in panel it
        /// returns to login and clears any notification.
        /// </summary>
        public void OnRegisterBackClick()
        {
            ParentState.SoundController.PlayButtonClickSound();
            if (_currentPanel == ELoginPanel.Login)
            {
                SetPanel(ELoginPanel.Register, null);
            }
            else
            {
                SetPanel(ELoginPanel.Login, null);
                SetNotification(ELoginNotification.None);
            }
        }

        /// <summary>
        /// On sign in clicked.
        /// </summary>
        public void OnSignInClicked()
        {
            // One button with three meanings, chosen by _currentPanel. On login it opens the
            // sign-in form, on sign-in it submits the credentials, and on register it submits the
            // registration.
            ParentState.SoundController.PlayButtonClickSound();
            if (_currentPanel == ELoginPanel.Login)
            {
                SetPanel(ELoginPanel.SignIn, null);
            }
            else if (_currentPanel == ELoginPanel.SignIn)
            {
                ProcessSignIn();
            }
            else if (_currentPanel == ELoginPanel.Register)
            {
                // The form values are copied before validation, so that after a successful
                // registration the sign-in form opens prefilled.
                _justRegistered = true;
                _emailSignInInput.text = _emailInput.text;
                _passwordSignInInput.text = _passwordInput.text;
                ProcessSendRegistrationData();
            }
        }

        /// <summary>
        /// Event on click to facebook button
        /// </summary>
        public void OnFacebookClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // The input lock stays on until a login success or failure callback turns it off.
            EnableInputLock(true, _inputLocker);
            FacebookPlugin.Login(ProcessFacebookLogin, OnFacebookLoginError);
        }

        /// <summary>
        /// Event on click to google button
        /// </summary>
        public void OnGoogleClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            EnableInputLock(true, _inputLocker);
            ParentState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            // Hides the separator so only the splash screen is visible while Google authentication
            // runs.
            ParentState.AnimationController.ScaleObject(_mainPanelLine, cAnimationTime, false, false, null);
            // Requests the profile and email OAuth scopes; the ID token used in OnTokenReceived
            // depends on them. The configuration must be passed to InitializeInstance before
            // Activate makes Play Games the active Social platform.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration
                .Builder()
                .EnableSavedGames()
                .WithPermissionRationale(cProfileScope)
                .WithPermissionRationale(cEmailScope)
                .RequireGooglePlus()
                .AddOauthScope(cProfileScope)
                .AddOauthScope(cEmailScope)
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            // Cleared before Authenticate, so this attempt's first ID token is accepted even if an
            // earlier attempt set the flag.
            _isGoogleTokenReceived = false;
            Social.localUser.Authenticate(OnGoogleAuthenticated);
        }

        /// <summary>
        /// The toggle index is zero-based and is shifted by one before the cast. For example, index
        /// 0 becomes the enum value 1.
        /// </summary>
        public void OnCountryToggleClicked(int index)
        {
            SetNotification(ELoginNotification.None);
            ParentState.SoundController.PlayButtonClickSound();
            CountryName = (ECountryName)(index + 1);
        }

        /// <summary>
        /// Called when team name changed.
        /// </summary>
        public void OnTeamNameChanged()
        {
            // Any edit to the field dismisses the visible notification, so a stale error does not
            // stay on screen while the user types.
            if (_currentNotification != null)
            {
                HideNotifications(null);
            }
        }

        /// <summary>
        /// On Exit click
        /// </summary>
        public void OnExit()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // All panels close first. The popup is reported as cancelled only after the main panel
            // has scaled out.
            SetPanel(ELoginPanel.None, () => ParentState.ClosePopup(ENotificationButtonType.Cancel)); // Reset and hide all panels to reduce input.
        }
        #endregion

        #region MethodsForScene

        /// <summary>
        /// Puts the popup back into its collapsed initial state. The resend button is shrunk, its
        /// pending delayed appearance is stopped, the visible notification is cleared without
        /// animation, and every panel object is scaled to zero.
        /// </summary>
        protected void ResetSceneState()
        {
            _resendButton.transform.localScale = Vector3.zero;
            _resendButton.interactable = true;
            StopCoroutine(cResendButtonCoroutine);
            if (_currentNotification != null)
            {
                _currentNotification.GetComponent<CanvasGroup>().alpha = 0f;
                _currentNotification.gameObject.SetActive(false);
                _currentNotification = null;
            }
            ResetObjectsScale(_register);
            ResetObjectsScale(_login);
            ResetObjectsScale(_signIn);
        }

        /// <summary>
        /// Plays the appear sound and fades in the dimmer. It then chains two panel changes: the
        /// main panel scales in, then the login group follows.
        /// </summary>
        protected void ProcessSceneStart()
        {
            ParentState.SoundController.PlayWindowAppearSound();
            ParentState.AnimationController.FadeObject(_fadingPanel, cAnimationTime, cFadeAmount);
            SetPanel(ELoginPanel.Main, () => SetPanel(ELoginPanel.Login, null));
        }

        /// <summary>
        /// Shows the registration success panel.
        /// </summary>
        /// <returns> Routine </returns>
        /// <param name="callback">On success show callback</param>
        IEnumerator ShowRegistrationSuccessPanel(System.Action callback)
        {
            ParentState.AnimationController.ScaleObject(_registrationSuccessPanel, cAnimationTime, true, true);
            // Waits for the scale-in (cAnimationTime) plus the display time, which is 0.2 + 2 =
            // 2.2 seconds, before scaling out and invoking callback.
            yield return new WaitForSeconds(cRegistrationSuccessTime + cAnimationTime);       
            ParentState.AnimationController.ScaleObject(_registrationSuccessPanel, cAnimationTime, false, true, callback);
        }

        /// <summary>
        /// Update.
        /// </summary>
        private void Update()
        {
            // Escape (the Android back key) closes the popup only from the login panel. On the
            // other panels it does nothing.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_currentPanel == ELoginPanel.Login)
                {
                    OnExit();
                }
            }
        }

        /// <summary>
        /// Called when authenticated
        /// </summary>
        private void OnGoogleAuthenticated(bool success)
        {
            // On Android a server auth code is fetched first, and the ID token is requested only
            // if that step succeeds. On other platforms the ID token is requested directly.
            if (success)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    PlayGamesPlatform.Instance.GetServerAuthCode(GoogleTokenCallback);
                }
                else
                {
                    PlayGamesPlatform.Instance.GetIdToken(OnTokenReceived);
                }
            }
            else
            {
                // A failed or cancelled authentication returns the popup to an interactive state
                // and shows no message.
                ParentState.SplashScreen.HideSceneSplashScreen(null);
                EnableInputLock(false, _inputLocker);
            }
        }

        /// <summary>
        /// Called when code received
        /// </summary>
        private void GoogleTokenCallback(CommonStatusCodes statusCodes, string token)
        {
            // A missing code or a non-success status ends the attempt. The code itself is not sent
            // anywhere, and the flow continues with the ID token.
            if (string.IsNullOrEmpty(token) || statusCodes != CommonStatusCodes.Success)
            {
                ParentState.SplashScreen.HideSceneSplashScreen(null);
                EnableInputLock(false, _inputLocker);
                return;
            }
            PlayGamesPlatform.Instance.GetIdToken(OnTokenReceived);

        }

        /// <summary>
        /// Called when the token is received.
        /// </summary>
        private void OnTokenReceived(string token)
        {

            // Ignores any token delivered after the first one of this attempt, so at most one
            // AuthByGooglePlus request is sent.
            if (_isGoogleTokenReceived)
            {
                return;
            }

            _isGoogleTokenReceived = true;

            // The Play Games callback may run off the main thread. The server call and the UI work
            // that follows are moved onto Unity's game thread.
            GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(() =>
            {
                ParentState.UserGameDataController.Authentication.AuthByGooglePlus(token, AppRoot.DeviceToken, AppRoot.GetDeviceId(),
                info =>
                {
                    OnLoginSuccess(info.UserInfo.RegistrationStatus);
                }, OnGoogleLoginError);

            });
        }

        /// <summary>
        /// Called on Google login error.
        /// </summary>
        private void OnGoogleLoginError(RequestErrorData errorData)
        {

            // Clears the guard so the next Google button press can send a new login request. A
            // message box then reports the error and the input lock is released.
            _isGoogleTokenReceived = false;
            ProcessAuthorizationError(errorData, _inputLocker);
            ParentState.SplashScreen.HideSceneSplashScreen(null);
        }

        /// <summary>
        /// Sets the panel.
        /// </summary>
        /// <param name="panel">Panel.</param>
        /// <param name="callback">On panel were showed.</param>
        private void SetPanel(ELoginPanel panel, System.Action callback)
        {
            // Dispatches on the requested panel. Login, Register and SignIn swap the element
            // groups inside the main panel, Main scales the main panel in, and None closes
            // everything.
            switch (panel)
            {
                case ELoginPanel.Login:
                    ShowLoginPanel(callback);
                    break;
                case ELoginPanel.Register:
                    ShowRegisterPanel(callback);
                    break;
                case ELoginPanel.SignIn:
                    ShowSignInPanel(callback);
                    break;
                case ELoginPanel.Main:
                    ParentState.AnimationController.ScaleObject(_mainPanel, cAnimationTime, true, true, callback);
                    break;
                case ELoginPanel.None:
                    ClosePanels(callback);
                    break;
            }
            _currentPanel = panel;
        }

        /// <summary>
        /// Shows the login panel.
        /// </summary>
        /// <param name="callback">On shown.</param>
        private void ShowLoginPanel(System.Action callback)
        {
            // The title changes at once. The button labels change only after the old group has
            // scaled out, so they never show wrong text on visible buttons.
            _titleText.text = cLoginTitle;
            ProcessScaling(false, _currentActiveObjects, () =>
            {
                _registerBackText.text = "SIGN UP";
                _signInText.text = cSignInText;
                ProcessScaling(true, _login, callback);
            });
        }

        /// <summary>
        /// Scales every object in the group to zero without animation. Objects stay active, so the
        /// next ScaleObjectGroup call can grow them.
        /// </summary>
        private void ResetObjectsScale(GameObject[] objs)
        {
            for (int i = 0; i < objs.Length; ++i)
            {
                objs[i].transform.localScale = Vector3.zero;
            }
        }
        /// <summary>
        /// Shows the register panel.
        /// </summary>
        /// <param name="callback">Scaling callback.</param>
        private void ShowRegisterPanel(System.Action callback)
        {
            // After the old group hides, all three register fields are cleared, so each visit
            // starts with an empty form.
            _titleText.text = cRegistrationTitle;
            ProcessScaling(false, _currentActiveObjects, () =>
            {
                _emailInput.text = string.Empty;
                _userNameInput.text = string.Empty;
                _passwordInput.text = string.Empty;
                _registerBackText.text = cBackText;
                _signInText.text = "SIGN UP";
                ProcessScaling(true, _register, callback);
            });
        }

        /// <summary>
        /// Shows the sign in panel.
        /// </summary>
        /// <param name="callback">Scaling callback.</param>
        private void ShowSignInPanel(System.Action callback)
        {
            _titleText.text = cSignInTitle;
            ProcessScaling(false, _currentActiveObjects, () =>
            {
                // The sign-in fields are kept only when they were just filled from the register
                // form. Otherwise they are emptied.
                if (!_justRegistered)
                {
                    _passwordSignInInput.text = string.Empty;
                    _emailSignInInput.text = string.Empty;
                }
                _justRegistered = false;
                _registerBackText.text = cBackText;
                _signInText.text = cSignInText;
                ProcessScaling(true, _signIn, callback);
            });
        }

        /// <summary>
        /// Closes all panels.
        /// </summary>
        private void ClosePanels(System.Action callback)
        {
            // The dimmer fade and the main panel scale-out run together. Only the scale-out
            // reports completion through callback.
            var mainBg = _mainPanel;
            ParentState.AnimationController.FadeObject(_fadingPanel, cAnimationTime, 0f);
            ParentState.AnimationController.ScaleObject(mainBg, cAnimationTime, false, true, callback);
        }

        /// <summary>
        /// Processes the scaling.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show objects.</param>
        /// <param name="objects">Objects .</param>
        /// <param name="callback">Callback on scaling end.</param>
        private void ProcessScaling(bool show, GameObject[] objects, System.Action callback)
        {
            // With no group visible there is nothing to animate, so the callback runs right away.
            // This happens on the first panel after start.
            if (objects == null)
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
                return;
            }
            ParentState.AnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, callback, objects);

            // Records the group as visible as soon as a show animation starts, and clears it on a
            // hide.
            _currentActiveObjects = show ? objects : null;
        }

        /// <summary>
        /// Sets the custom notification.
        /// </summary>
        /// <param name="text">Text.</param>
        private void SetCustomNotification(string text)
        {
            // Greedy word wrap at cMaxLineLength. For example, the 75-character short-password
            // text wraps before "characters." (33 + 11 = 44 > 40) and before "password" (33 + 8 =
            // 41 > 40), which gives three lines. Each word keeps one trailing space, which counts
            // toward the line length.
            var notificationString = text;
            if (notificationString.Length > cMaxLineLength)
            {
                var words = notificationString.Split(' ');
                var lineLength = 0;
                notificationString = string.Empty;
                for (int i = 0; i < words.Length; i++)
                {
                    if (lineLength + words[i].Length > cMaxLineLength)
                    {
                        notificationString += Environment.NewLine;
                        lineLength = 0;
                    }
                    notificationString += words[i] + ' ';
                    // A word containing a newline already breaks the line, so the count restarts
                    // at zero.
                    if (words[i].Contains("\n"))
                    {
                        lineLength = 0;
                    }
                    else
                    {
                        lineLength += words[i].Length + 1;
                    }
                }
            }

            // The old notification fades out before the text changes, so its content never
            // switches while it is visible.
            SetNotification(ELoginNotification.None, () =>
            {
                _customNotificationText.text = notificationString;
                SetNotification(ELoginNotification.CustomError);
            });
        }

        /// <summary>
        /// Determines whether this instance can proceed to respective notification.
        /// </summary>
        /// <returns><c>true</c> if this instance can proceed to respective notification; otherwise, <c>false</c>.</returns>
        /// <param name="notification">Notification.</param>
        /// <param name="callback">Callback.</param>
        bool CanProceedToNotification(ELoginNotification notification, System.Action callback)
        {
            // Sets the resend button for the notification and says whether a canvas should be
            // shown. None hides the current notification, runs callback when the fade ends and
            // returns false. CheckConfirmation delays the resend button. EmailNotConfirmed shows
            // the button at once. The error kinds hide it.
            switch (notification)
            {
                case ELoginNotification.None:
                    HideNotifications(callback);
                    ShowResendButton(false);
                    return false;
                case ELoginNotification.CheckConfirmation:
                    ShowResendButton(true, false);
                    return true;
                case ELoginNotification.EmailNotConfirmed:
                    ShowResendButton(true);
                    return true;
                default:
                    ShowResendButton(false);
                    return true;
            }
        }

        /// <summary>
        /// Fades the current notification out, deactivates it and clears the slot, then runs
        /// callback. With nothing visible, callback runs immediately through the same
        /// ProcessCallback call.
        /// </summary>
        void HideNotifications(System.Action callback)
        {
            if (_currentNotification != null)
            {
                ParentState.AnimationController.FadeUiElement(_currentNotification, cAnimationTime, 0f, () =>
                    {
                        // Checked again because the slot can be cleared by another path during the
                        // fade.
                        if (_currentNotification != null)
                        {
                            _currentNotification.gameObject.SetActive(false);
                        }
                        _currentNotification = null;
                        ParentState.UserGameDataController.ProcessCallback(callback);
                    });
            }
            else
            {
                ParentState.UserGameDataController.ProcessCallback(callback);
            }
        }

        /// <summary>
        /// Sets the notification.
        /// </summary>
        /// <param name="notification">Notification.</param>
        /// <param name="callback">Callback.</param>
        void SetNotification(ELoginNotification notification, System.Action callback = null)
        {
            // For None, the hide has already been started and will run callback, so the rest of
            // the method is skipped.
            if (!CanProceedToNotification(notification, callback))
            {
                return;
            }
            CanvasGroup canvasGroupElement = null;
            if (_notificationCanvases.ContainsKey(notification))
            {
                canvasGroupElement = _notificationCanvases[notification];
            }
            // A kind with no registered canvas, or with an unassigned inspector field, throws
            // here. No animation has been started at this point.
            if (canvasGroupElement == null)
            {
                throw new NullReferenceException(cPanelMissing);
            }
            canvasGroupElement.gameObject.SetActive(true);

            // An empty slot fades the new canvas straight in. Otherwise the old canvas fades out,
            // and the swap and fade-in happen in its completion callback.
            if (_currentNotification == null)
            {
                ParentState.AnimationController.FadeUiElement(canvasGroupElement, cAnimationTime, 1f, callback);

                _currentNotification = canvasGroupElement;
            }
            else
            {
                ParentState.AnimationController.FadeUiElement(_currentNotification, cAnimationTime, 0f, () =>
                    {
                        if (_currentNotification != null)
                        {
                            _currentNotification.gameObject.SetActive(false);
                        }
                        _currentNotification = canvasGroupElement;
                        canvasGroupElement.gameObject.SetActive(true);
                        ParentState.AnimationController.FadeUiElement(canvasGroupElement, cAnimationTime, 1f, callback);
                    });
            }
        }

        /// <summary>
        /// Processes the sign in.
        /// </summary>
        void ProcessSignIn()
        {
            // Only the password length is checked on sign-in. The email format is left to the
            // server response.
            var email = _emailSignInInput.GetComponent<InputField>().text;
            var password = _passwordSignInInput.GetComponent<InputField>().text;

            if (password.Length < cPasswordLimit)
            {
                SetCustomNotification(cShortPasswordText);
                return;
            }

            ProcessSignInState(email, password, OnLoginSuccess, OnEmailLoginError);

        }

        /// <summary>
        /// Shared success handler for the email and social logins. Splash and lock are cleared
        /// first. Fully usable statuses close the popup and then switch state. A pending email
        /// confirmation keeps the popup open with a notification. Any other status leaves the popup
        /// as it is.
        /// </summary>
        void OnLoginSuccess(ERegistrationStatus status)
        {
            ParentState.SplashScreen.HideSceneSplashScreen(null);
            EnableInputLock(false, _inputLocker);
            ParentState.AnimationController.ScaleObject(_mainPanelLine, cAnimationTime, false, false, null);
            switch (status)
            {
                case ERegistrationStatus.NoFlag:
                case ERegistrationStatus.ConfirmedEmail:
                case ERegistrationStatus.HadPartialAccount:
                SetPanel(ELoginPanel.None, () => ProcessLoginSuccess());
                break;

                case ERegistrationStatus.ConfirmationEmailRequired:
                SetNotification(ELoginNotification.EmailNotConfirmed);
                break;
            }
        }

        /// <summary>
        /// Called on email login error
        /// </summary>
        void OnEmailLoginError(RequestErrorData data)
        {
            // Prefers the server's description and falls back to its message when the description
            // is empty or null.
            SetCustomNotification(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription);
        }

        /// <summary>
        /// Processes the send registration data.
        /// </summary>
        void ProcessSendRegistrationData()
        {
            string email = _emailInput.GetComponent<InputField>().text;
            string password = _passwordInput.GetComponent<InputField>().text;
            string userName = _userNameInput.GetComponent<InputField>().text;
            if (!CheckEmailFormat(email))
            {
                SetCustomNotification(cEmailIncorrectFormat);
                return;
            }
            if (password.Length < cPasswordLimit)
            {
                SetCustomNotification(cShortPasswordText);
                return;
            }
            if (string.IsNullOrEmpty(userName))
            {
                userName = email.Split('@')[0];
            }
            ProcessRegisterState(email, password, userName, OnEmailRegistrationSuccess, OnRegistrationError);
        }

        /// <summary>
        /// Called on successful email registration
        /// </summary>
        void OnEmailRegistrationSuccess()
        {
            // Switches to the prefilled sign-in panel and, once it is shown, displays the
            // check-confirmation notice.
            SetPanel(ELoginPanel.SignIn, () => SetNotification(ELoginNotification.CheckConfirmation));
            ShowResendButton(true, false);
        }

        /// <summary>
        /// Shows the resend button.
        /// </summary>
        /// <param name="show">If set to <c>true</c> show.</param>
        void ShowResendButton(bool show, bool immediately = true)
        {
            // Activates the button in both show cases. With immediately false it stays at its
            // current scale until ProcessResendButtonActivation scales it in after
            // cResendButtonTimeOut seconds.
            if (show)
            {
                _resendButton.gameObject.SetActive(true);
                if (immediately)
                {
                    ParentState.AnimationController.ScaleObject(_resendButton.gameObject, cAnimationTime, true, true);
                }
                else
                {
                    StartCoroutine(cResendButtonCoroutine);
                }
            }
            else
            {
                // Hiding runs only if the button is active. It scales out and then deactivates,
                // and any pending delayed appearance is cancelled by name.
                if (_resendButton.gameObject.activeSelf)
                {
                    ParentState.AnimationController.ScaleObject(_resendButton.gameObject, cAnimationTime, false, false, () => _resendButton.gameObject.SetActive(false));
                    StopCoroutine(cResendButtonCoroutine);
                }
            }
        }

        /// <summary>
        /// Prevents the spam.
        /// </summary>
        /// <returns>The spam.</returns>
        IEnumerator ProcessResendButtonLock()
        {
            // Started with an IEnumerator rather than by name, so the StopCoroutine calls that use
            // cResendButtonCoroutine do not cancel it.
            _resendButton.interactable = false;
            yield return new WaitForSeconds(cResendButtonTimeOut);
            _resendButton.interactable = true;
        }

        /// <summary>
        /// Processes the resend button activation.
        /// </summary>
        /// <returns>The resend button activation.</returns>
        IEnumerator ProcessResendButtonActivation()
        {
            // Started by name from ShowResendButton, so ShowResendButton(false) and
            // ResetSceneState can cancel it before the button appears.
            yield return new WaitForSeconds(cResendButtonTimeOut);
            ParentState.AnimationController.ScaleObject(_resendButton.gameObject, cAnimationTime, true, true);
        }

        /// <summary>
        /// On registration error
        /// </summary>
        /// <param name="error">Error.</param>
        void OnRegistrationError(RequestErrorData error)
        {
            // Also used as the Facebook error handler, so it releases the lock set in
            // OnFacebookClicked before it shows the message.
            EnableInputLock(false, _inputLocker);
            SetCustomNotification(string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorMessage : error.ErrorDescription);
        }

        /// <summary>
        /// The SDK result argument is not inspected. FbLoginCallback checks FB.IsLoggedIn instead.
        /// </summary>
        void ProcessFacebookLogin(ILoginResult result)
        {
            FbLoginCallback(OnLoginSuccess, OnRegistrationError);
        }

        /// <summary>
        /// Adds a canvas only if the kind has none yet. A second registration of the same kind is
        /// ignored rather than throwing.
        /// </summary>
        void AddNotificationCanvases(ELoginNotification loginNotification, CanvasGroup canvasGroup)
        {
            if (!_notificationCanvases.ContainsKey(loginNotification))
            {
                _notificationCanvases.Add(loginNotification, canvasGroup);
            }
        }

        /// <summary>
        /// Called when the Facebook plugin login fails. It clears the splash and the input lock
        /// without showing a message.
        /// </summary>
        void OnFacebookLoginError()
        {
            ParentState.SplashScreen.HideSceneSplashScreen(null);
            EnableInputLock(false, _inputLocker);
        }

        public void ProcessCloseClick()
        {
            SubSceneSwitcher.SwitchToScene("StartMenuScreen");
        }

        /// <summary>
        /// Requests the confirmation email to be sent again.
        /// </summary>
        /// <param name="successCallback"> Success callback.</param>
        /// <param name="errorCallback"> Error callback.</param>
        public void ProcessResendButtonClick(System.Action successCallback, System.Action errorCallback)
        {
            // Uses the token stored by the last successful email sign-in or registration. The
            // returned email and error data are not used; only the matching callback is invoked.
            ParentState.UserGameDataController.Authentication.ResendConfirmationEmail(_registrationToken, email =>
                {
                    successCallback.Invoke();
                }, data =>
                {
                    errorCallback.Invoke();
                });
        }

        public void FbLoginCallback(System.Action<ERegistrationStatus> onLoggedIn, System.Action<RequestErrorData> onError)
        {

            // Without an active Facebook session, no request is sent and onError gets a fixed
            // failure message. Otherwise the session's access token is sent together with the
            // device token and the device id.
            if (FB.IsLoggedIn)
            {
                string accessToken = AccessToken.CurrentAccessToken.TokenString;
                ParentState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
                ParentState.UserGameDataController.Authentication.AuthByFacebook(accessToken, AppRoot.DeviceToken, AppRoot.GetDeviceId(),
                    (info) =>
                    {
                        ParentState.SplashScreen.HideSceneSplashScreen(null);
                        onLoggedIn(info.UserInfo.RegistrationStatus);
                    }, (data) =>
                    {
                        ParentState.SplashScreen.HideSceneSplashScreen(null);
                        onError(data);
                    });
            }
            else
            {
                onError(new RequestErrorData(cFacebookLoginFailed));

            }
        }

        /// <summary>
        /// Process autorization
        /// </summary>
        /// <param name="userDetails"> User details </param>
        /// <param name="inputLocker"> Input locker </param>
        /// <param name="signIn"> GameObjects </param>
        /// <param name="nextButton"> Button to go to next scene </param>
        /// <param name="teamPanel"> Team panel </param>
        /// <param name="shadowImage"> Shadow panel </param>
        /// <param name="mainPanel"> Main panel </param>
        /// <param name="registerBackText"></param>
        public void ProcessAuthorization(UserDetails userDetails, GameObject inputLocker,
                                         GameObject[] signIn, GameObject nextButton, 
                                         GameObject teamPanel, GameObject shadowImage,
                                         GameObject mainPanel, Text registerBackText)
        {
            // Handles two statuses, and other statuses change only the flags and the label below.
            // Both handled cases hide the sign-in group, then run EndScene. The first case then
            // shows the team panel and the next button. ConfirmedEmail switches to the start menu
            // scene instead.
            switch (userDetails.RegistrationStatus)
            {
                // Matches the status enum's zero value.
                case default(ERegistrationStatus):
                    ShowObjects(signIn, false, () => 
                                {
                                    EndScene(shadowImage, nextButton, teamPanel, mainPanel, 
                                                () => 
                                                {
                                                     EnableInputLock(false, inputLocker);
                                                    ShowPanel(shadowImage, true, teamPanel, () => EnableInputLock(false, inputLocker));
                                                    ParentState.AnimationController.ScaleObject(nextButton, cAnimationTime, true, true);
                                                });
                                });
                    break;
                case ERegistrationStatus.ConfirmedEmail:
                    ShowObjects(signIn, false, () =>
                                {
                                    EndScene(shadowImage, nextButton, teamPanel, mainPanel,
                                        () => 
                                        {
                                            EnableInputLock(false, inputLocker);
                                            ProcessCloseClick(); 
                                            
                                        } );
                                });
                    break;
            }

            // Reset whatever the branch, even when the status matched neither case.
            OnRegister = false;
            OnSignIn = false;

            registerBackText.text = "SIGN UP";
        }

        /// <summary>
        /// Processes the server error.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="inputLocker">Button to input block.</param>
        public void ProcessAuthorizationError(RequestErrorData data, GameObject inputLocker)
        {
            // The same description-or-message choice as the email handlers, but shown in a modal
            // message box with the default message type.
            ParentState.AppTools.MessageBox(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription, cAuthorizationFailedTitle, default(MessageTypeId), null);
            EnableInputLock(false, inputLocker);
        }

        /// <summary>
        /// Enabling moves the locker to the last sibling, so it draws over its siblings and catches
        /// their input. Disabling moves it to the first sibling. A null locker is ignored.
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

        /// <summary>
        /// Show objects
        /// </summary>
        /// <param name="objs"> Object</param>
        /// <param name="show"> Show object flag </param>
        /// <param name="callback"> Callback </param>
        public void ShowObjects(GameObject[] objs, bool show, System.Action callback = null)
        {
            // Staggered group scale with the popup's standard timing. Callback runs as the
            // ScaleObjectGroup completion.
            ParentState.AnimationController.ScaleObjectGroup(LoginPopupBehaviour.cAnimationTime, LoginPopupBehaviour.cAnimationDelay, show, callback, objs);
        }

        /// <summary>
        /// Checks Email Format
        /// </summary>
        /// <param name="email">Email</param>
        /// <returns>true - format is correct, false - format is incorrect</returns>
        public bool CheckEmailFormat(string email)
        {
            // Letters are matched in either case, and the top-level domain must be one of the
            // listed ones or any two letters.
            Regex regCheck = new Regex(@"^[-a-z0-9!#$%&'*+/=?^_`\.{|}~]+(\.?)(?:[-a-z0-9!#$%&'*+/=?^_`\.{|}~]+)*@(?:[a-z0-9]([-a-z0-9]{0,61}[a-z0-9])?\.)*(?:com|edu|gov|info|net|org|com.ua|ru|[a-z][a-z])$", RegexOptions.IgnoreCase);
            bool isOk = regCheck.IsMatch(email);

            if (isOk)
            {
                var splitDog = email.Split('@');
                if (splitDog[0].Length >= 2)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Check user name
        /// </summary>
        /// <param name="userName"> User name</param>
        /// <returns> true - format is correct, false - format is incorrect </returns>
        public bool CheckUserName(string userName)
        {
            // Accepts 2 to 25 characters from word characters and the listed punctuation. Spaces
            // are not allowed, so "ab" passes and "a b" and "a" fail.
            var regCheck = new Regex(@"^(\w|#|\.|~|`|\,|\*|\!|\&|\?|\%|\_|\)|\(|\{|\}|\[|\]|\^|\$|\:|\;|\|){2,25}$");
            return regCheck.IsMatch(userName);
        }

        /// <summary>
        /// Process sign In state
        /// </summary>
        /// <param name="email"> Users email </param>
        /// <param name="password"> User password </param>
        public void ProcessSignInState(string email, string password, System.Action<ERegistrationStatus> onSuccess, System.Action<RequestErrorData> onError)
        {
            // The splash covers the request. Both outcomes hide it before handing control on.
            ParentState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            ParentState.UserGameDataController.Authentication.AuthByEmail(AppRoot.GetDeviceId(), email, password, AppRoot.DeviceToken, info =>
                {
                    // Stored before onSuccess runs, so a resend requested from the confirmation
                    // notice uses this session's token.
                    _registrationToken = info.Token;
                    ParentState.SplashScreen.HideSceneSplashScreen(null);
                    onSuccess(info.UserInfo.RegistrationStatus);
                    ParentState.SoundController.PlayWindowDisappearSound();
                }, data =>
                {
                    ParentState.SplashScreen.HideSceneSplashScreen(null);
                    onError(data);
                });
        }

        /// <summary>
        /// Process register state
        /// </summary>
        /// <param name="emailReg"> Mail to register </param>
        /// <param name="passwordReg"> Password to register </param>
        /// <param name="userNameReg"> User name </param>
        public void ProcessRegisterState(string emailReg, string passwordReg, string userNameReg, System.Action onSuccess, System.Action<RequestErrorData> onError)
        {
            ParentState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            // The server call takes the device id, user name, email, password and device token, in
            // that order.
            ParentState.UserGameDataController.Authentication.RegisterByEmail(AppRoot.GetDeviceId(), userNameReg, emailReg, passwordReg, AppRoot.DeviceToken, details =>
            {
                // Kept for the resend button shown after registration.
                _registrationToken = details.Token;
                ParentState.SplashScreen.HideSceneSplashScreen(null);
                onSuccess();
            }, data =>
            {
                ParentState.SplashScreen.HideSceneSplashScreen(null);
                onError(data);
            });
        }

        /// <summary>
        /// Process login success
        /// </summary>
        public void ProcessLoginSuccess()
        {
            // The state switch runs from the level splash callback, after the splash is up.
            ParentState.SplashScreen.ShowLevelSplashScreen(() => ParentState.StateSwitcher.SetState<LoginSceneState>(), false);
        }

        /// <summary>
        /// Show panel.
        /// </summary>
        /// <param name="shadowImage"> Shadow panel </param>
        /// <param name="show"> Show panel flag </param>
        /// <param name="panel"> Panel </param>
        /// <param name="callback"> Callback </param>
        public void ShowPanel(GameObject shadowImage, bool show, GameObject panel, System.Action callback = null)
        {
            // Panel and shadow animate together. The shadow fades to cShadowFade (0.5) when
            // showing and to 0 when hiding, over the longer cShadowTime.
            float fade = show ? cShadowFade : 0f;
            ParentState.AnimationController.ScaleObject(panel, cAnimationTime, show, true, callback);
            ParentState.AnimationController.FadeObject(shadowImage.gameObject, cShadowTime, fade);
            ParentState.AnimationController.ScaleObject(shadowImage.gameObject, cShadowTime, show, true);
        }

        /// <summary>
        /// End scene.
        /// </summary>
        /// <param name="shadowImage"> Shadow panel </param>
        /// <param name="nextButton"> Next button </param>
        /// <param name="teamPanel"> Team panel </param>
        /// <param name="mainPanel"> Main panel </param>
        /// <param name="callback"> Callback </param>
        public void EndScene(GameObject shadowImage, GameObject nextButton, GameObject teamPanel,
                             GameObject mainPanel, System.Action callback = null)
        {
            // Three hides start at once. Callback is tied only to the main panel's scale-out, so
            // it can run before the shadow animation ends.
            ParentState.AnimationController.ScaleObject(nextButton, cAnimationTime, false, false);
            ShowPanel(shadowImage, false, teamPanel);
            ShowPanel(shadowImage, false, mainPanel, () => ProcessCallback(callback));
        }

        /// <summary>
        /// Sends the registration request to server.
        /// </summary>
        /// <param name="teamName">User'full team name.</param>
        /// <param name="onSuccess">Callback on success.</param>
        /// <param name="onError">Callback on error.</param>
        public void SendsRegistrationRequestToServer(string teamName, 
                                                     System.Action onSuccess, 
                                                     System.Action<RequestErrorData> onError)
        {
            // The splash is hidden only on error. On success the scene switch to the start menu
            // follows right after the token refresh.
            ParentState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            ParentState.UserGameDataController.Authentication.RegisterUserTeam(teamName, CountryName, team =>
            {
                onSuccess();
                ParentState.WebSocketConnection.RefreshToken(null);
                SubSceneSwitcher.SwitchToScene("StartMenuScreen");
            }, data =>
            {
                ParentState.SplashScreen.HideSceneSplashScreen(null);
                onError(data);
            });
        }

        public void ExitButtonNotificationHandler(ENotificationButtonType buttonType)
        {
            // Only Ok quits the application. Any other button closes the dialog and leaves the
            // game running.
            switch (buttonType)
            {
                case ENotificationButtonType.Ok:
                    Application.Quit();
                    break;
            }
        }
        /// <summary>
        /// Runs callback if it is not null.
        /// </summary>
        private static void ProcessCallback(System.Action callback)
        {
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        #endregion



        #region AdditionalEnums

        /// <summary>
        /// None is the state after everything has been closed. Main scales in only the main
        /// container.
        /// </summary>
        private enum ELoginPanel
        {
            Login,
            Register,
            SignIn,
            Main,
            None
        }

        /// <summary>
        /// None means no notification is visible. It has no canvas in _notificationCanvases and is
        /// handled before any lookup.
        /// </summary>
        private enum ELoginNotification
        {
            CheckConfirmation,
            EmailNotConfirmed,
            WrongEmailOrPass,
            CustomError,
            None,
        }

        #endregion








    }
}
