/*
 * Runs the settings screen. On enable it loads saved application settings into the sliders and
 * toggles, plays the opening animation and asks the server for the user's notification options.
 * Slider and toggle handlers apply sound, music and notification changes live. Leaving through the
 * back button or FinishScene writes every value back to ApplicationSettings, plays the closing
 * animation and sends any changed notification options to the server. The screen also handles a
 * feedback panel, rate-limited by a stored next-allowed time, and logout from the game, Facebook
 * and Google Play Games, while a full-screen fading panel blocks input during animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;
using GooglePlayGames;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SettingsBehaviour : CricketSceneBehaviour
    {
        #region Constants

        /// <summary>
        /// Slider values above this count as enabled: 0.0005 gives disabled, 0.002 gives enabled.
        /// </summary>
        private const float cFloatMinPrecision = 0.001f;
        private const float cAnimationDelay = 0.025f;
        private const float cAnimationTime = 0.1f;
        private const float cFeedbackFadePanelAmount = 0.7f;
        /// <summary>
        /// Minutes added to UtcNow after a successful feedback send to get the next allowed time.
        /// </summary>
        private const int cNextFeedbackTime = 5;
        private const string cUserIdFormat = "User ID: {0}";
        /// <summary>
        /// Shows the typed length against 240; for example, 37 characters gives "37/240".
        /// </summary>
        private const string cCharacterLimitFormat = "{0:0}/240";
        private const string cFeedbackLockTextFormat = "You can't Send the Feedback message,\nbecause you have already sent it.\nWait {0}:{1:00} to send new feedback message.";

        #endregion

        #region Inspector

        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _settingsPanel;

        [SerializeField]
        private GameObject _soundSliderGameObject;

        [SerializeField]
        private GameObject _musicSliderGameObject;

        [SerializeField]
        private ExtendedSlider _soundSlider;

        [SerializeField]
        private ExtendedSlider _musicSlider;

        [SerializeField]
        private Toggle _graphicsLowToggle;

        [SerializeField]
        private Toggle _graphicsMiddleToggle;

        [SerializeField]
        private Toggle _graphicsHighToggle;

        [SerializeField]
        private Toggle _notificationToggle;

        [SerializeField]
        private Toggle _matchResultToggle;

        [SerializeField]
        private Text _notificationSwitchText;

        [SerializeField]
        private Button _logoutButton;

        [SerializeField]
        private Text _logoutText;

        [SerializeField]
        private Button _goButton;

        [SerializeField]
        private GameObject _soundLabel;

        [SerializeField]
        private GameObject _musicLabel;

        [SerializeField]
        private GameObject _graphicsLabel;

        [SerializeField]
        private GameObject _notificationLabel;

        [SerializeField]
        private GameObject _tutorialLabel;

        [SerializeField]
        private Image _logoutIconImage;

        [SerializeField]
        private Text _userIdText;

        [SerializeField]
        private GameObject _feedbackButton;

        [SerializeField]
        private GameObject _feedbackPanel;

        [SerializeField]
        private MobileInputField _feedbackText;

        [SerializeField]
        private Text _feedbackCharLimitText;

        [SerializeField]
        private GameObject _feedbackLockedPanel;

        [SerializeField]
        private Text _feedbackLockText;

        [SerializeField]
        private GameObject _feedbackFadePanel;

        [SerializeField]
        private Text _feedbackuserIdText;

        [SerializeField]
        private Sprite[] _logoutButtonSprites;

        [SerializeField]
        private Sprite[] _logoutIconSprites;


        #endregion

        #region Variables

        private SettingsState _parentSubState;
        private int _currentGraphicLevel;
        /// <summary>
        /// Objects scaled in and out as one group by ShowSceneObjects; rebuilt on every ResetScene.
        /// </summary>
        private List<GameObject> _scalingObjects;
        /// <summary>
        /// Notification states as last loaded, compared in SaveUserOptions so the server receives
        /// only changes.
        /// </summary>
        private bool _initialPushNotificationStatus;
        private bool _initialMatchResultStatus;
        /// <summary>
        /// Becomes true only when the server's user options arrive; until then SaveUserOptions
        /// sends nothing, so a back click before the reply changes no server options.
        /// </summary>
        private bool _isUserOptionsUpdated;

        #endregion

        #region Methods

        /// <summary>
        /// Called when [scene enabled].
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<SettingsState>();

            _parentSubState.ApplicationSettings.LoadSettings();

            ResetScene();
            StartScene();
            // The initial statuses are captured after ResetScene has set the toggles from local
            // settings; OnUserOptionsUpdated may later replace both with the server's values.
            _initialPushNotificationStatus = _notificationToggle.isOn;
            _initialMatchResultStatus = _matchResultToggle.isOn;

            // Request User Options
            _isUserOptionsUpdated = false;
            // The reply arrives through the callback. A failure goes to the parent state's
            // OnRequestFailed and leaves _isUserOptionsUpdated false.
            _parentSubState.UserGameDataController.Authentication.GetUserOptions(OnUserOptionsUpdated,
                _parentSubState.OnRequestFailed
                );
        }

        /// <summary>
        /// Finishes the scene.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public override void FinishScene(Action callback)
        {
            base.FinishScene(callback);
            // FinishScene saves the settings the same way the back button does, then runs the
            // given callback after the hide animation.
            ProcessBackButtonClick(callback);
        }

        /// <summary>
        /// On Feedback Button Click
        /// </summary>
        public void OnFeedbackButtonClick()
        {
            _parentSubState.UiAnimationControllerBase.FadeObject(_feedbackFadePanel.gameObject, cAnimationTime, cFeedbackFadePanelAmount);
            EnableInputLock(true);

            string nextFeedbackTimeText;
            // A missing or unparsable value leaves nextFeedbackTime at DateTime.MinValue from
            // TryParseExact, so feedback is unlocked.
            _parentSubState.UserSettings.GetValue("nextFeedbackTime", out nextFeedbackTimeText);

            DateTime nextFeedbackTime;
            DateTime.TryParseExact(nextFeedbackTimeText, "dd.MM.yyyy HH:mm:ss", new DateTimeFormatInfo(), DateTimeStyles.None, out nextFeedbackTime);

            // Feedback are locked
            if (DateTime.UtcNow < nextFeedbackTime)
            {
                // Only the Minutes and Seconds parts are shown; with 3 minutes 7 seconds left, the
                // text reads 3:07.
                TimeSpan feedbackLockCounter = nextFeedbackTime - DateTime.UtcNow;

                _feedbackLockText.text = string.Format(cFeedbackLockTextFormat, feedbackLockCounter.Minutes, feedbackLockCounter.Seconds);
                _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackLockedPanel, cAnimationTime, true, true);
                // Moved to the end of the sibling order so it draws above the fade panel and the
                // other children.
                _feedbackLockedPanel.transform.SetAsLastSibling();
            }
            else
            {
                _feedbackuserIdText.text = Convert.ToString(_parentSubState.UserGameDataController.UserInfo.BaseInfo.UserId);
                _feedbackText.text = string.Empty;
                // The panel opens with empty text and the counter at 0/240.
                _feedbackCharLimitText.text = string.Format(cCharacterLimitFormat, 0);
                _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackPanel, cAnimationTime, true, true);
                _feedbackPanel.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// On Feedback Test Was Changed
        /// </summary>
        public void OnFeedbackTextChanged(string text)
        {
            _feedbackCharLimitText.text = string.Format(cCharacterLimitFormat, text.Length);
        }

        private void Update()
        {
            // Refreshes the counter from the field every frame, so it stays current even when no
            // change event fires.
            OnFeedbackTextChanged(_feedbackText.text);
        }

        /// <summary>
        /// On Feedback Locked Ok Button Click
        /// </summary>
        public void OnFeedbackLockedOkClick()
        {
            _parentSubState.UiAnimationControllerBase.FadeObject(_feedbackFadePanel.gameObject, cAnimationTime, 0);
            EnableInputLock(false);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackLockedPanel, cAnimationTime, false, true);
        }

        /// <summary>
        /// On Send Feedback Button
        /// </summary>
        public void OnSendFeedbackClicked()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            _parentSubState.UserGameDataController.Mail.SendFeedback(_feedbackText.text,
                (feedback) =>
                    {
                        _parentSubState.SplashScreen.HideSceneSplashScreen();
                        EnableInputLock(false);
                        _parentSubState.UiAnimationControllerBase.FadeObject(_feedbackFadePanel.gameObject, cAnimationTime, 0);
                        _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackPanel, cAnimationTime, false, true);

                        // The lock runs until now plus cNextFeedbackTime minutes; for example, a
                        // send at 10:00:00 UTC locks until 10:05:00. It is written in the same
                        // format string that OnFeedbackButtonClick parses.
                        var newFeedbackTime = DateTime.UtcNow + TimeSpan.FromMinutes(cNextFeedbackTime);
                        _parentSubState.UserSettings.SetValue("nextFeedbackTime", newFeedbackTime.ToString("dd.MM.yyyy HH:mm:ss"));
                    },
                (data) =>
                    {
                        // On failure the feedback panel is not closed and its text is kept; only
                        // the input lock and the splash are removed before the message box.
                        EnableInputLock(false);
                        _parentSubState.SplashScreen.HideSceneSplashScreen();
                        _parentSubState.AppTools.MessageBox(data.ErrorDescription);
                    }
                );
        }

        /// <summary>
        /// On Feedback Back Button
        /// </summary>
        public void OnFeedbackBackClicked()
        {
            _parentSubState.UiAnimationControllerBase.FadeObject(_feedbackFadePanel.gameObject, cAnimationTime, 0);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackPanel, cAnimationTime, false, true);
            EnableInputLock(false);
        }

        /// <summary>
        /// Called when go button clicked
        /// </summary>
        public void OnGoButtonClick()
        {
            _parentSubState.ProcessResetTutorialClicked();
        }

        /// <summary>
        /// Called when [sound level changed].
        /// </summary>
        /// <param name="value">The value.</param>
        public void OnSoundLevelChanged(float value)
        {
            // Uses the slider's current value rather than the parameter, and passes it to both the
            // sound controller and the audio source.
            _parentSubState.SoundController.SetSoundVolume(_soundSlider.value);
            _parentSubState.AudioManager.SoundSource.volume = _soundSlider.value;
            _parentSubState.ApplicationSettings.IsSoundsEnabled = _soundSlider.value > cFloatMinPrecision;
        }

        /// <summary>
        /// Called when [music level changed].
        /// </summary>
        /// <param name="value">The value.</param>
        public void OnMusicLevelChanged(float value)
        {
            _parentSubState.AudioManager.MusicVolume = _musicSlider.value;
            _parentSubState.ApplicationSettings.IsMusicEnabled = _musicSlider.value > cFloatMinPrecision;

            // Music playback is restarted whenever it is stopped and the level changes.
            if (!_parentSubState.AudioManager.MusicSource.isPlaying)
            {
                _parentSubState.AudioManager.MusicSource.Play();
            }
        }

        /// <summary>
        /// Called when [graphics level changed].
        /// </summary>
        /// <param name="level">The level.</param>
        public void OnGraphicsLevelChanged(int level)
        {
            // The click sound plays even when the level is unchanged.
            _parentSubState.SoundController.PlayButtonClickSound();
            if (level == _currentGraphicLevel)
            {
                return;
            }

            QualitySettings.SetQualityLevel(_currentGraphicLevel);

            // The chosen level is applied through QualitySettings again, and saved, in
            // ProcessBackButtonClick.
            _currentGraphicLevel = level;
        }

        /// <summary>
        /// Sets the notification state.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public void OnNotificationChanged(bool state)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Only the label changes here; the toggle's value is saved when the screen is left.
            _notificationSwitchText.text = state ? "ON" : "OFF";
        }

        /// <summary>
        /// Sets the match result state.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        public void OnMatchResultStateChanged(bool state)
        {
            // Only plays a sound; the toggle state is read when the screen is left.
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Called when [logout clicked].
        /// </summary>
        public void OnLogoutClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Cleared before the logout, which resets the user data at once.
            _parentSubState.UserGameDataController.UserInfo.ProfileUserInfo = null;

            // The scene ends and the parent's logout switch runs only on success. On failure the
            // error description is shown, or the error message if the description is empty.
            _parentSubState.UserGameDataController.Authentication.Logout((data) =>
            {
                EndScene(() => _parentSubState.ProcessLogoutClick());
            },
            (data) =>
            {
                _parentSubState.AppTools.MessageBox(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription, "Logout failed!");
            });

            // Facebook sign-out runs right after the logout request is sent, without waiting for
            // its result. If the SDK is not initialized, it is initialized first and the logout
            // happens in the Init callback.
            if (!FB.IsInitialized)
            {
                FB.Init(() =>
                {
                    if (FB.IsLoggedIn)
                    {
                        FB.LogOut();
                    }
                });
            }
            else if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            // Activate makes PlayGamesPlatform the active social platform before authentication is
            // checked.
            PlayGamesPlatform.Activate();
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                PlayGamesPlatform.Instance.SignOut();
            }
        }

        /// <summary>
        /// Called when back button clicked
        /// </summary>
        public void OnBackButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            ProcessBackButtonClick(() => _parentSubState.ProcessBackClick());
        }

        private IEnumerator ChangeGraphicsAfterDelay()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            QualitySettings.SetQualityLevel(_currentGraphicLevel);
        }

        private void ProcessBackButtonClick(Action callback)
        {
            // Every saved value comes from the controls: sound and music from the sliders, the
            // graphic level from _currentGraphicLevel.
            _parentSubState.ApplicationSettings.SoundVolume = _soundSlider.value;
            _parentSubState.ApplicationSettings.MusicVolume = _musicSlider.value;
            _parentSubState.ApplicationSettings.IsNotificationEnabled = _notificationToggle.isOn;
            // The match-result toggle is stored negated, and ResetScene negates it again on load,
            // so a save and reload keep the toggle as it was.
            _parentSubState.ApplicationSettings.IsMatchResultNotificationEnabled = !_matchResultToggle.isOn;
            _parentSubState.ApplicationSettings.CurrentGraphicLevel = (EGraphicLevel)_currentGraphicLevel;
            _parentSubState.ApplicationSettings.SaveSettings();

            _parentSubState.SoundController.SetSoundVolume(_soundSlider.value);

            QualitySettings.SetQualityLevel(_currentGraphicLevel);

            // EndScene starts the hide animation with the callback. SaveUserOptions runs right
            // after, while the toggles still hold their values.
            EndScene(callback);

            SaveUserOptions();
        }

        private void ResetScene()
        {
            _parentSubState.ApplicationSettings.LoadSettings();

            // The three graphics toggles are detached from their ToggleGroup while they are set
            // one by one, so the group does not switch any of them meanwhile; they are then
            // reattached.
            ToggleGroup tg = _graphicsLowToggle.group;
            _graphicsLowToggle.group = null;
            _graphicsMiddleToggle.group = null;
            _graphicsHighToggle.group = null;
            _graphicsLowToggle.isOn = _parentSubState.ApplicationSettings.CurrentGraphicLevel == EGraphicLevel.Low;
            _graphicsMiddleToggle.isOn = _parentSubState.ApplicationSettings.CurrentGraphicLevel == EGraphicLevel.Middle;
            _graphicsHighToggle.isOn = _parentSubState.ApplicationSettings.CurrentGraphicLevel == EGraphicLevel.High;
            _graphicsLowToggle.group = tg;
            _graphicsMiddleToggle.group = tg;
            _graphicsHighToggle.group = tg;

            _musicSlider.value = _parentSubState.ApplicationSettings.MusicVolume;
            _soundSlider.value = _parentSubState.ApplicationSettings.SoundVolume;
            _matchResultToggle.isOn = !_parentSubState.ApplicationSettings.IsMatchResultNotificationEnabled;
            _notificationToggle.isOn = _parentSubState.ApplicationSettings.IsNotificationEnabled;
            _notificationSwitchText.text = _parentSubState.ApplicationSettings.IsNotificationEnabled ? "ON" : "OFF";

            // Cast to int and later passed directly to QualitySettings.SetQualityLevel as the
            // level index.
            _currentGraphicLevel = (int)_parentSubState.ApplicationSettings.CurrentGraphicLevel;

            _scalingObjects = new List<GameObject>(new[]
            {
                _graphicsLowToggle.gameObject,
                _graphicsMiddleToggle.gameObject,
                _graphicsHighToggle.gameObject,
                _notificationLabel,
                _notificationToggle.gameObject,
                _tutorialLabel,
                _goButton.gameObject,
                _matchResultToggle.gameObject,
                _logoutButton.gameObject,
                _userIdText.gameObject
            });

            // With no SettingsData, every object keeps its default and the whole list is animated.
            // Otherwise a hidden login button is removed from the group, and disabled buttons are
            // greyed out.
            if (_parentSubState.Data != null)
            {
                if (!_parentSubState.Data.ShowLoginButton)
                {
                    _scalingObjects.Remove(_logoutButton.gameObject);
                }
                _logoutButton.interactable = !_parentSubState.Data.DisableLoginButton;
                _logoutText.color = _parentSubState.Data.DisableLoginButton ? Color.grey : Color.white;

                _goButton.interactable = !_parentSubState.Data.HideReplayTutorialButton;
                _goButton.GetComponentInChildren<Text>().color = _parentSubState.Data.HideReplayTutorialButton ? Color.grey : Color.white;
            }

            _logoutButton.gameObject.SetActive(false);

            // The feedback button shows unless SettingsData asks to hide it.
            _feedbackButton.gameObject.SetActive(_parentSubState.Data == null || !_parentSubState.Data.HideFeedbackButton);

            // The user ID text keeps its previous content when there is no user info.
            if (_parentSubState.UserGameDataController.UserInfo != null)
            {
                _userIdText.text = string.Format(cUserIdFormat, _parentSubState.UserGameDataController.UserInfo.BaseInfo.UserId);
            }
        }

        private void StartScene()
        {
            // Input stays locked until the opening animation's callback runs.
            EnableInputLock(true);

            ShowSceneObjects(true, () =>
            {
                EnableInputLock(false);
            });

            AppRoot.LogScreen("Setting screen");
        }

        private void EndScene(Action callback = null)
        {
            EnableInputLock(true);

            // Input remains locked after hiding; the callback decides what follows.
            ShowSceneObjects(false, callback);
        }

        /// <summary>
        /// The order is reversed between directions. Showing scales the settings panel in and then
        /// the object group; hiding scales the group out first and the panel last. The callback
        /// runs after the final animation, and the feedback button scales separately without gating
        /// it.
        /// </summary>
        private void ShowSceneObjects(bool show, Action callback = null)
        {
            _parentSubState.UiAnimationControllerBase.ScaleObject(_feedbackButton, cAnimationTime, show);

            Action<Action> objectScaling = (objectCallback) => _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, false, objectCallback, _scalingObjects.ToArray());

            if (show)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(_settingsPanel, cAnimationTime, true, true, () =>
                {
                    objectScaling(callback);
                });
            }
            else
            {
                objectScaling(() =>
                {
                    _parentSubState.UiAnimationControllerV2.ScaleObject(_settingsPanel, cAnimationTime, false, true, callback);
                });
            }
        }

        private void EnableInputLock(bool enable)
        {
            // When active at the end of the sibling order, the fading panel covers the other UI;
            // disabling also moves it to the front of the order.
            _fadingPanel.SetActive(enable);
            if (enable)
                _fadingPanel.transform.SetAsLastSibling();
            else
                _fadingPanel.transform.SetAsFirstSibling();
        }

        private void OnUserOptionsUpdated(ServerApiData.GetUserOptions getUserOptions)
        {
            // The server sends disable flags, so each toggle and each initial status is set to
            // their negation.
            _notificationToggle.isOn = !getUserOptions.DisablePushNotifications;
            _matchResultToggle.isOn = !getUserOptions.DisableMatchResultNotifications;
            _initialPushNotificationStatus = !getUserOptions.DisablePushNotifications;
            _initialMatchResultStatus = !getUserOptions.DisableMatchResultNotifications;

            _isUserOptionsUpdated = true;
        }

        private void SaveUserOptions()
        {
            if (!_isUserOptionsUpdated)
            {
                return;
            }

            // Sent only if at least one toggle differs from its initial status. Both values go as
            // disable flags; for example, turning notifications off sends true for push.
            if (_notificationToggle.isOn != _initialPushNotificationStatus || _matchResultToggle.isOn != _initialMatchResultStatus)
            {
                _parentSubState.UserGameDataController.Authentication.SetUserOptions(
                    !_notificationToggle.isOn,
                    !_matchResultToggle.isOn
                );
            }
        }

        #endregion
    }
}
