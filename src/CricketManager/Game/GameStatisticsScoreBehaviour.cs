/*
 * Shows a finished match's result card: league name, finish date, both teams' names and scores,
 * win/lose backgrounds and downloaded logos. ResetSceneState fills every label from the parent
 * GameStatisticsScoreState's MatchData. It then loads the host logo, then the guest logo, and only
 * after both have loaded does it animate the panels in and let the share popup appear. FinishScene
 * plays the reverse movement through EndScene. The money panel's currency button leaves for the
 * shop state behind a splash screen and carries the match data along.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameStatisticsScoreBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Day, month and year with no padding, so day 5 of month 3 gives "5.3." followed by the
        /// year.
        /// </summary>
        private const string cDateFormat = "{0}.{1}.{2}";
        /// <summary>
        /// cAnimationTime is used for the innings groups' scale; cMovementTime is used for the
        /// panel moves and the match panel's scale.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        private const float cMovementTime = 0.3f;
        /// <summary>
        /// Horizontal targets for the league panel: 0.5 when shown, 2 when moved away.
        /// </summary>
        private const float cCenterPosition = 0.5f;
        private const float cOutOfScreenPosition = 2f;
        /// <summary>
        /// Shown in place of the league name when MatchData.LeagueType is null or empty.
        /// </summary>
        private const string cNoLeague = "MATCH RESULT";
        private const string cWinText = "WIN";
        private const string cLoseText = "LOSE";

        [SerializeField] private MoneyPanel _moneyPanel;
        /// <summary>
        /// Each texture set is indexed by result, 0 for a win and 1 for a loss, so each needs at
        /// least two entries.
        /// </summary>
        [SerializeField] private Texture2D[] _logoBackgroundTop;
        [SerializeField] private Texture2D[] _logoBackgroundBot;
        [Header("League panel")]
        [SerializeField] private GameObject _leaguePanel;
        [SerializeField] private Text _leagueName;
        [SerializeField] private Text _matchDate;
        [Header("Match panel")]
        [SerializeField] private GameObject _matchPanel;
        [SerializeField] private Image _firstTeamLogo;
        [SerializeField] private Text _firstTeamName;
        [SerializeField] private Text _firstTeamFirstInning;
        [SerializeField] private Text _firstTeamSecondInning;
        [SerializeField] private Image _secondTeamLogo;
        [SerializeField] private Text _secondTeamName;
        [SerializeField] private Text _secondTeamFirstInning;
        [SerializeField] private Text _secondTeamSecondInning;
        [SerializeField] private GameObject _firstInning;
        [SerializeField] private GameObject _secondInning;
        /// <summary>
        /// Placeholder behind each logo; it is hidden once that team's sprite arrives.
        /// </summary>
        [SerializeField] private RawImage _firstTeamLogoBg;
        [SerializeField] private RawImage _secondTeamLogoBg;
        /// <summary>
        /// These arrays are indexed 0 for the host team and 1 for the guest team.
        /// </summary>
        [SerializeField] private RawImage[] _topBackgroundImage;
        [SerializeField] private RawImage[] _leftBackgroundImage;
        [SerializeField] private RawImage[] _rightBackgroundImage;
        [SerializeField] private Text[] _backgroundText;

        /// <summary>
        /// Cached in OnSceneEnabled; every other method reaches match data and controllers through
        /// it, so OnSceneEnabled must run before them.
        /// </summary>
        private GameStatisticsScoreState _parentSubState;

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<GameStatisticsScoreState>();
        }

        protected override void ProcessSceneStart(System.Action callback)
        {
            base.ProcessSceneStart(callback);

            AppRoot.LogScreen("Win_screen_score");
        }

        public override void FinishScene(System.Action callback)
        {
            base.FinishScene(callback);

            EndScene(callback);
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);

            _leagueName.text = string.IsNullOrEmpty(_parentSubState.MatchData.LeagueType) ? cNoLeague : _parentSubState.MatchData.LeagueType;
            _matchDate.text = string.Format(cDateFormat, _parentSubState.MatchData.FinishedAt.Day, _parentSubState.MatchData.FinishedAt.Month, _parentSubState.MatchData.FinishedAt.Year);

            // The host uses slot 0 of the background arrays and the guest uses slot 1.
            SetTeamBackgroundImages(true, _parentSubState.MatchData.HostTeam.IsWinner);
            _firstTeamName.text = _parentSubState.MatchData.HostTeam.TeamName;
            _firstTeamFirstInning.text = System.Convert.ToString(_parentSubState.MatchData.HostTeam.Runs);
            _firstTeamSecondInning.text = System.Convert.ToString(_parentSubState.MatchData.GuestTeam.Wickets);

            SetTeamBackgroundImages(false, _parentSubState.MatchData.GuestTeam.IsWinner);
            _secondTeamName.text = _parentSubState.MatchData.GuestTeam.TeamName;
            _secondTeamFirstInning.text = System.Convert.ToString(_parentSubState.MatchData.HostTeam.Wickets);
            _secondTeamSecondInning.text = System.Convert.ToString(_parentSubState.MatchData.GuestTeam.Runs);

            // Both innings groups start collapsed so that ShowMatchPanelContent can scale them in
            // after the match panel appears.
            _firstInning.transform.localScale = Vector3.zero;
            _secondInning.transform.localScale = Vector3.zero;

            // The logos load one after the other. The panels animate in only after both sprite
            // callbacks have run, and sharing is allowed only once the show animation has
            // finished.
            GetTeamSprite(_parentSubState.MatchData.HostTeam, true, () => {
                GetTeamSprite(_parentSubState.MatchData.GuestTeam, false, () => {
                    ShowPanels(true, () => {
                        _parentSubState.ShareController.CanShowPopup = true;
                    });
                });
            });
        }

        #region Private methods

        /// <summary>
        /// Chooses the slot by team and the texture by result. For example, a losing guest gets the
        /// index-1 textures in slot 1 of the top, left and right images, and its label reads LOSE.
        /// Both side images use the bottom texture set.
        /// </summary>
        private void SetTeamBackgroundImages(bool firstTeam, bool won)
        {
            int firstTeamIndex = firstTeam ? 0 : 1;
            int wonIndex = won ? 0 : 1;

            _topBackgroundImage[firstTeamIndex].texture = _logoBackgroundTop[wonIndex];
            _leftBackgroundImage[firstTeamIndex].texture = _logoBackgroundBot[wonIndex];
            _rightBackgroundImage[firstTeamIndex].texture = _logoBackgroundBot[wonIndex];
            _backgroundText[firstTeamIndex].text = won ? cWinText : cLoseText;
        }

        private void GetTeamSprite(TeamStatisticsData teamData, bool isHost, System.Action callback)
        {
            _parentSubState.UserGameDataController.GetSprite(
                    teamData.LogoUrl,
                    (url, sprite) =>
                    {
                        // Stored on the team data, where GameStatisticsStatsBehaviour reads it for
                        // its own logos.
                        teamData.Logo = sprite;
                        Image logoImage = isHost ? _firstTeamLogo : _secondTeamLogo;
                        logoImage.sprite = sprite;

                        RawImage bgImage = isHost ? _firstTeamLogoBg : _secondTeamLogoBg;
                        // Swaps the placeholder for the real logo.
                        bgImage.gameObject.SetActive(false);
                        logoImage.enabled = true;

                        // Called only from inside the sprite callback, which is what puts the
                        // downloads in sequence in ResetSceneState.
                        callback.Invoke();
                    });
        }

        private void ShowPanels(bool show, System.Action callback = null)
        {
            float movingPosition = show ? cCenterPosition : cOutOfScreenPosition;
            // The league panel moves only horizontally; its current y is read and kept.
            float yPosition = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_leaguePanel).y;

            if (show)
            {
                // Showing moves the money panel to its current x and to 1 on the vertical axis;
                // hiding sends it out through the top.
                float moneyOriginalPosition = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_moneyPanel.PanelGameObject).x;

                _parentSubState.UiAnimationControllerV2.MoveObject(_moneyPanel.PanelGameObject, cMovementTime, moneyOriginalPosition, 1f);
            }
            else
            {
                _parentSubState.UiAnimationControllerV2.MoveObjectOutOfScreen(_moneyPanel.PanelGameObject, cMovementTime, UiAnimationController.EMoveDirection.Top);
            }

            _parentSubState.UiAnimationControllerV2.MoveObject(_leaguePanel, cMovementTime, movingPosition, yPosition);
            // The match panel finishes scaling before its innings content is scaled. The caller's
            // callback is passed to that last animation, so it fires at the very end.
            _parentSubState.UiAnimationControllerV2.ScaleObject(_matchPanel, cMovementTime, show, true, () => {
                ShowMatchPanelContent(callback);
            });
        }

        private void ShowMatchPanelContent(System.Action callback)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, callback, _firstInning, _secondInning);
        }

        private void EndScene(System.Action callback = null)
        {
            // Hides by running ShowPanels with false, so FinishScene's callback reaches the end of
            // that chain.
            ShowPanels(false, callback);
        }

        /// <summary>
        /// The currency type is not read, so every currency button opens the shop the same way.
        /// </summary>
        private void OnAddCurrencyClicked(ECurrencyType type)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.SplashScreen.ShowLevelSplashScreen(() =>
            {
                // The shop state is set on the parent state switcher only after the splash
                // screen's callback runs, with the match data and the back-scene type as its
                // arguments.
                _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(GameStatisticsRootState), new object[] { _parentSubState.MatchData, _parentSubState.BackSceneType });
            });
        }

        #endregion
    }
}
