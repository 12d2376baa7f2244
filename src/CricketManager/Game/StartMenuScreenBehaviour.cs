/*
 * Start menu screen UI. When the scene is enabled, it fetches its parent substate, collects the
 * menu buttons and their icons, loads saved settings into the controls, schedules reminder
 * notifications and asks the web socket connection to refresh its token. Settings hides the menu
 * and shows the settings panel, and Back reverses that, then saves the settings and applies the
 * quality level. Logout signs out of the game server, and also out of Facebook and Google Play
 * Games. An input locker object is raised over the UI while animations run and lowered when they
 * finish.
 */
using System;
using PrineFen.Foundation;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Facebook.Unity;
using GooglePlayGames;

namespace CricketManager.Game
{
    public class StartMenuScreenBehaviour : CricketSceneBehaviour
    {
        #region Fields

        private const string cMessageTitle = "Cricket Manager";
        private const string cGreetingMessageFormat = "Welcome to Cricket Manager! Your team is waiting for you!";
        private const string cWaitMessageDay = "The players are waiting for your instructions!";
        private const string cWaitMessageThreeDays = "The championship goes. Your team needs you!";
        private const string cWaitMessageWeek = "Your team needs such a leader as you!";

        private const float cAnimationTime = 0.2f;
        private const float cAnimationDelay = 0.04f;
        private const float cCenterPosition = 0.5f;
        /// <summary>
        /// The graphic level is added to this offset to get the QualitySettings index, so level 0
        /// selects quality 6 and level 2 selects 8.
        /// </summary>
        private const int cIOsGraphicStartIndex = 6;

        [SerializeField]
        private GameObject _inputLocker;

        [SerializeField]
        private GameObject _startButton;
        [SerializeField]
        private GameObject _settingsButton;
        [SerializeField]
        private GameObject _logoutButton;
        [SerializeField]
        private GameObject _exitButton;


        [SerializeField]
        private GameObject _backButton;

        [SerializeField]
        private GameObject _topImage;
        [SerializeField]
        private GameObject _settingsPanel;

        [SerializeField]
        private GameObject _startIcon;
        [SerializeField]
        private GameObject _settingsIcon;
        [SerializeField]
        private GameObject _logoutIcon;
        [SerializeField]
        private GameObject _exitIcon;

        [Header("Settings")]
        [SerializeField]
        private Toggle _notificationToggle;
        [SerializeField]
        private Text _notificationText;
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
        private GameObject _soundLabel;
        [SerializeField]
        private GameObject _musicLabel;
        [SerializeField]
        private GameObject _graphicsLabel;
        [SerializeField]
        private GameObject _notificationLabel;
        [SerializeField]
        private GameObject _betaImageGameObject;

        /// <summary>
        /// Delays for the three reminder notifications scheduled in RegisterNotifications.
        /// </summary>
        private readonly TimeSpan _waitTimeDay = new TimeSpan(1, 0, 0, 0);
        private readonly TimeSpan _waitTimeThreeDays = new TimeSpan(3, 0, 0, 0);
        private readonly TimeSpan _waitTimeWeek = new TimeSpan(7, 0, 0, 0);



        private StartMenuScreenState _parentSubState;

        /// <summary>
        /// Built in OnSceneEnabled, with buttons and icons in matching order. ShowMenuButtons
        /// animates these arrays as groups.
        /// </summary>
        private GameObject[] _menuButtons;
        private GameObject[] _buttonIcons;
        /// <summary>
        /// Index of the selected graphic level. It is loaded from settings, changed by
        /// OnGraphicsLevelChanged and saved in OnBackClicked.
        /// </summary>
        private int _currentGraphicLevel;

        #endregion

        #region State Implementation

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            // The parent substate must be fetched before SceneLoadingWaiter runs, because that
            // coroutine reads settings through it and executes at once up to its yield break.
            _parentSubState = GetParentState<StartMenuScreenState>();
            _menuButtons = new GameObject[] { _startButton, _settingsButton, _logoutButton, _exitButton };
            _buttonIcons = new GameObject[] { _startIcon, _settingsIcon, _logoutIcon, _exitIcon };
            StartCoroutine(SceneLoadingWaiter());

            _parentSubState.WebSocketConnection.RefreshToken(null);
        }

        public void OnBackClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Input stays locked until the settings panel has closed and the menu buttons have
            // finished scaling back in.
            EnableInputLock(true);
            ShowSettingsPanel(false, () =>
            {
                ShowMenuButtons(true, () =>
                {
                    EnableInputLock(false);
                });
            });
            // The saving runs right away, without waiting for the animations. Values come from the
            // controls, so any slider or toggle change made on the panel is saved here.
            _parentSubState.ApplicationSettings.SoundVolume = _soundSlider.value;
            _parentSubState.ApplicationSettings.MusicVolume = _musicSlider.value;
            _parentSubState.ApplicationSettings.IsNotificationEnabled = _notificationToggle.isOn;
            _parentSubState.ApplicationSettings.CurrentGraphicLevel = (EGraphicLevel)_currentGraphicLevel;
            _parentSubState.ApplicationSettings.SaveSettings();
            // The selected level is reapplied here even though OnGraphicsLevelChanged already set
            // it.
            QualitySettings.SetQualityLevel(cIOsGraphicStartIndex + _currentGraphicLevel);
        }

        public void OnStartClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();


            _parentSubState.ProcessStartClick(null);
        }

        public void OnLogoutClicked()
        {
            EnableInputLock(true);
            _parentSubState.SoundController.PlayButtonClickSound();
            // On success, the scene ends and the parent state handles the logout before input
            // unlocks. On failure, a message box shows ErrorDescription when it is non-empty,
            // otherwise ErrorMessage.
            _parentSubState.UserGameDataController.Authentication.Logout((data) =>
            {
                EndScene(() =>
                {
                    _parentSubState.ProcessLogoutClick();
                    EnableInputLock(false);
                });
            }, (data) =>
            {
                _parentSubState.AppTools.MessageBox(string.IsNullOrEmpty(data.ErrorDescription) ? data.ErrorMessage : data.ErrorDescription, "Logout failed!");
                EnableInputLock(false);
            });


            // The Facebook and Play Games sign-outs run right after the server logout is started,
            // without waiting for its result. If the SDK is not yet initialized, the logout
            // happens inside the Init callback.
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
            else
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }


            // The platform is activated before Instance is queried for authentication.
            PlayGamesPlatform.Activate();
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                PlayGamesPlatform.Instance.SignOut();
            }

        }

        public void OnSettingsClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // The reverse of OnBackClicked: the menu hides first, then the panel shows, and input
            // unlocks only after both finish.
            EnableInputLock(true);
            ShowMenuButtons(false, () =>
            {
                ShowSettingsPanel(true, () =>
                {
                    EnableInputLock(false);
                });
            });
        }
        public void OnExit()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.PopupController.ShowMessageBox(ENotificationType.ExitPopup, _parentSubState.ExitButtonNotificationHandler);
        }

        public void OnNotificationClick()
        {
            // Only the label and the click sound change here. The setting itself is written in
            // OnBackClicked.
            _notificationText.text = _notificationToggle.isOn ? "ON" : "OFF";

            // The sound plays only when the toggle differs from the saved setting, so switching
            // back to the saved value is silent.
            if (_parentSubState.ApplicationSettings.IsNotificationEnabled != _notificationToggle.isOn)
            {
                _parentSubState.SoundController.PlayButtonClickSound();
            }
        }

        public void OnSoundSliderValueChanged()
        {
            _parentSubState.SoundController.SetSoundVolume(_soundSlider.value);
            _parentSubState.AudioManager.SoundSource.volume = _soundSlider.value;
            // The sounds-enabled flag follows the volume: a slider value of 0 makes it false, and
            // any value above 0 makes it true.
            _parentSubState.ApplicationSettings.IsSoundsEnabled = _parentSubState.AudioManager.SoundSource.volume > 0;
        }

        public void OnMusicSliderValueChanged()
        {
            _parentSubState.AudioManager.MusicVolume = _musicSlider.value;
            _parentSubState.ApplicationSettings.IsMusicEnabled = _parentSubState.AudioManager.MusicVolume > 0;

            // Music is started if it is not playing, even when the new volume is 0.
            if (!_parentSubState.AudioManager.MusicSource.isPlaying)
            {
                _parentSubState.AudioManager.MusicSource.Play();
            }
        }

        public void OnGraphicsLevelChanged(int level)
        {
            // The click sound plays even when the same level is chosen again. The level is not
            // range-checked before it is added to the quality offset.
            _parentSubState.SoundController.PlayButtonClickSound();
            if (level == _currentGraphicLevel)
            {
                return;
            }

            _currentGraphicLevel = level;
            QualitySettings.SetQualityLevel(cIOsGraphicStartIndex + _currentGraphicLevel);
        }
        #endregion

        #region Menu End

        /// <summary>
        /// Invokes the callback synchronously. No end animation runs first.
        /// </summary>
        public void EndScene(Action callback = null)
        {
            ProcessCallback(callback);
        }

        private static void ProcessCallback(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        #endregion

        #region Private

        private void RegisterNotifications()
        {
            // All pending notifications are cancelled first, so scheduling again does not add to
            // earlier ones. With notifications disabled, nothing stays scheduled.
            NotificationController.CancelAllNotifications();

            if (!_parentSubState.ApplicationSettings.IsNotificationEnabled)
            {
                return;
            }

            // Three reminders are scheduled, with fixed ids 1 to 3, after one, three and seven
            // days.
            NotificationController.SendNotification(1, _waitTimeDay, cMessageTitle, cWaitMessageDay);
            NotificationController.SendNotification(2, _waitTimeThreeDays, cMessageTitle, cWaitMessageThreeDays);
            NotificationController.SendNotification(3, _waitTimeWeek, cMessageTitle, cWaitMessageWeek);
        }

        /// <summary>
        /// Showing scales the buttons in and then fades the icons to full alpha. Hiding fades the
        /// icons out and then scales the buttons. The callback runs after the second step.
        /// </summary>
        private void ShowMenuButtons(bool show, Action callback)
        {

            float alpha = show ? 1f : 0f;
            float targetScaleFactor = show ? 1f : 2f;

            Action<Action> scaleButtons = action =>
            {
                _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, true, action, _menuButtons);
            };
            Action<Action> fadeIcons = action =>
            {
                _parentSubState.UiAnimationControllerV2.FadeObjectGroup(cAnimationTime, cAnimationDelay, alpha, action, _buttonIcons);
            };
            // The top image moves at the same time and is not waited on. Its scale factor is 1
            // when the menu is shown and 2 when it is hidden.
            _parentSubState.UiAnimationControllerBase.MoveObject(_topImage, cAnimationTime, cCenterPosition, targetScaleFactor);

            if (show)
            {
                scaleButtons(() =>
                {
                    fadeIcons(callback);
                });
            }
            else
            {
                fadeIcons(() =>
                {
                    scaleButtons(callback);
                });
            }
        }

        /// <summary>
        /// There is no yield before the work, so the whole body runs synchronously on
        /// StartCoroutine.
        /// </summary>
        private IEnumerator SceneLoadingWaiter()
        {
            _parentSubState.ApplicationSettings.LoadSettings();
            _currentGraphicLevel = (int)_parentSubState.ApplicationSettings.CurrentGraphicLevel;
            _soundSlider.value = _parentSubState.ApplicationSettings.SoundVolume;
            _musicSlider.value = _parentSubState.ApplicationSettings.MusicVolume;
            _notificationToggle.isOn = _parentSubState.ApplicationSettings.IsNotificationEnabled;

            RegisterNotifications();

            yield break;
        }

        private void ResetScene(Action callback = null)
        {
            // Places the top image with scale factor 2, the same factor ShowMenuButtons uses when
            // the buttons are hidden.
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_topImage, cCenterPosition, 2f);
            ProcessCallback(callback);
        }

        private void EnableInputLock(bool enable)
        {
            // Without a locker assigned, locking is a no-op and input stays open.
            if (_inputLocker == null)
            {
                return;
            }

            _inputLocker.SetActive(enable);
            if (enable)
            {
                // As the last sibling, the locker is drawn above the other UI and receives input
                // first. Moving it to first sibling puts it back underneath.
                _inputLocker.transform.SetAsLastSibling();
            }
            else
            {
                _inputLocker.transform.SetAsFirstSibling();
            }
        }

        private void ShowSettingsPanel(bool show, Action callback)
        {
            // Showing opens the panel before its controls. Hiding removes the controls before
            // closing the panel. Show uses the V2 animator and hide uses the base animator.
            if (show)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(_settingsPanel, cAnimationTime, true, false, () =>
                {
                    ScaleSettingsButtons(true, callback);
                });
            }
            else
            {
                ScaleSettingsButtons(false, () =>
                {
                    _parentSubState.UiAnimationControllerBase.ScaleObject(_settingsPanel, cAnimationTime, false, false, callback);
                });
            }
        }

        private void ScaleSettingsButtons(bool show, Action callback)
        {
            // These eleven controls are passed to ScaleObjectGroup in this order. The back button
            // is the last of them.
            GameObject[] gameObjects = new GameObject[]
            {
          _soundLabel,_soundSliderGameObject, _musicLabel, _musicSliderGameObject,_graphicsLabel, _graphicsLowToggle.gameObject, _graphicsMiddleToggle.gameObject,_graphicsHighToggle.gameObject, _notificationLabel, _notificationToggle.gameObject, _backButton.gameObject
            };
            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, true, callback, gameObjects);
        }


        #endregion
    }
}
