/*
 * Drives the login scene's UI: it switches between the login, sign-up, sign-in and team-setup
 * panels, checks the typed input, and hands each request to the parent LoginScreenState, which
 * reports back through success and error callbacks. Panel changes go through SetPanel and a shared
 * scaling helper that first hides whatever group of objects is on screen, then shows the new
 * group. Notifications go through SetNotification, which keeps a single visible notification at a
 * time and also shows or hides the resend button. Email, Facebook and Google sign-ins all end in
 * OnLoginSuccess, which picks the next panel from the returned registration status.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

namespace CricketManager.Game
{
    public class LoginScreenBehaviour : CricketSceneBehaviour
    {
        #region constants
        /// <summary>
        /// Shared duration for panel moves, scales and fades; ShowRegistrationSuccessPanel also
        /// adds it to its wait so the scale-in finishes before the hold time starts.
        /// </summary>
        private const float cAnimationTime = 0.2f;
        private const float cAnimationDelay = 0.05f;
        private const float cCenterPosition = 0.5f;
        private const float cTopPosition = 1f;
        private const float cRegistrationSuccessTime = 2f;
        private const float cRotationTime = 7f;
        private const float cOutOfScreenPosition = 2f;
        /// <summary>
        /// Soft wrap width for custom notifications. SetCustomNotification breaks lines only at
        /// spaces, so a single longer word still ends up on a line of its own.
        /// </summary>
        private const int cMaxLineLength = 40;
        /// <summary>
        /// Minimum password length in characters: a 5-character password is rejected and a
        /// 6-character one is accepted, for both sign-in and sign-up.
        /// </summary>
        private const int cPasswordLimit = 6;
        /// <summary>
        /// Seconds the resend button waits before it appears, and seconds it stays locked after a
        /// resend request succeeds.
        /// </summary>
        private const int cResendButtonTimeOut = 30;

        /// <summary>
        /// Must match the coroutine method's name exactly, because the button is started and
        /// stopped by name through StartCoroutine(string) and StopCoroutine(string); renaming the
        /// method without this constant breaks both calls.
        /// </summary>
        private const string cResendButtonCoroutine = "ProcessResendButtonActivation";
        private const string cNoTeamNameText = "Please enter team name";
        private const string cNoTeamCountryText = "Please select team country";
        private const string cBackText = "BACK";
        private const string cSignInText = "SIGN IN";
        private const string cProfileScope = "profile";
        private const string cEmailScope = "email";
        private const string cEmailIncorrectFormat = "Email format is incorrect. Please enter correct email address";
        private const string cShortPasswordText = "Password must contain at least 6 characters. Please enter correct password";
        private const string cUserNameIncorrectFormat = "User name is incorrect";
        private const string cPanelMissing = "UI panel is missing!";

        /// <summary>
        /// Panel the scene is showing. SetPanel stores it, and the click handlers, Escape handling
        /// and ClosePanels branch on it.
        /// </summary>
        private enum ELoginPanel
        {
            Login,
            Register,
            SignIn,
            Team,
            Main,
            None,
        }

        /// <summary>
        /// Notification kinds. Each one except None has a CanvasGroup registered in
        /// _notificationCanvases; None means hide the current notification.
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

        #region member variables

        private LoginScreenState _parentSubState;

        [SerializeField]
        private GameObject _inputLocker;
        [SerializeField]
        private GameObject _mainPanel;
        [SerializeField]
        private GameObject _teamPanel;

        [SerializeField]
        private GameObject _registerBackButton;
        [SerializeField]
        private GameObject _signInButton;
        [SerializeField]
        private Text _signInText;
        [SerializeField]
        private Text _registerBackText;
        [SerializeField]
        private GameObject _facebookButton;
        [SerializeField]
        private GameObject _googleButton;

        [SerializeField]
        private MobileInputField _userNameInput;
        [SerializeField]
        private MobileInputField _emailInput;
        [SerializeField]
        private MobileInputField _passwordInput;
        [SerializeField]
        private MobileInputField _emailSignInInput;
        [SerializeField]
        private MobileInputField _passwordSignInInput;

        [SerializeField]
        private GameObject _nextButton;

        [SerializeField]
        private InputField _teamNameInputField;
        [SerializeField] 
        private ScrollRect _countryScrollRect;
        [SerializeField]
        private ToggleGroup _toggleTab;

        [SerializeField]
        private GameObject _exitButton;
        [SerializeField]
        private GameObject _mainPanelLine;

        [SerializeField]
        private GameObject _registrationSuccessPanel;
        [SerializeField] 
        private GameObject _glowEffect;

        [SerializeField]
        private CanvasGroup _wrongEmailOrPassNotification;
        [SerializeField]
        private CanvasGroup _emailNotConfirmedNotification;
        [SerializeField]
        private CanvasGroup _checkConfirmationNotification;
        [SerializeField]
        private CanvasGroup _customNotification;
        [SerializeField]
        private Text _customNotificationText;

        [SerializeField]
        private Button _resendButton;

        /// <summary>
        /// Animation controller taken from the parent state in OnSceneEnabled, so it stays null
        /// until the scene has been enabled.
        /// </summary>
        private IUiAnimationAlternative _animator;
        /// <summary>
        /// Object groups for the three button panels. The register/back and sign-in buttons belong
        /// to several groups, so switching panels scales them out and back in again.
        /// </summary>
        private GameObject[] _login;
        private GameObject[] _register;
        private GameObject[] _signIn;

        /// <summary>
        /// Group currently scaled in. ProcessScaling sets it to null after a hide and to the shown
        /// group after a show, so the next panel switch knows what to scale out.
        /// </summary>
        private GameObject[] _currentActiveObjects;
        private ELoginPanel _currentPanel;

        private readonly Dictionary<ELoginNotification, CanvasGroup> _notificationCanvases = 
            new Dictionary<ELoginNotification, CanvasGroup>();

        /// <summary>
        /// Notification on screen, or null. SetNotification, HideNotifications, OnNextClicked and
        /// ResetSceneState all clear or replace it, and there is never more than one.
        /// </summary>
        private CanvasGroup _currentNotification;
		private IPopupWindow _exitPopup;
		// for sign in after sign up
		private bool _justRegistered = false;
        /// <summary>
        /// Set once a Google id token has been handled, so a repeated token callback cannot send a
        /// second server sign-in. It is cleared before each Google attempt and after a Google login
        /// error.
        /// </summary>
        private bool _isGoogleTokenReceived;
        #endregion

        #region override and setup methods
        /// <summary>
        /// Builds the object groups and the notification lookup, and clears the country choice. The
        /// serialized references must be assigned, because the groups read .gameObject from the
        /// input fields here.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<LoginScreenState>();
            _animator = _parentSubState.UiAnimationControllerV2;

            _login = new GameObject[] 
            {
                _facebookButton, 
                _googleButton, 
                _mainPanelLine, 
                _registerBackButton, 
                _signInButton, 
                _exitButton,
            };
            _register = new GameObject[] 
            {
                _userNameInput.gameObject,
                _emailInput.gameObject,
                _passwordInput.gameObject,

                _registerBackButton,
                _signInButton,
            };
            _signIn = new GameObject[]
            {
                _emailSignInInput.gameObject, 
                _passwordSignInInput.gameObject,

                _registerBackButton,
                _signInButton,
            };

            // The dictionary is readonly and lives as long as the component, so on a later enable
            // these calls find the keys already there and skip them; calling Dictionary.Add
            // directly would throw on the duplicate keys.
            AddNotificationCanvases(ELoginNotification.CheckConfirmation, _checkConfirmationNotification);
            AddNotificationCanvases(ELoginNotification.EmailNotConfirmed, _emailNotConfirmedNotification);
            AddNotificationCanvases(ELoginNotification.WrongEmailOrPass, _wrongEmailOrPassNotification);
            AddNotificationCanvases(ELoginNotification.CustomError, _customNotification);
            
            _toggleTab.SetAllTogglesOff();
            _parentSubState.CountryName = ECountryName.None;
            _isGoogleTokenReceived = false;
        }

        /// <summary>
        /// Hides any notification first and only then closes the active panel, so the caller's
        /// callback runs after both animations.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            SetNotification(ELoginNotification.None, () => { SetPanel(ELoginPanel.None, callback); });
        }
        #endregion

        #region On events button click handlers
        /// <summary>
        /// The button is disabled right away to block double clicks. On success it stays locked for
        /// cResendButtonTimeOut seconds through ProcessResendButtonLock, and on failure it is
        /// enabled again at once.
        /// </summary>
        public void OnResendButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _resendButton.interactable = false;

            _parentSubState.ProcessResendButtonClick(
                () => { this.StartCoroutine(ProcessResendButtonLock()); },
                () => { _resendButton.interactable = true; });
        }

        /// <summary>
        /// Team name and country are checked in that order, and only the first problem is shown. On
        /// success the Next button scales away and any notification is switched off without a fade.
        /// </summary>
        public void OnNextClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (string.IsNullOrEmpty(_teamNameInputField.text))
            {
                SetCustomNotification(cNoTeamNameText);
                return;
            }

            if (_parentSubState.CountryName == ECountryName.None)
            {
                SetCustomNotification(cNoTeamCountryText);
                return;
            }

            _parentSubState.SendsRegistrationRequestToServer(_teamNameInputField.text,
				() => { _animator.ScaleObject(_nextButton, cAnimationTime, false);
					if (_currentNotification != null) 
					{ 
						_currentNotification.gameObject.SetActive(false); 
						_currentNotification = null;
					}
				}, OnTeamRegistrationError);
        }

        /// <summary>
        /// This one button reads "SIGN UP" on the login panel and "BACK" everywhere else, so the
        /// same click either opens registration or returns to the login panel and hides
        /// notifications.
        /// </summary>
        public void OnRegisterBackClick()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_currentPanel == ELoginPanel.Login)
                SetPanel(ELoginPanel.Register);
            else
            {
                SetPanel(ELoginPanel.Login);
                SetNotification(ELoginNotification.None);
            }
        }

        /// <summary>
        /// On the register panel this button is labelled "SIGN UP" and submits registration. The
        /// typed email and password are copied into the sign-in fields and _justRegistered is set,
        /// so ShowSignInPanel keeps them when registration succeeds and switches panels.
        /// </summary>
        public void OnSignInClicked()
        { 
			_parentSubState.SoundController.PlayButtonClickSound();

            if (_currentPanel == ELoginPanel.Login)
                SetPanel(ELoginPanel.SignIn);
            else if (_currentPanel == ELoginPanel.SignIn)
				ProcessSignIn();
			else if (_currentPanel == ELoginPanel.Register) {
				_justRegistered = true;
				_emailSignInInput.text = _emailInput.text;
				_passwordSignInInput.text = _passwordInput.text;
				ProcessSendRegistrationData();
			}
        }

        public void OnFacebookClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Input stays locked until ProcessFacebookLogin's follow-up callbacks or
            // OnFacebookLoginError release it.
            _parentSubState.EnableInputLock(true, _inputLocker);
            FacebookPlugin.Login(ProcessFacebookLogin, OnFacebookLoginError);
        }

        public void OnGoogleClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.EnableInputLock(true, _inputLocker);
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            _animator.ScaleObject(_exitButton, cAnimationTime, false);
            _animator.ScaleObject(_mainPanelLine, cAnimationTime, false);

            // The Play Games client is configured, initialised and activated on every click,
            // asking for the profile and email scopes before Social.localUser.Authenticate runs.
            PlayGamesClientConfiguration configuration =
                new PlayGamesClientConfiguration.Builder()
                    .EnableSavedGames()
                    .WithPermissionRationale(cProfileScope)
                    .WithPermissionRationale(cEmailScope)
                    .RequireGooglePlus()
                    .AddOauthScope(cProfileScope)
                    .AddOauthScope(cEmailScope)
                    .Build();

            PlayGamesPlatform.InitializeInstance(configuration);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            // Cleared before authentication so that the token from this attempt is accepted by
            // OnTokenReceived.
            _isGoogleTokenReceived = false;
            Social.localUser.Authenticate(OnGoogleAuthenticated);
        }

        /// <summary>
        /// The toggle index is offset by one into the country enum: index 0 gives (ECountryName)1
        /// and index 4 gives (ECountryName)5.
        /// </summary>
        public void OnCountryToggleClicked(int index)
        {
            SetNotification(ELoginNotification.None);
            _parentSubState.SoundController.PlayButtonClickSound();

            _parentSubState.CountryName = (ECountryName)index + 1;
        }

        /// <summary>
        /// Any edit to the team name fades out the current error.
        /// </summary>
        public void OnTeamNameChanged()
        {
            if (_currentNotification != null)
            {
                HideNotifications(null);
            }
        }

		/// <summary>
		/// Toggles the exit popup: a second press closes the open popup, and the popup's own button
		/// handler clears the field before passing the button on.
		/// </summary>
		public void OnExit()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			
			if (_exitPopup != null)
			{
				_exitPopup.ClosePopup();
				_exitPopup = null;
			}
			else  
			{
				_exitPopup = _parentSubState.PopupController.ShowMessageBox(
					ENotificationType.ExitPopup, button => { _exitPopup = null; _parentSubState.ExitButtonNotificationHandler(button); }, string.Empty);
			}
		}
        #endregion

        #region panel management methods

        /// <summary>
        /// Puts the scene back in its starting layout with no animation: both panels are placed off
        /// screen, the resend button is hidden, unlocked and its delayed show coroutine stopped,
        /// any notification is made invisible, and every button group is scaled to zero.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _animator.SetObjectViewportPos(_mainPanel, cCenterPosition, cOutOfScreenPosition);
            _animator.SetObjectViewportPos(_teamPanel, cCenterPosition, cOutOfScreenPosition);

            _resendButton.transform.localScale = Vector3.zero;
            _resendButton.interactable = true;
            StopCoroutine(cResendButtonCoroutine);

            if (_currentNotification != null)
            {
                // _currentNotification is already a CanvasGroup, so this GetComponent just reaches
                // the same kind of component on its object.
                _currentNotification.GetComponent<CanvasGroup>().alpha = 0;
                _currentNotification.gameObject.SetActive(false);
                _currentNotification = null;
            }

            ResetObjectsScale(_register);
            ResetObjectsScale(_login);
            ResetObjectsScale(_signIn);
        }

        /// <summary>
        /// A user who only still needs a team goes straight to the country panel. Everyone else
        /// gets the main panel moved in, then the login buttons scaled in once that move has
        /// finished.
        /// </summary>
        protected override void ProcessSceneStart(Action callback)
        {
        	base.ProcessSceneStart(callback);
            _parentSubState.SoundController.PlayWindowAppearSound();

            bool showCountryScreen = _parentSubState.RegistrationStatus == ERegistrationStatus.TeamRegistrationRequired;
            if (showCountryScreen)
            {
                SetPanel(ELoginPanel.Team);
            }
            else
            {
                SetPanel(ELoginPanel.Main, () => { SetPanel(ELoginPanel.Login); });
            }

            // In Unity's ScrollRect a vertical normalized position of 1 is the top, so the country
            // list always opens scrolled to the start.
            _countryScrollRect.verticalNormalizedPosition = 1f;
        }

        /// <summary>
        /// Starts the glow spin, scales the success panel in, and holds it for
        /// cRegistrationSuccessTime plus the scale-in time (2 + 0.2 = 2.2 s) before scaling it out
        /// and running callback.
        /// </summary>
        IEnumerator ShowRegistrationSuccessPanel(Action callback)
        {
            _parentSubState.UiAnimationControllerV2.RotateObjectInfinitely(_glowEffect, cRotationTime);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_registrationSuccessPanel, cAnimationTime, true, true);
            yield return new WaitForSeconds(cRegistrationSuccessTime + cAnimationTime);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_registrationSuccessPanel, cAnimationTime, false, true, callback);
        }

        /// <summary>
        /// Escape opens or closes the exit popup only while the login buttons are showing; on every
        /// other panel it does nothing.
        /// </summary>
        void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
			    if (_currentPanel == ELoginPanel.Login)
					OnExit();
			}	
		}

        private void OnTeamRegistrationError(RequestErrorData data)
        {
            SetCustomNotification(
                    string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription);
        }

        /// <summary>
        /// A failed authentication only removes the splash and the input lock. On Android a server
        /// auth code is asked for first and an id token only after it succeeds; on other platforms
        /// the id token is asked for directly.
        /// </summary>
        private void OnGoogleAuthenticated(bool success)
        {

            if (success)
            { 
                if (Application.platform == RuntimePlatform.Android)
                    PlayGamesPlatform.Instance.GetServerAuthCode(GoogleTokenCallback);
                else
                    PlayGamesPlatform.Instance.GetIdToken(OnTokenReceived);
            }
            else
            {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                _parentSubState.EnableInputLock(false, _inputLocker);
            }
        }

        /// <summary>
        /// The server auth code is checked only for a success status and a non-empty value and is
        /// not passed on; sign-in continues with the id token.
        /// </summary>
        void GoogleTokenCallback(CommonStatusCodes statusCodes, string token)
        {
            if (string.IsNullOrEmpty(token) || statusCodes != CommonStatusCodes.Success)
            {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                _parentSubState.EnableInputLock(false, _inputLocker);
                return;
            }
            PlayGamesPlatform.Instance.GetIdToken(OnTokenReceived);
        }

        private void OnTokenReceived(string token)
        {
            // A second token callback must not start a second sign-in.
            if (_isGoogleTokenReceived) return;
            _isGoogleTokenReceived = true;

            // The server call is wrapped in an action so that it can be handed to the game thread
            // below instead of running on the callback's thread.
            Action action = () =>
            {
                _parentSubState.UserGameDataController.Authentication.AuthByGooglePlus(
                    token,
                    AppRoot.DeviceToken,
                    AppRoot.GetDeviceId(),
                    info => OnLoginSuccess(info.UserInfo.RegistrationStatus),
                    OnGoogleLoginError);
            };

            //Move execution to the main thread due to threading issues.
            PlayGamesHelperObject.RunOnGameThread(action);
        }

        /// <summary>
        /// Clearing the flag lets the user try Google again; the parent state handles the error and
        /// the input locker.
        /// </summary>
        private void OnGoogleLoginError(RequestErrorData errorData)
        {
            _isGoogleTokenReceived = false;
            _parentSubState.ProcessAuthorizationError(errorData, _inputLocker);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }
        #endregion

        #region panel control

        /// <summary>
        /// Starts the transition for the panel asked for, then records it. The record is written
        /// after the switch because ClosePanels reads the previous value to decide which panel to
        /// move off screen.
        /// </summary>
        void SetPanel(ELoginPanel panel, Action callback = null)
        {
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
                case ELoginPanel.Team:
                    AppRoot.LogScreen("Choose country");
                    // The team panel is moved in only after the main panel has left the screen,
                    // and the Next button is scaled in alongside it.
                    _animator.MoveObjectOutOfScreen(_mainPanel, cAnimationTime, 
                        UiAnimationController.EMoveDirection.MoveLeft, () =>
                        {
                            _animator.MoveObject(_teamPanel, cAnimationTime, cCenterPosition, cTopPosition, callback);
                            _animator.ScaleObject(_nextButton, cAnimationTime, true);
                        });
                    break;
                case ELoginPanel.Main:
                    _animator.MoveObject(_mainPanel, cAnimationTime, cCenterPosition, cTopPosition, callback);
                    break;
                case ELoginPanel.None:
                    ClosePanels(callback);
                    break;
            }

            _currentPanel = panel;
        }

        /// <summary>
        /// Scales out whatever group is active, and only then relabels the two shared buttons and
        /// scales in the login group, so the label change is never seen on screen.
        /// </summary>
        void ShowLoginPanel(Action callback)
        {
            ProcessScaling(false, _currentActiveObjects,
                () =>
                {
                    _registerBackText.text = "SIGN UP";
                    _signInText.text = cSignInText;
                    ProcessScaling(true, _login, callback);
                });
        }

        private void ResetObjectsScale(GameObject[] objs)
        {
            foreach (var _obj in objs)
            {
                _obj.transform.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// Register fields and the team name are cleared between scale-out and scale-in, so every
        /// visit to registration starts empty.
        /// </summary>
        void ShowRegisterPanel(Action callback)
        {
            ProcessScaling(false, _currentActiveObjects, 
                () =>
                {
                    _emailInput.text = string.Empty;
                    _userNameInput.text = string.Empty;
                    _passwordInput.text = string.Empty;

                    _registerBackText.text = cBackText;
                    _signInText.text = "SIGN UP";
					_teamNameInputField.text = string.Empty;
					ProcessScaling(true, _register, callback);
				});
        }

        /// <summary>
        /// The sign-in fields keep the values copied during registration only for the first visit
        /// after OnSignInClicked set _justRegistered. The flag is then cleared, so later visits
        /// start empty.
        /// </summary>
        void ShowSignInPanel(Action callback)
        {
            ProcessScaling(false, _currentActiveObjects,
                () =>
                {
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
        /// Uses the panel recorded before SetPanel overwrites it: leaving Team moves the team panel
        /// off screen and shrinks the Next button, and any other panel moves the main panel off
        /// screen.
        /// </summary>
        void ClosePanels(Action callback)
        {
            var panelToHide = _currentPanel == ELoginPanel.Team ? _teamPanel : _mainPanel;
            _animator.MoveObjectOutOfScreen(panelToHide, cAnimationTime, 
                UiAnimationController.EMoveDirection.MoveLeft, callback);
            if (_currentPanel == ELoginPanel.Team)
                _animator.ScaleObject(_nextButton, cAnimationTime, false, true);
        }

        /// <summary>
        /// A null group means nothing is on screen, so the callback runs at once. This is how the
        /// first panel switch after a reset or hide skips the scale-out step.
        /// </summary>
        void ProcessScaling(bool show, GameObject[] objects, Action callback)
        {
            if (objects == null)
            {
                if (callback != null)
                    callback();
                return;
            }

            _animator.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, callback, objects);
            _currentActiveObjects = show ? objects : null;
        }

        /// <summary>
        /// Wraps long text at spaces before showing it. For "Email format is incorrect. Please
        /// enter correct email address" (61 chars), the running length reaches 40 after "enter",
        /// and 40 + 7 for "correct" exceeds 40, so a line break is put before "correct". Each word
        /// keeps its trailing space, and a word containing a newline resets the count.
        /// </summary>
        private void SetCustomNotification(string text)
        {
            var resultString = text;

            if (resultString.Length > cMaxLineLength)
            {
                var words = resultString.Split(' ');
                var lineLength = 0;
                resultString = string.Empty;

                for (var i = 0; i < words.Length; i++)
                {
                    if (lineLength + words[i].Length > cMaxLineLength)
                    {
                        resultString += Environment.NewLine;
                        lineLength = 0;
                    }

                    resultString += words[i] + ' ';

                    if (words[i].Contains("\n"))
                        lineLength = 0;
                    else
                        lineLength += words[i].Length + 1;
                }
            }

            // The current notification is faded out first, and the text is swapped only after
            // that, so the old notification never shows the new message.
            SetNotification(ELoginNotification.None, () =>
            {
                _customNotificationText.text = resultString;
                SetNotification(ELoginNotification.CustomError);
            });
        }
        #endregion

        #region notification control

        /// <summary>
        /// Also sets the resend button for each kind: CheckConfirmation shows it after a delay,
        /// EmailNotConfirmed shows it at once, and every other kind hides it. None goes to
        /// HideNotifications, passes the callback on and returns false, so SetNotification stops
        /// there.
        /// </summary>
        bool CanProceedToNotification(ELoginNotification notification, Action callback)
        {
            switch (notification)
            {
                default:
                    ShowResendButton(false, true); //Disable/Hide Button
                    return true;

                case ELoginNotification.None:
                    HideNotifications(callback);
                    ShowResendButton(false, true); //Disable/Hide Button
                    return false;

                case ELoginNotification.CheckConfirmation:
                    ShowResendButton(true, false); //Lock/Show Button
                    return true;

                case ELoginNotification.EmailNotConfirmed:
                    ShowResendButton(true, true); //Enable/Show Button
                    return true;
            }
        }

        /// <summary>
        /// The callback runs through the parent controller's ProcessCallback whether or not
        /// anything was visible, so callers never have to check whether a notification is showing.
        /// </summary>
        void HideNotifications(Action callback)
        {
            if (_currentNotification != null)
            {
                _animator.FadeUiElement(_currentNotification, cAnimationTime, 0, () =>
                {
                    if (_currentNotification != null)
                        _currentNotification.gameObject.SetActive(false);
                    _currentNotification = null;
                    _parentSubState.UserGameDataController.ProcessCallback(callback);
                });
            }
            else
            {
                _parentSubState.UserGameDataController.ProcessCallback(callback);
            }
        }

        /// <summary>
        /// Only one notification is visible at a time: with none showing, the new one fades in
        /// right away; otherwise the old one fades out first and the new one fades in from that
        /// fade's callback. A kind with no registered canvas throws NullReferenceException with
        /// cPanelMissing.
        /// </summary>
        void SetNotification(ELoginNotification notification, Action callback = null)
        {
            if (!CanProceedToNotification(notification, callback))
                return;

            CanvasGroup notificationCanvas = null;

            if (_notificationCanvases.ContainsKey(notification))
                notificationCanvas = _notificationCanvases[notification];

            if (notificationCanvas == null)
                throw new NullReferenceException(cPanelMissing);

            notificationCanvas.gameObject.SetActive(true);

            if (_currentNotification == null)
            {
                _animator.FadeUiElement(notificationCanvas, cAnimationTime, 1, callback);
                // Assigned right after the fade-in starts, so a later call during the fade sees
                // this notification as current and fades it out.
                _currentNotification = notificationCanvas;
                return;
            }

            _animator.FadeUiElement(_currentNotification, cAnimationTime, 0, () =>
            {
                if (_currentNotification != null)
                    _currentNotification.gameObject.SetActive(false);

                _currentNotification = notificationCanvas;
                notificationCanvas.gameObject.SetActive(true);
                _animator.FadeUiElement(notificationCanvas, cAnimationTime, 1, callback);
            });
        }

        #endregion

        #region login methods
        /// <summary>
        /// Email format is checked first and password length second, and only the first failure is
        /// shown. The text is read from the InputField on each MobileInputField's object.
        /// </summary>
        void ProcessSignIn()
        {
            var email = _emailSignInInput.GetComponent<InputField>().text;
            var password = _passwordSignInInput.GetComponent<InputField>().text;

            if (!_parentSubState.CheckEmailFormat(email))
            {
                SetCustomNotification(cEmailIncorrectFormat);
                return;
            }
            if (password.Length < cPasswordLimit)
            {
                SetCustomNotification(cShortPasswordText);
                return;
            }
            
            _parentSubState.ProcessSignInState(email, password, OnLoginSuccess, OnEmailLoginError);
        }

        /// <summary>
        /// Shared success path for email, Facebook and Google. It always removes the splash, the
        /// input lock, the exit button and the divider, then branches on status; a status not
        /// listed below does nothing more.
        /// </summary>
        private void OnLoginSuccess(ERegistrationStatus status)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.EnableInputLock(false, _inputLocker);
            _animator.ScaleObject(_exitButton, cAnimationTime, false);
            _animator.ScaleObject(_mainPanelLine, cAnimationTime, false);

            switch (status)
            {
                // A user still without a team sees the panels close, the registration success
                // panel play, and then the country panel.
                case ERegistrationStatus.TeamRegistrationRequired:
                    SetNotification(ELoginNotification.None);
                    SetPanel(ELoginPanel.None, () => 
                    { 
                        StartCoroutine(ShowRegistrationSuccessPanel(() => {SetPanel(ELoginPanel.Team);}));
                    });
                    break;

                case ERegistrationStatus.Logged:
                    SetPanel(ELoginPanel.None, () => { _parentSubState.ProcessLoginSuccess(); });
                    break;

                // The user exists but has not confirmed the email, so the notification with the
                // resend button shown right away is displayed and the current panel stays.
                case ERegistrationStatus.NotLogged:
                    SetNotification(ELoginNotification.EmailNotConfirmed);
                    break;
                
                case ERegistrationStatus.LoggedInPreviousPatch:
					SetPanel(ELoginPanel.None, () => { _parentSubState.ProcessLoginSuccess(); });
					break;     
			}
        }
        private void OnEmailLoginError(RequestErrorData data)
        {
            SetCustomNotification(
                string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription);
        }

        /// <summary>
        /// Validation order is user name, then email, then password, and only the first failure is
        /// shown.
        /// </summary>
        void ProcessSendRegistrationData()
        {
            var email = _emailInput.GetComponent<InputField>().text;
            var password = _passwordInput.GetComponent<InputField>().text;
            var userName = _userNameInput.GetComponent<InputField>().text;

            if (!_parentSubState.CheckUserName(userName))
            {
                SetCustomNotification(cUserNameIncorrectFormat);
                return;
            }
            if (!_parentSubState.CheckEmailFormat(email))
            {
                SetCustomNotification(cEmailIncorrectFormat);
                return;
            }
            if (password.Length < cPasswordLimit)
            {
                SetCustomNotification(cShortPasswordText);
                return;
            }

            _parentSubState.ProcessRegisterState(email, password, userName, OnEmailRegistrationSuccess, OnRegistrationError);
        }

        /// <summary>
        /// After sign-up the sign-in panel opens and then the check-your-email notice appears, with
        /// the resend button shown only after the delay.
        /// </summary>
        private void OnEmailRegistrationSuccess()
        {
            SetPanel(ELoginPanel.SignIn, () => { SetNotification(ELoginNotification.CheckConfirmation); });
            ShowResendButton(true, false);
        }

        /// <summary>
        /// With immediately false the button is activated but left at its current scale, and
        /// ProcessResendButtonActivation scales it in after cResendButtonTimeOut seconds. Hiding
        /// does nothing unless the button is active; otherwise it scales out, deactivates once the
        /// scale-out ends, and stops any pending delayed show.
        /// </summary>
        private void ShowResendButton(bool show, bool immediately = true)
        {
            if (show)
            {
                _resendButton.gameObject.SetActive(true);
                if (immediately)
                    _parentSubState.UiAnimationControllerV2.ScaleObject
                        (_resendButton.gameObject, cAnimationTime, true, true);
                else
                    StartCoroutine(cResendButtonCoroutine);
            }
            else if (_resendButton.gameObject.activeSelf)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(
                    _resendButton.gameObject, cAnimationTime, false, false,
                    () => {_resendButton.gameObject.SetActive(false);});
                StopCoroutine(cResendButtonCoroutine);
            }
        }

        /// <summary>
        /// Started by coroutine reference, not by name, so the
        /// StopCoroutine(cResendButtonCoroutine) calls do not cancel it.
        /// </summary>
        IEnumerator ProcessResendButtonLock()
        {
            _resendButton.interactable = false;
            yield return new WaitForSeconds(cResendButtonTimeOut);
            _resendButton.interactable = true;
        }

        IEnumerator ProcessResendButtonActivation()
        {
            yield return new WaitForSeconds(cResendButtonTimeOut);
            _parentSubState.UiAnimationControllerV2.ScaleObject(
                    _resendButton.gameObject, cAnimationTime, true, true);
        }

        /// <summary>
        /// Unlike the sign-in and team error handlers, this one also releases the input lock,
        /// because the Facebook path locks input before the request.
        /// </summary>
        private void OnRegistrationError(RequestErrorData error)
        {
            _parentSubState.EnableInputLock(false, _inputLocker);

            SetCustomNotification(string.IsNullOrEmpty(error.ErrorDescription) ? error.ErrorMessage : error.ErrorDescription);
        }

        /// <summary>
        /// The Facebook result is not checked here; the parent state finishes the login and reports
        /// through OnLoginSuccess or OnRegistrationError.
        /// </summary>
        private void ProcessFacebookLogin(ILoginResult result)
        {
            _parentSubState.FbLoginCallback(OnLoginSuccess, OnRegistrationError);
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Skips kinds that are already registered, so calling it again after a re-enable has no
        /// effect and Dictionary.Add does not throw.
        /// </summary>
        private void AddNotificationCanvases(ELoginNotification loginNotification, CanvasGroup canvasGroup)
        {
            if (!_notificationCanvases.ContainsKey(loginNotification))
            {
                _notificationCanvases.Add(loginNotification, canvasGroup);
            }
        }

        private void OnFacebookLoginError()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.EnableInputLock(false, _inputLocker);
        }
        #endregion
    }
}
