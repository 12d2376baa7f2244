/*
 * Animates the finance popup and fills it with the user's figures. On enable it asks for updated
 * finance data and fills the texts when it arrives. It also records coin positions, parks the
 * popup above the screen and its three subpanels to the right, then slides the popup in and brings
 * the summary panel to the centre. Toggles slide subpanels left or right by their order (summary,
 * income, expenses), and the coins appear only while the summary panel is centred. A fading panel
 * blocks input during each transition. Closing reverses the animations before FinanceState
 * switches scene, with _currentPanelIndex, _startScene and _coinsEnabled shared by these
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using static CricketManager.Game.ServerApiData;

namespace CricketManager.Game {
    public class FinanceBehaviour
        : CricketSceneBehaviour {

        #region Editor fields

        /// <summary>
        /// Activated as an input blocker while animations run; see EnableInputLock.
        /// </summary>
        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _financePanel;

        [SerializeField]
        private GameObject _summaryPanel;

        [SerializeField]
        private GameObject _incomePanel;

        [SerializeField]
        private GameObject _expensesPanel;

        /// <summary>
        /// Coin images animated on the summary panel. Their resting positions are recorded once in
        /// FillCoinsData.
        /// </summary>
        [SerializeField]
        private GameObject[] _coinsObjects;

        [SerializeField]
        private Toggle _summaryTrigger;

        [SerializeField]
        private Toggle _incomeTrigger;

        [SerializeField]
        private Toggle _expensesTrigger;

        [SerializeField]
        private Slider _expensesSlider;

        [SerializeField]
        private Slider _incomeSlider;

        [SerializeField]
        private Text _expensesSliderValue;

        [SerializeField]
        private Text _incomeSliderValue;

        [SerializeField]
        private Text _summaryText;

        [SerializeField]
        private Text _incomeText;

        [SerializeField]
        private Text _expensesText;

        [SerializeField]
        private Text _summaryIncomeText;

        [SerializeField]
        private Text _summaryExpensesText;

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Image _shadowImage;

        #endregion

        /// <summary>
        /// Time values passed to the animation controller. cShadowFade is the target alpha of the
        /// backdrop shadow when the popup opens.
        /// </summary>
        const float cAnimationDelay = 0.0125f;
        const float cCoinAnimationTime = 0.025f;
        const float cCoinAnimationDelay = 0.0125f;
        const float cAnimationTime = 0.1f;
        const float cShadowTime = 0.4f;
        const float cShadowFade = 0.5f;
        /// <summary>
        /// Horizontal viewport coordinate of the screen centre, where the popup and the active
        /// subpanel are placed.
        /// </summary>
        const float cHorizontalCenter = 0.5f;

        /// <summary>
        /// Vertical offset above each coin's resting position, from which ShowCoins drops it back
        /// down.
        /// </summary>
        const float cCoinAnimPosition = 0.3f;

        /// <summary>
        /// Indices into _panelPosition: the off-screen left x, the off-screen right x and the
        /// shared y of the subpanels.
        /// </summary>
        const int cLeftPosX = 0;
        const int cRightPosX = 1;
        const int cPosY = 2;

        /// <summary>
        /// Indices into _panels, which holds summary, income and expenses in that order. The
        /// expenses index 2 arrives only through OnToggleClicked's argument.
        /// </summary>
        const int cSummaryIndex = 0;
        const int cIncomeIndex = 1;
        const int cPanelPositionCount = 3;

        /// <summary>
        /// Prints the sign symbol, then the magnitude grouped in thousands with up to two decimals;
        /// "+" with 12345.5 gives "+ 12,345.5" in a culture using comma grouping. A zero magnitude
        /// formats to an empty string under this all-# pattern, so 0 shows as "0 " from the sign
        /// symbol alone.
        /// </summary>
        const string cFinanceTextFormat = "{0} {1:#,###,###.##}";

        FinanceState _parentSubState;

        /// <summary>
        /// Resting positions of each coin, and the raised y each one starts from when shown. Both
        /// are indexed like _coinsObjects.
        /// </summary>
        Vector2[] _coinPosition;
        float[] _topCoinPosition;
        float[] _panelPosition;

        /// <summary>
        /// Index into _panels of the centred subpanel. During a switch it still names the outgoing
        /// one until OnSwitchEnded updates it.
        /// </summary>
        GameObject[] _panels;
        int _currentPanelIndex;

        /// <summary>
        /// _startScene stays true from reset until the first switch begins. It blocks toggle clicks
        /// and lets SwitchPanel run even when the target equals the current index. _coinsEnabled
        /// tracks whether coins are visible, so hiding is skipped when they are not. The last flag
        /// makes FillCoinsData record positions only once.
        /// </summary>
        bool _coinsEnabled;
        bool _startScene;
        bool _cointPositionsInitialized;

        #region Event responces

        /// <summary>
        /// Runs on each enable: everything is reset, and ResetScene then calls StartScene to play
        /// the opening animation.
        /// </summary>
        public override void OnSceneEnabled() {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<FinanceState>();
            ResetScene(StartScene);
        }

        /// <summary>
        /// FinanceState's close handling runs only after the exit animations finish.
        /// </summary>
        public void OnCloseClicked() {

            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(() => {

                _parentSubState.ProcessCloseClick();
            });

        }

        /// <summary>
        /// Toggle clicks are ignored until the opening switch has begun.
        /// </summary>
        public void OnToggleClicked(int index) {

            if (_startScene)
                return;

            SwitchPanel(index);
        }

        public void OnExpensesSliderChanged() {

            // The slider value is truncated to a whole percent, so 42.7 shows as "42%".
            _expensesSliderValue.text = string.Format("{0}%", (int)_expensesSlider.value);
        }

        public void OnIncomeSliderChanged() {

            // Fixed-point format with the culture's default number of decimals, typically two, so
            // 1.5 shows as "1.50".
            _incomeSliderValue.text = string.Format("{0:F}", _incomeSlider.value);
        }

        #endregion

        /// <summary>
        /// Unity's Mathf.Sign returns 1 for zero, so zero is handled separately: 5 gives "+", -3
        /// gives "-" and 0 gives "0". The caller prints the absolute value after this symbol.
        /// </summary>
        private static string GetValueSign(float value) {
            var sign = Mathf.Sign(value) > 0f ? "+" : "-";
            var valueSymbol = value == 0f ? "0" : sign;
            return valueSymbol;
        }

        #region Animation logic

        /// <summary>
        /// Scales and fades the group out together. The callback is passed only to the fade, so it
        /// fires when the fade finishes.
        /// </summary>
        void HideObjects(GameObject[] objs, float customDelay = cAnimationDelay, System.Action callback = null) {
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, customDelay, false, objs);
            _parentSubState.UiAnimationControllerBase.FadeObjectGroup(cAnimationTime, customDelay, 0f, callback, objs);
        }

        /// <summary>
        /// Mirror of HideObjects: scales up and fades to full alpha, with the callback tied to the
        /// fade.
        /// </summary>
        void ShowObjects(GameObject[] objs, float customDelay = cAnimationDelay, System.Action callback = null) {
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, customDelay, true, objs);
            _parentSubState.UiAnimationControllerBase.FadeObjectGroup(cAnimationTime, customDelay, 1f, callback, objs);
        }

        #endregion

        private void ResetScene(System.Action callback = null) {
            _startScene = true;
            // The finance request may complete later, so the texts are filled from its callback
            // while the layout reset below runs immediately.
            _parentSubState.UserGameDataController.UserFinance.UpdateUserFinance((ServerApiData.Finance finance) => {
                UpdateFinanceText();
            });

            // Coin positions are recorded and the panels parked before the popup opens.
            FillCoinsData();
            SetObjectsInitialPositions();

            _panels = new GameObject[]{
                _summaryPanel,
                _incomePanel,
                _expensesPanel
            };

            // Toggles and index go back to the summary panel, so each opening starts there.
            _summaryTrigger.isOn = true;
            _incomeTrigger.isOn = false;
            _expensesTrigger.isOn = false;
            _currentPanelIndex = 0;

            _startScene = true;
            // The callback, StartScene when called from OnSceneEnabled, runs straight after the
            // reset.
            ProcessCallback(callback);
        }

        private void SetObjectsInitialPositions() {
            // If the income panel is 0.8 wide, left is -0.8 and right is 1.8, so a parked panel
            // sits fully off either side. All three subpanels share the income panel's y.
            var incomeSize = _parentSubState.UiAnimationControllerBase.GetObjectSize(_incomePanel);

            _panelPosition = new float[cPanelPositionCount];
            _panelPosition[cLeftPosX] = -incomeSize.x;
            _panelPosition[cRightPosX] = 1f + incomeSize.x;
            _panelPosition[cPosY] = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_incomePanel).y;

            // The popup is parked above the top edge by its own height, so it can slide down into
            // view at y 1.
            var financeTopPositon = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_financePanel).y;
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_financePanel, cHorizontalCenter, financeTopPositon);

            // Every subpanel starts parked at the right-hand position.
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
                _summaryPanel,
                _panelPosition[cRightPosX],
                _panelPosition[cPosY]
            );
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
                _incomePanel,
                _panelPosition[cRightPosX],
                _panelPosition[cPosY]
            );
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
                _expensesPanel,
                _panelPosition[cRightPosX],
                _panelPosition[cPosY]
            );
        }

        private void FillCoinsData() {

            // Recorded only once; ShowCoins places the coins from these stored values each time
            // they appear.
            if (!_cointPositionsInitialized) {
                _coinPosition = new Vector2[_coinsObjects.Length];
                _topCoinPosition = new float[_coinsObjects.Length];

                for (int i = 0; i < _coinsObjects.Length; i++) {
                    var position = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_coinsObjects[i]);
                    _coinPosition[i] = position;
                    _topCoinPosition[i] = position.y + cCoinAnimPosition;
                }
                _cointPositionsInitialized = true;
            }
        }

        private void SwitchPanel(int panelIndex) {
            // A repeat click on the centred panel does nothing, except at scene start, when the
            // summary must be brought in even though the index is already 0.
            if (_currentPanelIndex == panelIndex && !_startScene)
                return;

            _startScene = false;
            // Input stays locked until OnSwitchEnded, after the coins and panels have finished
            // moving.
            EnableInputLock(true);
            OnSwitchStarted(panelIndex);
        }

        private void OnSwitchStarted(int panelIndex) {

            // Coins are hidden first and the panels move from the hide callback; with no coins
            // shown, the panels move at once.
            if (_coinsEnabled)
                HideCoins(() => {
                    MovePanels(panelIndex);
                });
            else
                MovePanels(panelIndex);
        }

        private void MovePanels(int panelIndex) {
            // The outgoing panel leaves toward the side away from the target. Moving to a higher
            // index, such as summary 0 to income 1, sends summary left while income moves to the
            // centre.
            var index = _currentPanelIndex < panelIndex ? cLeftPosX : cRightPosX;
            _parentSubState.UiAnimationControllerBase.MoveObject(
                _panels[_currentPanelIndex],
                cAnimationTime,
                _panelPosition[index],
                _panelPosition[cPosY],
                null
            );
            
            // Only the incoming panel's move calls OnSwitchEnded, so the switch completes when
            // that panel reaches the centre.
            _parentSubState.UiAnimationControllerBase.MoveObject(
                _panels[panelIndex],
                cAnimationTime,
                cHorizontalCenter,
                _panelPosition[cPosY],
                () => { OnSwitchEnded(panelIndex); }
            );
            
            // A jump between summary and expenses skips income, which is snapped to the side the
            // outgoing panel exits toward. Going 0 to 2 puts income on the left, so a later 2 to 1
            // brings it in from the left, matching the panel order.
            if (Mathf.Abs(panelIndex - _currentPanelIndex) > 1) {
                _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(
                    _panels[cIncomeIndex],
                    _panelPosition[index],
                    _panelPosition[cPosY]
                );
            }
        }

        private void OnSwitchEnded(int index) {
            // The coins return only on the summary panel, and input unlocks after they have
            // appeared.
            _currentPanelIndex = index;
            if (_currentPanelIndex == cSummaryIndex)
                ShowCoins(() => { EnableInputLock(false); });
            else
                EnableInputLock(false);
        }

        #region Coins animation logic

        private void ShowCoins(System.Action callback = null) {
            for (int i = 0; i < _coinsObjects.Length; i++) {
                // Each coin starts cCoinAnimPosition above its resting y, then moves down by the
                // same amount while scaling and fading in.
                _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_coinsObjects[i], _coinPosition[i].x, _topCoinPosition[i]);
            }

            _parentSubState.UiAnimationControllerBase.MoveObjectGroup(cCoinAnimationTime, cCoinAnimationDelay, 0f, -cCoinAnimPosition, _coinsObjects);
            ShowObjects(_coinsObjects, cCoinAnimationDelay, () => {
                // _coinsEnabled becomes true only when the fade-in completes.
                _coinsEnabled = true;
                ProcessCallback(callback);
            });
        }

        private void HideCoins(System.Action callback = null) {
            // cCoinAnimationTime is passed as the delay argument here. _coinsEnabled turns false
            // once the coins have faded out.
            HideObjects(_coinsObjects, cCoinAnimationTime, () => {
                _coinsEnabled = false;
                ProcessCallback(callback);
            });
        }

        private void StartScene() {
            // The lock is released as soon as the calls above return, not when the popup finishes.
            // SwitchPanel locks input again when the popup's move callback starts the summary
            // switch.
            EnableInputLock(true);
            ShowFinancePanel(true, () => {
                SwitchPanel(cSummaryIndex);
            });
            EnableInputLock(false);
        }

        private void EndScene(System.Action callback = null) {
            // Input stays locked through the whole exit, and EndSceneActions unlocks it.
            EnableInputLock(true);

            if (_coinsEnabled)
                HideCoins(() => {
                    ShowFinancePanel(false, () => {
                        EndSceneActions(callback);
                    });
                });
            else
                ShowFinancePanel(false, () => {
                    EndSceneActions(callback);
                });
        }

        private void EndSceneActions(System.Action callback) {
            EnableInputLock(false);
            // Restores _startScene and the toggles to the summary, so the next opening behaves as
            // a fresh scene.
            _startScene = true;
            _summaryTrigger.isOn = true;
            _incomeTrigger.isOn = false;
            _expensesTrigger.isOn = false;
            ProcessCallback(callback);
        }

        private void EnableInputLock(bool enable) {
            // As the last sibling, the fading panel draws over its siblings and catches input; as
            // the first sibling it sits behind them.
            _fadingPanel.SetActive(enable);

            if (enable)
                _fadingPanel.transform.SetAsLastSibling();
            else
                _fadingPanel.transform.SetAsFirstSibling();
        }

        #endregion

        private void ShowFinancePanel(bool showPanel, System.Action callback = null) {
            if (showPanel) {
                // Opening fades the shadow to cShadowFade and scales it in over cShadowTime, while
                // the popup moves to the horizontal centre at y 1. Only the popup move carries the
                // callback.
                _parentSubState.UiAnimationControllerBase.FadeObject(
                    _shadowImage.gameObject,
                    cShadowTime,
                    cShadowFade,
                    null
                );
                _parentSubState.UiAnimationControllerBase.ScaleObject(
                    _shadowImage.gameObject,
                    cShadowTime,
                    true,
                    true,
                    null
                );
                _parentSubState.UiAnimationControllerBase.MoveObject(
                    _financePanel,
                    cAnimationTime,
                    cHorizontalCenter,
                    1f,
                    callback
                );
            }
            else {
                // Closing fades the shadow to zero, scales it out and moves the popup off the
                // screen upward. Again the callback follows the popup move.
                _parentSubState.UiAnimationControllerBase.FadeObject(
                    _shadowImage.gameObject,
                    cShadowTime,
                    0f,
                    null
                );
                _parentSubState.UiAnimationControllerBase.ScaleObject(
                    _shadowImage.gameObject,
                    cShadowTime,
                    false,
                    true,
                    null
                );
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(
                    _financePanel,
                    cAnimationTime,
                    UiAnimationController.EMoveDirection.Up,
                    callback
                );
            }
        }

        private void ProcessCallback(System.Action callback) {
            if (callback != null)
                callback();
        }

        private void UpdateFinanceText() {
            // Each value's sign symbol and absolute value are formatted separately. The income and
            // expense strings also fill the summary panel's copies.
            var summary = _parentSubState.UserGameDataController.UserFinances.Summary;
            var income = _parentSubState.UserGameDataController.UserFinances.Income;
            var expenses = _parentSubState.UserGameDataController.UserFinances.Expenses;

            var summarySign = GetValueSign(summary);
            var incomeSign = GetValueSign(income);
            var expensesSign = GetValueSign(expenses);

            var summaryText = string.Format(cFinanceTextFormat, summarySign, Mathf.Abs(summary));
            var incomeText = string.Format(cFinanceTextFormat, incomeSign, Mathf.Abs(income));
            var expensesText = string.Format(cFinanceTextFormat, expensesSign, Mathf.Abs(expenses));

            _summaryText.text = summaryText;
            _incomeText.text = incomeText;
            _expensesText.text = expensesText;
            _summaryIncomeText.text = incomeText;
            _summaryExpensesText.text = expensesText;
        }
    }
}
