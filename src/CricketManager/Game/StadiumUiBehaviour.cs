/*
 * Drives the stadium screen's UI. A tab bar picks one of three building sections (stadium,
 * training, hospital), and a sliding panel shows that building's level, characteristic, costs and
 * editable name. Buttons move each section through Buy, then Boost, then Accept, then back to Buy,
 * using server calls on the stadium data controller. OnSceneEnabled must run before any handler,
 * because it caches the parent state and root behaviour and fills the per-section state dictionary
 * that the panel code reads. Each request shows a splash screen; its success callback advances
 * that section's state and refreshes the panel, while one shared error callback hides the splash
 * and shows the message. After an accept, an effect flies from the upgrade button to the building,
 * the building is rebuilt, and a share popup opens.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using static CricketManager.Game.ServerApiData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class StadiumUiBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationTime = 0.1f;
        private const float cMovementTime = 0.3f;
        private const float cCenterPosition = 0.5f;
        private const float cAnimationDelay = 0.05f;
        private const float cFadeAmount = 0.5f;
        /// <summary>
        /// Seconds between the periodic slider refreshes in Update. The remaining-time text shows
        /// nothing finer than minutes.
        /// </summary>
        private const float cTimeToUpdateBuildingsInfo = 60.0f;

        /// <summary>
        /// Filled with the days, hours and minutes of the remaining TimeSpan, so 1 day, 3 hours and
        /// 5 minutes gives "1d 3h 5m".
        /// </summary>
        private const string cDateFormat = "{0}d {1}h {2}m";

        /// <summary>
        /// Prefab loaded from "meshes/prefabs/main" once an accepted upgrade has been refetched.
        /// </summary>
        private const string cBuildingFxPrefabName = "BuildingAccepted";

        [Header("Main section")]
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private MoneyPanel _moneyPanel;
        [SerializeField]
        private GameObject _settingsButton;
        [SerializeField]
        private ToggleTab _toggleTab;
        [Header("Camera stuff")]
        [SerializeField]
        private Camera _mainCamera;
        [SerializeField]
        private Canvas _mainCanvas;
        [Header("Panel section")]
        [SerializeField]
        private GameObject _inputLocker;
        [SerializeField]
        private GameObject _panelToogle;
        [SerializeField]
        private GameObject _panelBuildingDescription;
        [SerializeField]
        private Text _levelText;
        [SerializeField]
        private InputField _userNameInput;
        [SerializeField]
        private GameObject _nameInputBackground;
        [SerializeField]
        private GameObject _editButton;
        [SerializeField]
        private GameObject _okButton;
        [SerializeField]
        private GameObject _cancelButton;
        [SerializeField]
        private GameObject _fadingObject;

        [SerializeField]
        private CanvasGroup _upgradeText;
        [SerializeField]
        private CanvasGroup _progress;
        [SerializeField]
        private Text _buildingCharacteristicAmountText;
        [SerializeField]
        private Text _increasedByText;

        [SerializeField]
        private Image _levelImage;
        [SerializeField]
        private Text _buildingDescriptionText;

        [SerializeField]
        private Text _buildingCharacteristicText;

        [SerializeField]
        private Image _upgradeSliderImage;
        [SerializeField]
        private Text _upgradeDateText;
        [Header("Upgrade buttons")]
        [SerializeField]
        private Button _upgradeButton;
        [SerializeField]
        private Button _boostButton;
        [SerializeField]
        private Button _acceptButton;
        [SerializeField]
        private Text _upgradeCostText;
        [SerializeField]
        private Text _boostCostText;
        [SerializeField]
        private Image _maxLevelImage;

        [SerializeField]
        private RectTransform _increamentLabel;
        [SerializeField]
        private RectTransform _increamentLabelBackgroundTransform;
        [SerializeField]
        private RectTransform _characteristicAmountTextTransform;

        private StadiumUiState _parentSubState;
        private StadiumRootBehaviour _rootBehaviour;
        /// <summary>
        /// Indexed by casting the section to int, so the order must follow the numeric values of
        /// EStadiumSection. SaveBuildingName also falls back to this text when the server
        /// description is empty.
        /// </summary>
        private readonly string[] _buildingDescriptions = 
        {
            "Each team has to have a good stadium. Upgrade your stadium to increase the fans amount and the earnings.",
            "The best trainers – the best team.",
            "If your player takes the trauma, doctors will help at once.",
        };
        /// <summary>
        /// Indexed the same way as _buildingDescriptions, so both arrays must keep the same section
        /// order.
        /// </summary>
        private readonly string[] _buildingCharacteristics =
        {
            "Amount of fans",
            "Training acceleration",
            "Treatment acceleration",
        };

        /// <summary>
        /// Cached in ResetSceneState. ProcessTextColorChange reads it, so ResetSceneState must run
        /// before the name editor is toggled.
        /// </summary>
        private Shadow _userNameShadow;
        /// <summary>
        /// Seconds accumulated since the last slider refresh. It is reset when the scene is enabled
        /// and each time it passes cTimeToUpdateBuildingsInfo.
        /// </summary>
        private float _buildingUpdateTimer;
        /// <summary>
        /// Upgrade state per section. It is rebuilt from the parent state on every enable and
        /// afterwards changed only by the local success callbacks. SetBuildingInformation indexes
        /// it directly, so all three keys must exist before the panel is filled.
        /// </summary>
        private readonly Dictionary<EStadiumSection, EUpgradeState> _sectionStates = new Dictionary<EStadiumSection, EUpgradeState>();

        /// <summary>
        /// Section shown in the panel. It is set from the clicked tab index, and several server
        /// callbacks read it when the response arrives.
        /// </summary>
        public EStadiumSection StadiumSection
        {
            get;
            private set;
        }

        public StadiumUiBehaviour()
        {
        }

        /// <summary>
        /// Puts the camera at the screen centre, at the canvas plane distance, with an orthographic
        /// size of half the screen height. One world unit then matches one pixel: on a 1920x1080
        /// screen the position is (960, 540, -planeDistance) and the size is 540.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);
            // Selects tab 0, which matches StadiumSection being set to Stadium below, since tab
            // indexes are cast straight to the enum.
            _toggleTab.ResetTab(0);

            _moneyPanel.AssignCurrencyClickProcessor(OnAddButtonClick);

            StadiumSection = EStadiumSection.Stadium;

            gameObject.SetActive(true);

            _mainCamera.transform.position = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, -_mainCanvas.planeDistance);
            _mainCamera.orthographicSize = Screen.height / 2.0f;

            AppRoot.LogScreen("Stadium_main");
        }

        /// <summary>
        /// The order matters here. The parent state is fetched first because everything below uses
        /// it, and the state dictionary is filled before SetBuildingInformation indexes it.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = this.GetParentState<StadiumUiState>();

            // Cleared before adding, because Dictionary.Add throws on a duplicate key when the
            // scene is enabled again.
            _sectionStates.Clear();
            _sectionStates.Add(EStadiumSection.Stadium, _parentSubState.GetUpgradeState(_parentSubState.GetSectionInfo(EStadiumSection.Stadium)));
            _sectionStates.Add(EStadiumSection.Training, _parentSubState.GetUpgradeState(_parentSubState.GetSectionInfo(EStadiumSection.Training)));
            _sectionStates.Add(EStadiumSection.Hospital, _parentSubState.GetUpgradeState(_parentSubState.GetSectionInfo(EStadiumSection.Hospital)));


            _parentSubState.LevelOverlayCamera = _mainCamera;
            _rootBehaviour = _parentSubState.StadiumRootBehaviour;

            // Slides the tab panel in to the centre position of 0.5, the reverse of the bottom
            // exit in EndScene.
            _parentSubState.UiAnimationControllerV2.MoveObject(_panelToogle, cMovementTime, 0f, cCenterPosition);
            _moneyPanel.ShowMoneyPanel(true);

            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, new GameObject[]
            {
                _backButton,
                _settingsButton
            });

            ShowBuildingInfoPanel(true);
            // The timer restarts and the slider is refreshed at once, so the panel does not wait a
            // full minute for its first value.
            _buildingUpdateTimer = 0;
            UpdateTimeSlider(StadiumSection);

            SetBuildingInformation(StadiumSection);

            // OnToggleClicked ignores clicks while this is false.
            _rootBehaviour.CanControlCamera = true;
        }

        /// <summary>
        /// Turning camera control off here makes OnToggleClicked ignore tab clicks until
        /// OnSceneEnabled sets it back to true.
        /// </summary>
        public void OnSettingsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ProcessSettingsClick();

            _rootBehaviour.CanControlCamera = false;
        }

        /// <summary>
        /// The callback runs only after the building info panel has finished sliding out in
        /// EndScene.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Ignores clicks while camera control is off or when correct is false. The index is cast
        /// straight to EStadiumSection, so the tab order must match the enum values.
        /// </summary>
        public void OnToggleClicked(bool correct, int index)
        {
            if (!_rootBehaviour.CanControlCamera || !correct)
            {
                return;
            }

            _parentSubState.SoundController.PlayButtonClickSound();

            StadiumSection = (EStadiumSection)index;
            SwitchToSection(StadiumSection);

            // The input locker stays on until the camera move finishes, which blocks another tab
            // click mid-flight.
            _inputLocker.SetActive(true);

            _rootBehaviour.MoveCamera(StadiumSection, () =>
            {
                _inputLocker.SetActive(false);
                return;
            });
        }

        public void OnBackButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(_parentSubState.SwitchToMainMenu);
        }

        /// <summary>
        /// The splash is hidden later by the UpdateSectionInfo callback in OnUpgradeBuilding or by
        /// OnUpgradeError. Each success lambda names its section as a constant, so the section that
        /// was clicked gets updated even if the tab changes during the request.
        /// </summary>
        public void OnUpgradeButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);

            switch (StadiumSection)
            {
                case EStadiumSection.Stadium:
                    _parentSubState.UserGameDataController.Stadium.UpgradeStadiumBuilding(info =>
                        OnUpgradeBuilding(EStadiumSection.Stadium),
                        OnUpgradeError);
                    break;
                case EStadiumSection.Training:
                    _parentSubState.UserGameDataController.Stadium.UpgradeTrainingBuilding(info =>
                        OnUpgradeBuilding(EStadiumSection.Training),
                        OnUpgradeError);
                    break;
                case EStadiumSection.Hospital:
                    _parentSubState.UserGameDataController.Stadium.UpgradeHospitalBuilding(info =>
                        OnUpgradeBuilding(EStadiumSection.Hospital),
                        OnUpgradeError);
                    break;
            }
        }

        /// <summary>
        /// Maps the shown section to the server key: training gives "training_camp", hospital gives
        /// "hospital", and anything else keeps "main". The success lambda reads StadiumSection when
        /// the response arrives, not when the button was clicked.
        /// </summary>
        public void OnBoostButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            string section = "main";

            switch (StadiumSection)
            {
                case EStadiumSection.Training:
                    section = "training_camp";
                    break;
                case EStadiumSection.Hospital:
                    section = "hospital";
                    break;
            }

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);

            _parentSubState.UserGameDataController.Stadium.BoostUpgradedBuilding(section, info =>
                OnBoostBuilding(StadiumSection),
                OnUpgradeError);
        }

        /// <summary>
        /// Uses the same section-to-key mapping as OnBoostButtonClicked. The accept button is
        /// disabled until OnAcceptBuilding or OnUpgradeError turns it back on.
        /// </summary>
        public void OnApplyButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            string section = "main";

            switch (StadiumSection)
            {
                case EStadiumSection.Training:
                    section = "training_camp";
                    break;
                case EStadiumSection.Hospital:
                    section = "hospital";
                    break;
            }

            _acceptButton.interactable = false;
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);

            // For training and hospital, the next-level building starts preloading while the
            // request is in flight; for example, level 4 preloads level 5. The stadium is not
            // preloaded here, and StartBuildingUpgrade runs its setup as a coroutine instead.
            if (StadiumSection != EStadiumSection.Stadium)
            {
                int level = _parentSubState.GetSectionInfo(StadiumSection).Level + 1;
                StartCoroutine(_parentSubState.StadiumRootBehaviour.ParentState.PreloadBuilding(StadiumSection, level));
            }

            _parentSubState.UserGameDataController.Stadium.ApplyUpgradedBuilding(section, upgrade =>
                 OnAcceptBuilding(StadiumSection),
                 OnUpgradeError);
        }

        /// <summary>
        /// Switches the name field into edit mode, with no callback when the animation ends.
        /// </summary>
        public void OnEditClick()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            ShowEditableName(true, null);
        }

        /// <summary>
        /// If the stadium tutorial has not been played, a tutorial popup is shown with the value 2.
        /// Saving sends the typed name; cancelling restores the name from the section info, which
        /// drops the edit.
        /// </summary>
        public void ExitNameEdit(bool save)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Stadium].IsTutorialPlayed)
            {
                _parentSubState.PopupController.ShowMessageBox(
                    ENotificationType.TutorialPopup,
                    type => { },
                    string.Empty,
                    string.Empty,
                    ETutorialState.Stadium,
                    2);
            }

            if (save)
            {
                SaveBuildingName(StadiumSection);
            }
            else
            {
                BuildingInfo info = _parentSubState.GetSectionInfo(StadiumSection);
                _userNameInput.text = info.Name;
            }
            ShowEditableName(false, null);
        }

        /// <summary>
        /// Puts the name editor back into its read-only look. The edit button is full size, OK and
        /// Cancel are scaled to zero, the background is transparent, and the text is white with a
        /// black shadow. The shadow's alpha is kept, and the Shadow component is cached here for
        /// ProcessTextColorChange.
        /// </summary>
        protected override void ResetSceneState()
        {
            _editButton.transform.localScale = Vector3.one;
            _okButton.transform.localScale = Vector3.zero;
            _cancelButton.transform.localScale = Vector3.zero;

            Image background = _nameInputBackground.GetComponent<Image>();
            Color defaultColor = background.color;
            defaultColor.a = 0.0f;
            background.color = defaultColor;

            _userNameInput.textComponent.color = Color.white;
            _userNameShadow = _userNameInput.textComponent.GetComponent<Shadow>();
            Color shadowColor = Color.black;
            shadowColor.a = _userNameShadow.effectColor.a;
            _userNameShadow.effectColor = shadowColor;

            _userNameInput.interactable = false;

            base.ResetSceneState();

            // The first tutorial popup, with the value 0, is tied to the name background and the
            // edit button, and it gets OnEditClick as its action.
            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Stadium].IsTutorialPlayed)
            {
                _parentSubState.PopupController.ShowMessageBox(
                    ENotificationType.TutorialPopup,
                    type => { },
                    string.Empty,
                    string.Empty,
                    ETutorialState.Stadium,
                    0,
                    _nameInputBackground,
                    (Action)OnEditClick,
                    _editButton);
            }
        }

        /// <summary>
        /// The server description is kept unless it is null or empty; in that case the local
        /// default text for the section is sent. A section outside the three cases saves nothing.
        /// </summary>
        private void SaveBuildingName(EStadiumSection section)
        {
            BuildingInfo info = _parentSubState.GetSectionInfo(section);
            string description = !string.IsNullOrEmpty(info.Description) ? info.Description : _buildingDescriptions[(int)section];

            switch (section)
            {
                case EStadiumSection.Stadium:
                    _parentSubState.UserGameDataController.Stadium.SaveStadiumBuildingInfo(_userNameInput.text, description);
                    break;
                case EStadiumSection.Training:
                    _parentSubState.UserGameDataController.Stadium.SaveTrainingBuildingInfo(_userNameInput.text, description);
                    break;
                case EStadiumSection.Hospital:
                    _parentSubState.UserGameDataController.Stadium.SaveHospitalBuildingInfo(_userNameInput.text, description);
                    break;
            }
        }

        /// <summary>
        /// The scene animates out first, and only then does the shop open for the clicked currency.
        /// </summary>
        private void OnAddButtonClick(ECurrencyType type)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(() =>
            {
                SwitchToShop(type);
            });
        }

        /// <summary>
        /// Passes the StadiumRootState type and the currency type to ShopState when the level
        /// splash calls back.
        /// </summary>
        private void SwitchToShop(ECurrencyType type)
        {
            _parentSubState.SplashScreen.ShowLevelSplashScreen(
                () => { _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(StadiumRootState), type); },
                false);
        }

        /// <summary>
        /// The tab panel, money panel, buttons and info panel all animate out at the same time.
        /// Only the info panel's slide carries the callback, so the callback runs when that slide
        /// ends.
        /// </summary>
        private void EndScene(Action callback = null)
        {
            _parentSubState.UiAnimationControllerV2.MoveObjectOutOfScreen(_panelToogle, cMovementTime, UiAnimationController.EMoveDirection.Bottom);
            _moneyPanel.ShowMoneyPanel(false);

            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationTime, false, new GameObject[]
            {
                _backButton,
                _settingsButton
            });

            ShowBuildingInfoPanel(false, callback);
        }

        /// <summary>
        /// Logs the screen name for the new section, slides the panel out, and refills it and
        /// slides it back in only after the slide-out ends, so the content never changes while it
        /// is visible.
        /// </summary>
        private void SwitchToSection(EStadiumSection stadiumSection)
        {
            switch (stadiumSection)
            {
                case EStadiumSection.Stadium:
                    AppRoot.LogScreen("Stadium_main");
                    break;
                case EStadiumSection.Training:
                    AppRoot.LogScreen("Stadium_training");
                    break;
                case EStadiumSection.Hospital:
                    AppRoot.LogScreen("Stadium_hospital");
                    break;
            }

            ShowBuildingInfoPanel(false, () =>
            {
                SetupBuildingInformation(stadiumSection);
            });
        }

        private void SetupBuildingInformation(EStadiumSection stadiumSection)
        {
            SetBuildingInformation(stadiumSection);
            ShowBuildingInfoPanel(true);

            // The remaining time is only refreshed in the Boost state; in other states the
            // progress group is faded out by SetUpgradeState.
            if (_sectionStates[stadiumSection] == EUpgradeState.Boost)
            {
                UpdateTimeSlider(stadiumSection);
            }
        }

        /// <summary>
        /// Sets the state to Boost at once, but the slider, buttons and splash wait until the
        /// parent state has refetched the section info. That way the slider reads the new start and
        /// end times.
        /// </summary>
        private void OnUpgradeBuilding(EStadiumSection section)
        {
            _sectionStates[section] = EUpgradeState.Boost;
            _parentSubState.UpdateSectionInfo(section, () =>
            {
                UpdateTimeSlider(section);
                SetUpgradeState(_sectionStates[section]);
                _parentSubState.SplashScreen.HideSceneSplashScreen();
            });
        }

        /// <summary>
        /// No refetch happens here: the state moves to Accept and the splash is hidden straight
        /// away.
        /// </summary>
        private void OnBoostBuilding(EStadiumSection section)
        {
            _sectionStates[section] = EUpgradeState.Accept;
            SetUpgradeState(_sectionStates[section]);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// The state returns to Buy and the section info is refetched, which starts the chain
        /// PlayAcceptAnimation, then OnFxPrefabLoaded, then StartBuildingUpgrade, with
        /// ProcessSharing when the effect ends. The upgrade button stays non-interactable until
        /// ProcessSharing turns it back on.
        /// </summary>
        private void OnAcceptBuilding(EStadiumSection section)
        {
            _sectionStates[section] = EUpgradeState.Buy;
            SetUpgradeState(_sectionStates[section]);
            _parentSubState.UpdateSectionInfo(section, () =>
            {
                PlayAcceptAnimation(section);
            });
            _acceptButton.interactable = true;
            _upgradeButton.interactable = false;
        }

        /// <summary>
        /// The splash is hidden here rather than in OnAcceptBuilding, so it also covers the refetch
        /// of the section info.
        /// </summary>
        private void PlayAcceptAnimation(EStadiumSection section)
        {
            AnimateBuildingInfo(section);
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", cBuildingFxPrefabName, prefab => OnFxPrefabLoaded(prefab, section));
        }

        /// <summary>
        /// Both points are converted to viewport coordinates (0 to 1) through different cameras.
        /// The start uses the UI camera on the upgrade button, and the end uses the root 3D camera
        /// on the building's level position, so the effect can travel between the two spaces.
        /// </summary>
        private void OnFxPrefabLoaded(GameObject prefab, EStadiumSection section)
        {
            GameObject fx = Instantiate(prefab);
            BuildingAcceptAnimation animationFx = fx.GetComponent<BuildingAcceptAnimation>();

            Vector3 fxStartPoint = _mainCamera.WorldToViewportPoint(_upgradeButton.transform.position);
            Vector3 fxEndPoint = _parentSubState.StadiumRootBehaviour.Camera.WorldToViewportPoint(_parentSubState.GetBuildingLevelPosition(section));

            animationFx.PlayAnimation(fxStartPoint, fxEndPoint, () => ProcessSharing(section));

            StartBuildingUpgrade(section);
        }

        /// <summary>
        /// AnimateBuildingInfo runs both here and in PlayAcceptAnimation, and each call does
        /// nothing when another section is shown. The stadium setup runs as a coroutine; the other
        /// two are plain calls.
        /// </summary>
        private void StartBuildingUpgrade(EStadiumSection section)
        {
            AnimateBuildingInfo(section);
            switch (section)
            {
                case EStadiumSection.Stadium:
                    StartCoroutine(_parentSubState.StadiumRootBehaviour.ParentState.SetupStadiumBuilding());
                    break;
                case EStadiumSection.Training:
                    _parentSubState.StadiumRootBehaviour.ParentState.SetupTrainingBuilding();
                    break;
                case EStadiumSection.Hospital:
                    _parentSubState.StadiumRootBehaviour.ParentState.SetupHospitalBuilding();
                    break;
            }
        }

        /// <summary>
        /// Turns the accept button back on because OnApplyButtonClicked disabled it. The same
        /// handler serves upgrade, boost and apply failures.
        /// </summary>
        private void OnUpgradeError(RequestErrorData errorData)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.AppTools.MessageBox(errorData.ErrorDescription, null, MessageTypeId.Ok);
            _acceptButton.interactable = true;
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// Exactly one button is active for each state. In Boost, the upgrade text fades to 0 over
        /// cAnimationTime before the progress group fades in; in any other state the two swap
        /// roles.
        /// </summary>
        private void SetUpgradeState(EUpgradeState upgradeState)
        {
            CanvasGroup itemToHide = upgradeState == EUpgradeState.Boost ? _upgradeText : _progress;
            CanvasGroup showingItem = upgradeState == EUpgradeState.Boost ? _progress : _upgradeText;

            _upgradeButton.gameObject.SetActive(upgradeState == EUpgradeState.Buy);
            _boostButton.gameObject.SetActive(upgradeState == EUpgradeState.Boost);
            _acceptButton.gameObject.SetActive(upgradeState == EUpgradeState.Accept);

            _parentSubState.UiAnimationControllerV2.FadeUiElement(itemToHide, cAnimationTime, 0.0f, () =>
            {
                _parentSubState.UiAnimationControllerV2.FadeUiElement(showingItem, cAnimationTime, 1.0f);
            });
        }

        private void ShowBuildingInfoPanel(bool show, Action callback = null)
        {
            // Slides the panel over cMovementTime, passing cCenterPosition and then 0 when showing
            // or -0.3 (-0.5 + 0.2) when hiding. The callback is handed on to the move animation.
            _parentSubState.UiAnimationControllerV2.MoveObject(_panelBuildingDescription, cMovementTime, cCenterPosition, show ? 0.0f : -cCenterPosition + 0.2f, show, true, callback);
        }

        /// <summary>
        /// The level image is hidden while editing. Showing shrinks the edit button and then grows
        /// OK and Cancel, with a gap of cAnimationDelay between them; hiding runs the same steps in
        /// reverse. The background fades to 1 or 0, and the fading object to 0.5 or 0.
        /// </summary>
        private void ShowEditableName(bool show, Action callback)
        {
            _userNameInput.interactable = show;
            float backgroundAlpha = show ? 1 : 0;
            float fadingAmount = show ? cFadeAmount : 0.0f;

            _levelImage.gameObject.SetActive(!show);

            if (show)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(_editButton, cAnimationTime, false, false, () =>
                {
                    _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, callback, 
                        _okButton,
                        _cancelButton);
                });
            }
            else
            {
                _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, () =>
                {
                    _parentSubState.UiAnimationControllerV2.ScaleObject(_editButton, cAnimationTime, true, false, callback);
                }, _cancelButton, _okButton);
            }
            _parentSubState.UiAnimationControllerV2.FadeObject(_nameInputBackground, cAnimationTime, backgroundAlpha);
            _parentSubState.UiAnimationControllerV2.FadeObject(_fadingObject, cAnimationTime, fadingAmount);

            StartCoroutine(ProcessTextColorChange(show));
        }

        /// <summary>
        /// Blends the text and shadow colours over cAnimationTime, one step per frame, with t =
        /// timer / 0.1; after 0.05 s they are halfway. The loop stops before t reaches 1, so the
        /// targets are set exactly afterwards. The shadow keeps its original alpha.
        /// </summary>
        private IEnumerator ProcessTextColorChange(bool show)
        {
            Color currentTextColor = _userNameInput.textComponent.color;
            Color currentShadowColor = _userNameShadow.effectColor;

            Color targetTextColor = show ? Color.black : Color.white;
            Color targetShadowColor = show ? Color.white : Color.black;
            targetShadowColor.a = currentShadowColor.a;

            float timer = 0.0f;
            while (timer < cAnimationTime)
            {
                float lerpValue = timer / cAnimationTime;
                _userNameInput.textComponent.color = Color.Lerp(currentTextColor, targetTextColor, lerpValue);
                _userNameShadow.effectColor = Color.Lerp(currentShadowColor, targetShadowColor, lerpValue);

                timer += Time.deltaTime;

                yield return null;
            }

            _userNameInput.textComponent.color = targetTextColor;
            _userNameShadow.effectColor = targetShadowColor;
        }

        /// <summary>
        /// The stadium (enum value 0) shows the fan count from MainStadiumInfo as a plain number
        /// and "+ n". Other sections show acceleration with percent signs, such as "15%" and "+
        /// 5%".
        /// </summary>
        private void SetBuildingInformation(EStadiumSection stadiumSection)
        {
            BuildingInfo info = _parentSubState.GetSectionInfo(stadiumSection);

            _buildingDescriptionText.text = _buildingDescriptions[(int)stadiumSection];
            _buildingCharacteristicText.text = _buildingCharacteristics[(int)stadiumSection];
            _levelText.text = info.Level.ToString();
            _userNameInput.text = info.Name;

            string buildingCharacteristic = (int)stadiumSection == 0 ? _parentSubState.UserGameDataController.MainStadiumInfo.FansAmount.ToString() : info.Acceleration.ToString();
            _buildingCharacteristicAmountText.text = (int)stadiumSection == 0 ? buildingCharacteristic : string.Format("{0}%", buildingCharacteristic);
            string increamentCharacteristic = (int)stadiumSection == 0 ? string.Format("+ {0}", info.IncreaseBy) : string.Format("+ {0}%", info.IncreaseBy);
            _increasedByText.text = increamentCharacteristic;

            _upgradeCostText.text = StringHelper.ConvertToSpaceFormat(info.UpgradeCost);
            _boostCostText.text = StringHelper.ConvertToSpaceFormat(info.BoostCost);

            // SetUpgradeState runs before the max-level checks below, so those checks decide the
            // final visibility of the upgrade button.
            SetUpgradeState(_sectionStates[stadiumSection]);

            // At max level, for example a stadium at 13, the max image replaces the upgrade text,
            // the progress group and the increment label. The upgrade button also needs the Buy
            // state.
            int maxLevel = GetMaxLevel(stadiumSection);

            _maxLevelImage.gameObject.SetActive(info.Level == maxLevel);
            _upgradeText.gameObject.SetActive(info.Level != maxLevel);
            _upgradeButton.gameObject.SetActive(info.Level != maxLevel && _sectionStates[stadiumSection] == EUpgradeState.Buy);
            _progress.gameObject.SetActive(info.Level != maxLevel);
            _increamentLabel.gameObject.SetActive(info.Level != maxLevel);

            // Only the widths change: 410 or 292.5 for the stadium, and 544 or 200 for the other
            // sections.
            SetUiElementSize(stadiumSection, _buildingCharacteristicText.rectTransform, 410.0f, 544.0f);
            SetUiElementSize(stadiumSection, _increamentLabel, 410.0f, 544.0f);

            SetUiElementSize(stadiumSection, _increamentLabelBackgroundTransform, 292.5f, 200.0f);
            SetUiElementSize(stadiumSection, _characteristicAmountTextTransform, 292.5f, 200.0f);

        }

        private void SetUiElementSize(EStadiumSection stadiumSection, RectTransform uiTransform, float widthA, float widthB)
        {
            Vector2 size = uiTransform.sizeDelta;
            size.x = (int)stadiumSection == 0 ? widthA : widthB;
            uiTransform.sizeDelta = size;
        }

        /// <summary>
        /// Unknown sections return 0.
        /// </summary>
        private int GetMaxLevel(EStadiumSection stadiumSection)
        {
            switch (stadiumSection)
            {
                case EStadiumSection.Stadium:
                    return 13;
                case EStadiumSection.Training:
                    return 10;
                case EStadiumSection.Hospital:
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// For training, the shared level is one lower than the stored level, so level 5 shares 4.
        /// The upgrade button and the input locker are released here, at the end of the accept
        /// chain.
        /// </summary>
        private void ProcessSharing(EStadiumSection stadiumSection)
        {
            EShareImageType imageType = EShareImageType.BuildingUpgraded;
            int buildingLevel = _parentSubState.GetSectionInfo(stadiumSection).Level;

            switch (stadiumSection)
            {
                case EStadiumSection.Training:
                    buildingLevel--;
                    imageType = EShareImageType.TrainingCampUpgraded;
                    break;
                case EStadiumSection.Hospital:
                    imageType = EShareImageType.HospitalUpgraded;
                    break;
            }

            _upgradeButton.interactable = true;
            _inputLocker.SetActive(false);
            _parentSubState.SharePopup.ShowBuildingUpgradedPopup(imageType, buildingLevel,
                    _parentSubState.UserGameDataController.Stadium.SharePopupInfo, _parentSubState.OnShareClick);
           
            // Any pending new-level share is shown right after the building popup and then
            // cleared, so it appears only once.
            if (_parentSubState.SharePopup.NewLevelShare != null)
            {
                _parentSubState.SharePopup.ShowPopup(
                    EShareImageType.PlayerNewLevel, 
                    _parentSubState.SharePopup.NewLevelShare,
                    _parentSubState.OnShareClick);
                _parentSubState.SharePopup.NewLevelShare = null;
            }

        }

        /// <summary>
        /// Does nothing if another section is shown. Otherwise it shrinks the four texts, refills
        /// the panel, and grows them back. The input locker it turns on stays on until
        /// ProcessSharing or the next tab move clears it.
        /// </summary>
        private void AnimateBuildingInfo(EStadiumSection stadiumSection)
        {
            if (StadiumSection != stadiumSection)
            {
                return;
            }

            _inputLocker.SetActive(true);
            var objectsToAnimate = new GameObject[]
            {
                _levelText.gameObject,
                _buildingCharacteristicAmountText.gameObject,
                _increasedByText.gameObject,
                _upgradeCostText.gameObject
            };

            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(
                cAnimationTime,
                cAnimationDelay,
                false,
                () =>
                {
                    SetBuildingInformation(stadiumSection);
                    _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, objectsToAnimate);
                }, objectsToAnimate);
        }

        /// <summary>
        /// The fill is remaining time over total time. For example, with a start at 10:00, an end
        /// at 12:00 and now at 11:30, the fill is 1800 / 7200 = 0.25 and the text is "0d 0h 30m",
        /// so the bar drains towards the end time.
        /// </summary>
        private void UpdateTimeSlider(EStadiumSection stadiumSection)
        {
            BuildingInfo info = _parentSubState.GetSectionInfo(stadiumSection);
            if (info == null)
            {
                return;
            }

            TimeSpan fullBuildTimeLeft = info.UpgradeEndTime - DateTime.UtcNow;
            float buildTimeLeft = (float)fullBuildTimeLeft.TotalSeconds;
            float totalBuildTime = (float)(info.UpgradeEndTime - info.UpgradeStartTime).TotalSeconds;
            float currentAmount = buildTimeLeft / totalBuildTime;

            _upgradeSliderImage.fillAmount = currentAmount;
            _upgradeDateText.text = string.Format(cDateFormat, fullBuildTimeLeft.Days, fullBuildTimeLeft.Hours, fullBuildTimeLeft.Minutes);
        }

        /// <summary>
        /// Only the shown section is refreshed, once the accumulated frame time exceeds 60 seconds.
        /// </summary>
        private void Update()
        {
            _buildingUpdateTimer += Time.deltaTime;
            if (_buildingUpdateTimer > cTimeToUpdateBuildingsInfo)
            {
                _buildingUpdateTimer = 0.0f;
                UpdateTimeSlider(StadiumSection);
            }
        }
    }
}
