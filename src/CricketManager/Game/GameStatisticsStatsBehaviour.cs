/*
 * Shows per-team batting and bowling tables for a finished match. A toggle tab picks the first or
 * second innings, and two panel buttons pick the host (left) or guest (right) team. Two flags,
 * _isLeftPanelShown and _isLeftBattingText, hold the current choice so each input can work out
 * whether the selected team batted or bowled. ProcessSceneStart runs a chained intro (panel, team
 * badges, left panel, labels, host table), and FinishScene moves the toggle away and shrinks the
 * panel. Bowling rows are cloned from a reference item into a scroll view, while batting rows fill
 * fixed label arrays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameStatisticsStatsBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationTime = 0.1f;
        private const float cMoveTime = 0.3f;
        private const string cBattingTeam = "BATTING TEAM";
        private const string cBowlingTeam = "BOWLING TEAM";
        /// <summary>
        /// Two decimals, so an economy rate of 4.5 shows as "4.50".
        /// </summary>
        private const string cRunRateTextFormat = "0.00";

        [SerializeField] private ToggleTab _toggleTab;
        [Header("Stats panel")]
        [SerializeField] private GameObject _statsPanel;
        [SerializeField] private GameObject _firstTeam;
        [SerializeField] private GameObject _secondTeam;
        [SerializeField] private Image _firstTeamLogo;
        [SerializeField] private Text _firstTeamName;
        [SerializeField] private Image _secondTeamLogo;
        [SerializeField] private Text _secondTeamName;
        [SerializeField] private CanvasGroup _leftPanel;
        [SerializeField] private CanvasGroup _rightPanel;
        [SerializeField] private Text _leftText;
        [SerializeField] private Text _rightText;
        [Header("Bowling panel")]
        [SerializeField] private CanvasGroup _bowlingData;
        /// <summary>
        /// Template row: its labels are written first, then the whole object is cloned once for
        /// each bowler.
        /// </summary>
        [SerializeField] private GameObject _referenceBowlingItem;
        [SerializeField] private ScrollRect _bowlingScrollRect;
        [SerializeField] private Text _referencePlayerName;
        [SerializeField] private Text _referenceOvers;
        [SerializeField] private Text _referenceMaidens;
        [SerializeField] private Text _referenceRuns;
        [SerializeField] private Text _referenceWickets;
        [SerializeField] private Text _referenceRunRate;
        [Header("Batting panel")]
        [SerializeField] private CanvasGroup _battingData;
        /// <summary>
        /// Fixed slots; the length of the names array sets how many batters are shown.
        /// </summary>
        [SerializeField] private Text[] _battingPlayerNames;
        [SerializeField] private Text[] _battingPlayerScores;

        private GameStatisticsStatsState _parentSubState;
        /// <summary>
        /// True while the host (left) panel is the visible one.
        /// </summary>
        private bool _isLeftPanelShown;
        /// <summary>
        /// True when the left label reads BATTING TEAM, meaning the host side batted in the
        /// selected innings.
        /// </summary>
        private bool _isLeftBattingText;

        /// <summary>
        /// True selects the host team and false selects the guest team.
        /// </summary>
        public void OnPanelButtonClick(bool leftClicked)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            ShowLeftTeam(leftClicked, _parentSubState.MatchData, null);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<GameStatisticsStatsState>();

            _toggleTab.SubscribeOnToggleClick(ProcessToggleClick);
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            // Back to the first-innings tab, which matches the host first-innings table that
            // ProcessSceneStart shows.
            _toggleTab.ResetTab(0);
            _firstTeam.transform.localScale = Vector3.zero;
            _secondTeam.transform.localScale = Vector3.zero;
            _firstTeamName.text = _parentSubState.MatchData.HostTeam.TeamName;
            _secondTeamName.text = _parentSubState.MatchData.GuestTeam.TeamName;

            // White with zero alpha keeps the labels invisible until SetLeftTextAsBatting fades
            // them in.
            Color transparentLetters = Color.white;
            transparentLetters.a = 0f;
            _leftText.color = transparentLetters;
            _rightText.color = transparentLetters;

            _leftPanel.alpha = 0f;
            _rightPanel.alpha = 0f;
            _bowlingData.alpha = 0f;
            _battingData.alpha = 0f;
            // The logos come from TeamStatisticsData.Logo, which the score screen sets when its
            // sprite download completes.
            _firstTeamLogo.sprite = _parentSubState.MatchData.HostTeam.Logo;
            _secondTeamLogo.sprite = _parentSubState.MatchData.GuestTeam.Logo;
        }

        protected override void ProcessSceneStart(System.Action callback)
        {
            base.ProcessSceneStart(callback);

            // The toggle slides in alongside the intro chain, not as one of its steps.
            ShowTogglePanel(true);
            ShowPanel(true, () => {
                ShowTeams(true, () => {
                    ShowLeftPanel(true, () => {
                        // The host team is on the left. If it batted first, its batting table
                        // appears; otherwise its bowling table appears, which matches the
                        // first-innings tab.
                        SetLeftTextAsBatting(_parentSubState.MatchData.HostTeam.FirstInningBatting);
                        ShowBattingData(_parentSubState.MatchData.HostTeam.FirstInningBatting, _parentSubState.MatchData.HostTeam);
                    });
                });
            });

            AppRoot.LogScreen("Win_screen_statistic");
        }

        public override void FinishScene(System.Action callback)
        {
            // Only the toggle move carries the callback; the panel shrink runs alongside it
            // without one.
            ShowTogglePanel(false, callback);
            ShowPanel(false);
        }

        #region Private methods

        private void ProcessToggleClick(bool correct, int index)
        {
            // Clicks that arrive with correct set to false are ignored entirely, including the
            // sound.
            if (correct)
            {
                _parentSubState.SoundController.PlayButtonClickSound();

                bool firstMatchSelected = index == 0;
                ShowFirstInning(firstMatchSelected, _parentSubState.MatchData);
            }
        }

        private void SetLeftTextAsBatting(bool leftAsBatting, System.Action callback = null)
        {
            // Set before the animation starts, so a panel click during the fade already sees the
            // new side.
            _isLeftBattingText = leftAsBatting;

            // Fades both labels out, swaps their texts while they are hidden, then fades them back
            // in and calls the callback.
            _parentSubState.UiAnimationControllerV2.FadeObjectGroup(cAnimationTime, 0f, 0f, () => {
                _leftText.text = leftAsBatting ? cBattingTeam : cBowlingTeam;
                _rightText.text = leftAsBatting ? cBowlingTeam : cBattingTeam;

                _parentSubState.UiAnimationControllerV2.FadeObjectGroup(cAnimationTime, 0f, 1f, callback, _leftText.gameObject, _rightText.gameObject);

            }, _leftText.gameObject, _rightText.gameObject);
        }

        private void ShowLeftPanel(bool showLeft, System.Action callback = null)
        {
            _isLeftPanelShown = showLeft;
            // Raycasts switch at once, so the panel fading out stops taking clicks while the other
            // fades in after it.
            CanvasGroup hiding = showLeft ? _rightPanel : _leftPanel;
            CanvasGroup showing = showLeft ? _leftPanel : _rightPanel;
            hiding.blocksRaycasts = false;
            showing.blocksRaycasts = true;

            _parentSubState.UiAnimationControllerV2.FadeUiElement(hiding, cAnimationTime, 0f, () => {
                _parentSubState.UiAnimationControllerV2.FadeUiElement(showing, cAnimationTime, 1f, callback);
            });
        }

        private void ShowTeams(bool show, System.Action callback = null)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, 0f, show, callback, _firstTeam, _secondTeam);
        }

        private void GenerateBowlingData(StatisticsBowlingItem[] playersData)
        {
            // Old rows are removed first so that switching tables does not pile up rows.
            ClearBowlingData();

            for (int i = 0; i < playersData.Length; i++)
            {
                // The reference labels are written before each Instantiate call, because
                // Instantiate copies the object as it is at that moment.
                _referencePlayerName.text = playersData[i].PlayerName;
                _referenceOvers.text = System.Convert.ToString(playersData[i].Overs);
                _referenceMaidens.text = System.Convert.ToString(playersData[i].Maidens);
                _referenceRuns.text = System.Convert.ToString(playersData[i].Runs);
                _referenceWickets.text = System.Convert.ToString(playersData[i].Wickets);
                _referenceRunRate.text = playersData[i].EconomyRate.ToString(cRunRateTextFormat);

                GameObject newBowlingItem = Instantiate(_referenceBowlingItem);

                // SetParent keeps world scale by default, so the local scale is set back to one
                // after reparenting.
                newBowlingItem.transform.SetParent(_bowlingScrollRect.content);
                newBowlingItem.transform.localScale = Vector3.one;
            }

            // Resets the content's vertical offset so the new list does not start at the previous
            // scroll position.
            Vector3 scrollRectPosition = _bowlingScrollRect.content.transform.localPosition;
            scrollRectPosition.y = 0f;
            _bowlingScrollRect.content.transform.localPosition = scrollRectPosition;
        }

        private void ShowTogglePanel(bool show, System.Action callback = null)
        {
            if (show)
            {
                // Showing keeps the tab's x and moves it to 1 on the vertical axis; hiding sends
                // it out through the top.
                float xPosition = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_toggleTab.gameObject).x;
                _parentSubState.UiAnimationControllerV2.MoveObject(_toggleTab.gameObject, cMoveTime, xPosition, 1f, callback);
            }
            else
            {
                _parentSubState.UiAnimationControllerV2.MoveObjectOutOfScreen(_toggleTab.gameObject, cMoveTime, UiAnimationController.EMoveDirection.Top, callback);
            }
        }

        private void ClearBowlingData()
        {
            // The child count is read once. DestroyImmediate removes each child at once, so
            // GetChild(0) returns the next remaining one; with a deferred Destroy, the same child
            // would come back on every pass.
            for (int i = _bowlingScrollRect.content.childCount, j = 0; j < i; j++)
            {
                DestroyImmediate(_bowlingScrollRect.content.GetChild(0).gameObject);
            }
        }

        private void ShowBattingData(bool showBatting, TeamStatisticsData teamData, System.Action callback = null)
        {
            CanvasGroup hiding = showBatting ? _bowlingData : _battingData;
            CanvasGroup showing = showBatting ? _battingData : _bowlingData;
            hiding.blocksRaycasts = false;
            showing.blocksRaycasts = true;

            // The table's content is rebuilt only after the old table has faded out, and then the
            // chosen one fades in. Showing batting also clears the bowling rows, while showing
            // bowling regenerates them from teamData.
            _parentSubState.UiAnimationControllerV2.FadeUiElement(hiding, cAnimationTime, 0f, () => {
                if (showBatting)
                {
                    ClearBowlingData();
                    GenerateBattingData(teamData.BattingStats);
                }
                else
                {
                    GenerateBowlingData(teamData.BowlingStats);
                }

                _parentSubState.UiAnimationControllerV2.FadeUiElement(showing, cAnimationTime, 1f, callback);
            });
        }

        private void ShowFirstInning(bool showFirstInning, MatchStatisticsData matchData, System.Action callback = null)
        {
            // Worked case: the host batted first and the first innings is selected, so
            // leftInningBatting is true. With the left panel shown, showBatting is true and the
            // host batting table appears. With the right panel shown, showBatting is false and the
            // guest's bowling table appears.
            TeamStatisticsData leftTeam = _isLeftPanelShown ? matchData.HostTeam : matchData.GuestTeam;
            bool leftInningBatting = showFirstInning == matchData.HostTeam.FirstInningBatting;
            bool showBatting = leftInningBatting == _isLeftPanelShown;

            SetLeftTextAsBatting(leftInningBatting);
            ShowBattingData(showBatting, leftTeam, callback);
        }

        private void ShowLeftTeam(bool showLeftTeam, MatchStatisticsData matchData, System.Action callback = null)
        {
            TeamStatisticsData teamData = showLeftTeam ? matchData.HostTeam : matchData.GuestTeam;
            // Worked case: the left label reads batting and the right team is clicked, so
            // showBatting is false and the guest's bowling stats are shown.
            bool showBatting = showLeftTeam == _isLeftBattingText;

            ShowBattingData(showBatting, teamData, callback);
            ShowLeftPanel(showLeftTeam);
        }

        private void ShowPanel(bool show, System.Action callback = null)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObject(_statsPanel, cAnimationTime, show, true, callback);
        }

        private void GenerateBattingData(StatisticsBattingItem[] playersData)
        {
            // playersData needs at least as many entries as _battingPlayerNames has, and
            // _battingPlayerScores at least as many slots, or indexing throws.
            for (int i = 0; i < _battingPlayerNames.Length; i++)
            {
                _battingPlayerNames[i].text = playersData[i].PlayerName;
                _battingPlayerScores[i].text = System.Convert.ToString(playersData[i].Runs);
            }
        }

        #endregion
    }
}
