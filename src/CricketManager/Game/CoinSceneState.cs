/*
 * Runs the pre-match coin toss and the choice of batting side as one Unity coroutine. Each frame
 * it polls two sources: the match data, whose State changes outside this class, and the private
 * _state, which the view's animation callbacks advance. OnRootLevelStarted fetches the
 * CoinSceneBehaviour and starts CoinExecutionFlow. The player's clicks go to the server through
 * WebSocketConnection. The flow shows a choice panel or a waiting panel depending on who chooses,
 * plays the toss and shows its result. It then runs the role choice the same way, shows the
 * batting result and hands off to StrategyRootState.
 */
using System;
using System.Collections;

using UnityEngine;
using SimpleJSON;

using static CricketManager.Game.ServerApiData;

namespace CricketManager.Game {

    /// <summary>
    /// Coin scene state.
    /// </summary>
    public class CoinSceneState
        : CricketManagerState {

        /// <summary>
        /// Coin executionstates.
        /// </summary>
        private enum ECoinState {

            /// <summary>
            /// The flow sets these in declaration order. Each is written by a view callback, and
            /// most are waited on by CoinExecutionFlow, so the next step begins only after the
            /// previous animation has ended.
            /// </summary>
            ReadyForCoinToss,
            InCoinToss,
            ReadyToShowTossResult,
            TossResultShown,
            ReadyForTeamRole,
            InTeamRole,
            ReadyToShowRole,
            TeamRoleShown
        }

        // panel show time
        private const float cResultShowTime = 3f;

        #region Private fields

        /// <summary>
        /// Behaviour holder.
        /// </summary>
        private CoinSceneBehaviour _view;

        /// <summary>
        /// Current scene state.
        /// </summary>
        private ECoinState _state = ECoinState.ReadyForCoinToss;

        private bool _isHeadChosen;

        /// <summary>
        /// {0} is filled with the opponent team's name on the waiting panels shown while the other
        /// side chooses the coin side or the batting role.
        /// </summary>
        private const string cWaitOpponentText = "Wait, {0} chooses head or tail";
        private const string cWaitStrategyTypeText = "Wait, {0} chooses batting or bowling side";

        #endregion
        
        #region Properties

        /// <summary>
        /// Resolved from the dependency container in OnPush.
        /// </summary>
        public IResourcesManager ResourcesManager { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Sends the player's pick to the server as "heads" or "tails" for the current match. This
        /// does not touch _state; the flow moves on only when the match data reaches the next
        /// state.
        /// </summary>
        public void OnCoinSideClicked(bool isHead) {

            _isHeadChosen = isHead;
            WebSocketConnection
                .SendCoinToss(DataController.Match.CurrentMatchData.MatchId, 
                                isHead ? "heads" : "tails");
        }

        /// <summary>
        /// Sends "bat" or "field" for the current match. As with the coin side, the flow reacts
        /// only when the match reaches the Strategy state.
        /// </summary>
        public void OnTeamRoleClicked(bool isBatting) {

            WebSocketConnection
                .SendGameType(DataController.Match.CurrentMatchData.MatchId,
                              isBatting ? "bat" : "field");
        }

        #endregion

        #region Event responces

        #region Common logic

        /// <summary>
        /// Resetting _state to ReadyForCoinToss lets the flow pass its first wait on match
        /// readiness, which requires that value.
        /// </summary>
        protected override void OnRootLevelStarted() {

            _view = GetLevelBehaviour<CoinSceneBehaviour>();
            StartCoroutine(CoinExecutionFlow());
            _state = ECoinState.ReadyForCoinToss;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// isWin is true only when "tossResult" reads exactly "won", so any other string, including
        /// the null default passed to ReadJsonString, counts as a loss. teamId comes from the
        /// "teamId" of the nested "coinSideChooserTeam" object, with 0 passed as the fallback.
        /// </summary>
        public void DeserializeCoinSideChooseResult(JSONNode node, out bool isWin, out int teamId) {

            var nodeWinStatus = JsonDeserializationHelper.GetDataNode(typeof(CoinTossResult),
                                    node, "tossResult", false);
            var wonResult = JsonDeserializationHelper.ReadJsonString(nodeWinStatus, null);
            isWin = wonResult == "won";

            var nodeSideChooser = JsonDeserializationHelper.GetDataNode(typeof(CoinTossResult),
                                      node, "coinSideChooserTeam", false);
            var teamIdNode = JsonDeserializationHelper.GetDataNode(typeof(CoinTossResult),
                                 nodeSideChooser, "teamId", false);
            teamId = JsonDeserializationHelper.ReadJsonInt(teamIdNode, 0);
        }

        /// <summary>
        /// Overwrites both ref strings with the roles read from "teamRoleForChooserTeam" and
        /// "teamRoleForRivalTeam", with null passed as the default.
        /// </summary>
        public void DeserializeGameTypeResult(JSONNode node, ref string chooserResult,
                 ref string rivalResult) {

            var nodeChooserResult = JsonDeserializationHelper.GetDataNode(typeof(CoinTossResult),
                                        node, "teamRoleForChooserTeam", false);
            var nodeRivalResult = JsonDeserializationHelper.GetDataNode(typeof(CoinTossResult),
                                      node, "teamRoleForRivalTeam", false);
            chooserResult = JsonDeserializationHelper.ReadJsonString(nodeChooserResult, null);
            rivalResult = JsonDeserializationHelper.ReadJsonString(nodeRivalResult, null);
        }

        /// <summary>
        /// Builds a TeamInfo from sourceNode alone. Team id, name, won and lost counts come from
        /// the top level, and user id and online flag from its "userInfo" child. Numbers fall back
        /// to the 0 passed to ReadJsonInt.
        /// </summary>
        public TeamInfo ProcessCoinSideChooser(JSONNode parentNode, JSONNode sourceNode) {

            var teamIdNode = JsonDeserializationHelper.GetChildNode(sourceNode, "teamId", true);
            var teamNameNode = JsonDeserializationHelper.GetChildNode(sourceNode, "name", true);
            var wonNode = JsonDeserializationHelper.GetChildNode(sourceNode, "won", true);
            var lostNode = JsonDeserializationHelper.GetChildNode(sourceNode, "lost", true);

            var userInfoNode = JsonDeserializationHelper.GetChildNode(sourceNode, "userInfo", true);
            var userIdNode = JsonDeserializationHelper.GetChildNode(userInfoNode, "userId", true);
            var isOnlineNode = JsonDeserializationHelper.GetChildNode(userInfoNode, "isOnline", true);

            var teamInfo = new TeamInfo {
                UserInfo = new TeamUserInfo(),
                TeamId = JsonDeserializationHelper.ReadJsonInt(teamIdNode, 0),
                TeamName = JsonDeserializationHelper.ReadJsonString(teamNameNode, null),
                Won = JsonDeserializationHelper.ReadJsonInt(wonNode, 0),
                Loss = JsonDeserializationHelper.ReadJsonInt(lostNode, 0)
            };
            // UserInfo is created in the initializer above, so these assignments have an object to
            // fill.
            teamInfo.UserInfo.UserId = JsonDeserializationHelper.ReadJsonInt(userIdNode, 0);
            teamInfo.UserInfo.IsOnline = JsonDeserializationHelper.ReadJsonBool(isOnlineNode);

            return teamInfo;
        }

        #endregion

        /// <summary>
        /// Raises the state push event.
        /// </summary>
        /// <param name="args">Arguments.</param>
        protected override void OnPush(object[] args) {
            base.OnPush(args);

            DataController.UserInfo.IsInGame = true;

            // resolve dependencies
            ResourcesManager = ResolveDependency<IResourcesManager>();
            AppRoot.LogScreen("Coin_toss");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Processes the coin toss.
        /// </summary>
        /// <returns>The coin toss.</returns>
        private IEnumerator CoinExecutionFlow() {

            // load sprites
            yield return StartCoroutine(_view.LoadCoinSprites());

            // wait for data
            while (DataController.Match.CurrentMatchData == null) {

                // Polls once per frame until match data exists. The reference is then captured
                // once, so all later checks read this same object.
                yield return null;
            }
            var match = DataController.Match.CurrentMatchData;
            // All three conditions must hold together; the last one is satisfied by the reset in
            // OnRootLevelStarted.
            while (match.State != EMatchState.CoinToss
                || !match.IsCoinTossTimerStarted
                || _state != ECoinState.ReadyForCoinToss) {

                yield return null;
            }

            // show current choose panel
            if (match.IsChoosingCoinSide) {

                // The player picks the side on a panel counting down to CoinSideTimerEnd, and its
                // shown callback moves _state to InCoinToss.
                _view.ShowPanel(true, true, match.CoinSideTimerEnd, () => {

                    _state = ECoinState.InCoinToss;
                });
            }
            else {

                // Otherwise the opponent picks and a waiting panel names them. Either branch ends
                // in InCoinToss, which the next wait requires.
                _view.ShowWaitingPanel(true,
                  string.Format(cWaitOpponentText, match.OpponentTeam.TeamName),
                    () => {

                        _state = ECoinState.InCoinToss;
                });
            }
            
            // wait for server to confirm
            while (match.State != EMatchState.ChooseTeamRole
                || _state != ECoinState.InCoinToss) {

                // Waits for both the server move to ChooseTeamRole and the panel's show callback.
                // After this, isHeadWon is the XOR of three flags. For the choosing player who
                // picked heads and won, true^true^true gives true (heads). If that player lost,
                // true^true^false gives false (tails).
                yield return null;
            }

            // start finishing spin
            _view.CanFinishCoinSpin = true;

            // calculate final side
            var isHeadWon = match.IsChoosingCoinSide ^ match.IsHeadsChosen ^ match.IsWonCoinToss;

            // hide current panel
            if (match.IsChoosingCoinSide) {

                // move coin for toss
                _view.MoveCoinForToss(match.IsHeadsChosen, isHeadWon,
                    () => {

                        // change state
                        _state = ECoinState.ReadyToShowTossResult;
                    });

                // The coin move starts before the panel hides, so for the choosing player both
                // animations run together. The null callback leaves the state change to the coin
                // move.
                _view.ShowPanel(false, true, match.CoinSideTimerEnd, null);
            }
            else {

                // For the waiting player the coin move goes into the waiting panel's hide
                // callback, so the toss starts only after that panel is gone.
                Action showAnimation = () => {

                    _view.MoveCoinForToss(match.IsHeadsChosen, isHeadWon,
                        () => {

                            // change state
                            _state = ECoinState.ReadyToShowTossResult;
                        });
                };

                _view.ShowWaitingPanel(false, showAnimation);
            }

            // wait for state change
            while (_state != ECoinState.ReadyToShowTossResult) {

                yield return null;
            }
            
            // show coin toss result
            _view.ShowTossResult(true, match.IsWonCoinToss, () => {

                // change state
                _state = ECoinState.TossResultShown;
            });

            // wait for state change
            while (_state != ECoinState.TossResultShown) {

                // TossResultShown only means the result panel has finished appearing. The fixed
                // delay below then keeps it on screen for cResultShowTime, 3 seconds.
                yield return null;
            }

            // wait
            yield return new WaitForSeconds(cResultShowTime);

            // wait for server data
            while (match.State != EMatchState.ChooseTeamRole) {

                // Re-checks for the team-role phase before hiding the result and offering roles.
                yield return null;
            }
            
            // hide coin toss result
            _view.ShowTossResult(false, match.IsWonCoinToss,
                () => {

                    // change state
                    _state = ECoinState.ReadyForTeamRole;
                });
            
            // wait for state change
            while (_state != ECoinState.ReadyForTeamRole) {

                yield return null;
            }
            
            // show current panel
            if (match.IsWonCoinToss) {

                // The toss winner picks the role on a panel counting down to TeamRoleTimerEnd; the
                // loser sees a waiting panel naming the opponent.
                _view.ShowPanel(true, false, match.TeamRoleTimerEnd, () => {

                    _state = ECoinState.InTeamRole;
                });
            }
            else {

                _view.ShowWaitingPanel(true, 
                    string.Format(cWaitStrategyTypeText, match.OpponentTeam.TeamName), 
                        () => {

                    _state = ECoinState.InTeamRole;
                });
            }

            // wait for server responce
            while (match.State != EMatchState.Strategy) {

                // Only the match reaching Strategy ends this wait; the InTeamRole value set by the
                // panel callbacks is not checked here.
                yield return null;
            }

            // hide current panel
            if (match.IsWonCoinToss) {

                // Hiding the role panel on either branch leads to ReadyToShowRole.
                _view.ShowPanel(false, false, match.TeamRoleTimerEnd, () => {

                    _state = ECoinState.ReadyToShowRole;
                });
            }
            else {

                _view.ShowWaitingPanel(false, () => {

                    _state = ECoinState.ReadyToShowRole;
                });
            }

            // wait for state change
            while (_state != ECoinState.ReadyToShowRole) {

                yield return null;
            }

            // show team role
            _view.ShowTeamRoleResult(true, match.IsFirstBatting, () => {

                _state = ECoinState.TeamRoleShown;
            });

            // wait for state change
            while (_state != ECoinState.TeamRoleShown) {

                yield return null;
            }

            // wait
            yield return new WaitForSeconds(cResultShowTime);

            // hide team role result
            _view.ShowTeamRoleResult(false, match.IsFirstBatting, ProceedToStrategy);
        }

        /// <summary>
        /// Proceeds to strategy.
        /// </summary>
        private void ProceedToStrategy() {

            // Runs as the hide callback of the role result, so it starts after that panel has
            // gone. The state switch itself waits for the splash screen's callback.
            SplashScreen.ShowLevelSplashScreen(() => {

                _stateManager.SetState<StrategyRootState>();
            });
        }

        #endregion
    }
}
