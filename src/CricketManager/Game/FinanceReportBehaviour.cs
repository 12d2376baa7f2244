/*
 * Shows the finance report for either the current day or the season and animates it in and out.
 * Setup starts on each activation, waits for FinanceReportState to hand itself over, then
 * ResetScene loads the daily figures, scales the canvas and parks the top image above the screen
 * before StartScene slides it down and scales the report panel in. Switching the filter fades and
 * shrinks the value texts, refills them from the other report, then brings them back. EndScene
 * scales the panel out and moves the top image up, handing the caller's callback to that move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Report screen that toggles between the daily report (filter 0) and the season report (any
    /// other index).
    /// </summary>
    public class FinanceReportBehaviour : UnitySceneBehaviour, ISceneFinisher
    {
        /// <summary>
        /// AdaptScaleCanvas divides the screen by this size and keeps the smaller ratio; on a
        /// 2560x1440 screen the ratios are 1.25 and 0.9375, so the canvas scales by 0.9375 and the
        /// layout fits the height.
        /// </summary>
        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

        /// <summary>
        /// Passed as the delay argument to both the scale and the fade group animations of the
        /// value texts.
        /// </summary>
        private const float cAnimationDelay = 0.01f;
        private const float cAnimationTime = 0.1f;
        [SerializeField] private Canvas _canvas = null;
        [SerializeField] private CanvasScaler _canvasScaler = null;

        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private GameObject _topImage;
        [SerializeField] private Toggle _todayToggle;
        [SerializeField] private Toggle _seasonToggle;
        
        [SerializeField] private GameObject _reportPanel;
        [SerializeField] private Text _incomeMatches;
        [SerializeField] private Text _incomeTickets;
        [SerializeField] private Text _incomeTransfers;
        [SerializeField] private Text _incomeContracts;
        [SerializeField] private Text _expensesTeam;
        [SerializeField] private Text _expensesTransfers;
        [SerializeField] private Text _expensesStadium;
        [SerializeField] private Text _total;
        [SerializeField] private Text _bank;

        private FinanceReportState _parentSubState;
        private bool _sceneStarted;

        /// <summary>
        /// 0 selects the daily report and any other value the season report; ResetScene sets it
        /// back to 0 on each opening.
        /// </summary>
        private int _currentFilterIndex;

        /// <summary>
        /// Built in SceneStarter, so ShowTexts has a group to animate only after setup has reached
        /// that point.
        /// </summary>
        private GameObject[] _textObjects;
        #region Implementation of ISceneFinisher

        public void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        #endregion

        public void InitializeParentState(FinanceReportState parentState)
        {
            _parentSubState = parentState;
        }

        /// <summary>
        /// Hides the screen right after startup; the actual setup runs from OnEnable when the
        /// object is activated again.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            _sceneStarted = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Restarts setup on every activation, so the figures are reloaded and the daily filter is
        /// selected each time the screen is shown.
        /// </summary>
        public void OnEnable()
        {
            StartCoroutine(SceneStarter());
        }

        /// <summary>
        /// Ignores a click on the filter that is already active, so the texts do not animate out
        /// and back for no change.
        /// </summary>
        public void OnFilterToggleClicked(int index)
        {
            if (index == _currentFilterIndex)
            {
                return;
            }
            _parentSubState.SoundController.PlayButtonClickSound();
            _currentFilterIndex = index;
            // Values are swapped only after the texts have faded out, so the old numbers never
            // visibly change in place.
            ShowTexts(false, () => {
                SetFinanceValues();
                ShowTexts(true, null);
            });
        }

        private IEnumerator SceneStarter()
        {
            // An OnEnable that runs before OnStart stops here; OnStart then deactivates the
            // object, and the next activation does the real setup.
            if (!_sceneStarted)
            {
                yield break;
            }

            // Waits for InitializeParentState, which FinanceReportState calls from its polling
            // coroutine.
            while (_parentSubState == null || _parentSubState.UiAnimationController == null)
            {
                yield return null;
            }

            // The animation group order follows the panel's layout, not the report's field order.
            _textObjects = new GameObject[] {
                _incomeMatches.gameObject,
                _incomeTickets.gameObject,
                _incomeTransfers.gameObject,
                _incomeContracts.gameObject,
                _expensesTeam.gameObject,
                _expensesTransfers.gameObject,
                _expensesStadium.gameObject,
                _total.gameObject,
                _bank.gameObject
            };

            // StartScene runs synchronously right after the reset, so the top image is already off
            // screen when its slide-in begins.
            ResetScene(StartScene);
        }

        private void AdaptScaleCanvas()
        {
            float screenHeightRatio = Screen.height / _referenceResolution.y;
            float screenWidthRatio = Screen.width / _referenceResolution.x;
            float screenFactor = Mathf.Min(screenHeightRatio, screenWidthRatio);

            _canvasScaler.scaleFactor = screenFactor;
        }

        private void ResetScene(Action callback = null)
        {
            // Every opening starts on the daily report.
            _currentFilterIndex = 0;

            SetFinanceValues();

            AdaptScaleCanvas();

            // The current x is kept, so only the vertical position changes when the image is
            // parked.
            float offset = _parentSubState.UiAnimationController.GetObjectPosition(_topImage).x;
            // Moves the top image off screen (viewport y 1.5) so that StartScene can slide it down
            // to y 1.
            _parentSubState.UiAnimationController.SetObjectViewportPos(_topImage, offset, 1.5f);

            if (callback != null)
            {
                callback();
            }
        }

        private void StartScene()
        {
            ShowSceneObjects(true, () => {
                EnableInputLock(false);
            });

            ShowSceneObjects(true, () => {
                EnableInputLock(false);
            });

            

            // The report panel is scaled in while the top image slides down.
            _parentSubState.UiAnimationController.ScaleObject(_reportPanel, cAnimationTime, true, true);

            // Before the DailyChallenge tutorial is played, a popup sends the player on by calling
            // SceneSwitcher(1) on any button.
            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Finance].IsTutorialPlayed)
            {
                _parentSubState.PopupController.ShowMessageBox(
                    ENotificationType.TutorialPopup,
                    (Action<ENotificationButtonType>)((type) => {
                        _parentSubState.SceneSwitcher(1);
                    }),
                    string.Empty,
                    string.Empty,
                    ETutorialState.Finance, 0);
            }

            AppRoot.LogScreen("Finance_report_screen");
        }

        /// <summary>
        /// Showing moves the top image to viewport y 1 at its current x; hiding moves it up and off
        /// screen; in both cases the callback is handed to that move.
        /// </summary>
        private void ShowSceneObjects(bool show, Action callback = null)
        {
            if (show)
            {
                _parentSubState.UiAnimationController.MoveObject(_topImage, cAnimationTime, _parentSubState.UiAnimationController.GetObjectPosition(_topImage).x, 1, callback);
            }
            else
            {
                var dir = UiAnimationController.EMoveDirection.Up;
                _parentSubState.UiAnimationController.MoveObjectOutOfScreen(_topImage, cAnimationTime, dir, callback);
            }
        }

        private void EndScene(Action callback = null)
        {
            // The caller's callback is tied to the top image move, not to the panel scaling.
            _parentSubState.UiAnimationController.ScaleObject(_reportPanel, cAnimationTime, false, true);

            ShowSceneObjects(false, callback);
        }

        /// <summary>
        /// When enabled, the fading panel becomes the last sibling so it covers the screen and
        /// blocks input; when disabled, it is moved behind everything.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);
            if (enable)
            {
                _fadingPanel.transform.SetAsLastSibling();
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        private void SetFinanceValues()
        {
            // Filter 0 is daily; every other index reads the season report.
            bool dailyReport = _currentFilterIndex == 0;
            FinanceReportData reportData = dailyReport ? _parentSubState.UserGameDataController.FinanceDailyReport : _parentSubState.UserGameDataController.FinanceSeasonReport;

            // These amounts are written with Convert.ToString, so they show plain digits, while
            // Bank and Total go through StringHelper.ConvertToDotFormat.
            _incomeMatches.text = Convert.ToString(reportData.Income.Matches);
            _incomeContracts.text = Convert.ToString(reportData.Income.Contracts);
            _incomeTickets.text = Convert.ToString(reportData.Income.Tickets);
            _incomeTransfers.text = Convert.ToString(reportData.Income.Transfers);

            _expensesStadium.text = Convert.ToString(reportData.Outcome.Stadium);
            _expensesTeam.text = Convert.ToString(reportData.Outcome.Team);
            _expensesTransfers.text = Convert.ToString(reportData.Outcome.Transfers);

            _bank.text = StringHelper.ConvertToDotFormat(reportData.Bank);

            // The sign is shown only through the colour; the text holds the absolute value, so a
            // loss of -500 appears as 500 in red.
            _total.color = reportData.Total >= 0 ? Color.green : Color.red;
            _total.text = StringHelper.ConvertToDotFormat(Mathf.Abs(reportData.Total));
        }

        private void ShowTexts(bool show, Action callback = null)
        {
            // Target opacity of the fade: 1 when showing, 0 when hiding.
            float alfa = show ? 1 : 0;
            // Scaling and fading start together on the same group, and only the fade receives the
            // callback, so OnFilterToggleClicked swaps the values when the fade finishes.
            _parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationDelay, show, _textObjects);
            _parentSubState.UiAnimationController.FadeObjectGroup(cAnimationTime, cAnimationDelay, alfa, callback, _textObjects);
        }

    }
}
