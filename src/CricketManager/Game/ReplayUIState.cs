/*
 * Drives the replay screen's state. OnInitDependencies resolves the services, then OnPush reads
 * the sub-scene switcher and the state arguments to decide whether this is a stand-alone highlight
 * or a highlight shown during a match. The UI behaviour then calls back into it to leave playback,
 * open settings or mail, or go back. Each of these goes through the switcher or the splash screen,
 * so OnPush must run before any of them. SetThrowResultFromOverData rebuilds one delivery's result
 * from the stored over data.
 */
using System.Linq;
using UnityEngine;

namespace CricketManager.Game
{
    public class ReplayUIState : CricketSubstate<ReplayUIBehaviour>
    {
        #region Properties

        public IGamePlay GamePlay { get; private set; }
        public ICommonRoot CommonRoot { get; private set; }
        public ISpecialMomentImagesController SpecialMomentImages { get; private set; }
        /// <summary>
        /// MomentData, MatchStats and BackScene are set only in OnPush; they stay null for a
        /// non-highlight push with two or fewer state arguments.
        /// </summary>
        public LastOverItem MomentData { get; private set; }
        public MatchStatisticsData MatchStats { get; private set; }
        public System.Type BackScene { get; private set; }
        public EGameType GameType { get; private set; }

        /// <summary>
        /// Gets the battle over data.
        /// </summary>
        public OverData Over
        {
            // Read from the user data on every access, so it returns whatever over is current at
            // call time; it needs UserGameDataController from OnInitDependencies.
            get { return UserGameDataController.Match.CurrentMatchData.CurrentOverData; }
        }

        /// <summary>
        /// Gets a value indicating whether the highlight is shown during a match.
        /// </summary>
        public bool IsInGameHighlight { get; private set; }
        #endregion

        #region Variables

        /// <summary>
        /// Taken from args[0] in OnPush; every navigation method below dereferences it.
        /// </summary>
        private ISubSceneSwitcher _subSceneSwitcher;
        private ISplashScreen _splashScreen;
        #endregion

        #region Methods
        /// <summary>
        /// Called when Back 
        /// </summary>
        public void ProcessTrainingBackClick()
        {
            _splashScreen.ShowLevelSplashScreen(() => { _subSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>(); }, false);
        }

        /// <summary>
        /// Sends the state params.
        /// </summary>
        /// <param name="objs">The objs.</param>
        public void SendStateParams(params object[] objs)
        {
            _subSceneSwitcher.SendParams(objs);
        }

        /// <summary>
        /// Exits the playback-mode
        /// </summary>
        /// <param name="exitToPlayback">Determines if an exit to playback-mode is requested</param>
        public void ExitPlaybackMode(bool exitToPlayback)
        {
            // Time scale is reset to normal before either exit path, whatever scale was in effect
            // during playback.
            Time.timeScale = 1;
            // A stand-alone highlight returns through the splash screen to the statistics screen
            // with the stored MatchStats and BackScene. An in-game highlight or a normal replay
            // goes to the over summary with !IsInGameHighlight and the current Over.
            if (GameType == EGameType.Highlight && !IsInGameHighlight)
            {
                _splashScreen.ShowLevelSplashScreen(() =>
                {
                    _subSceneSwitcher.ParentStateSwitcher.SetState<GameStatisticsRootState>(MatchStats, BackScene, true);
                }, false);
                GetLevelBehaviour<GameSceneBehaviour>().DisposeGameModeRoot();
            }
            else
            {
                _subSceneSwitcher.SwitchToScene("OverSummary", !IsInGameHighlight, Over);
            }
        }

        /// <summary>
        /// Processes the settings click.
        /// </summary>
        public void ProcessSettingsClick()
        {
            // The first state argument, the game type, is dropped. The rest travel in
            // SettingsData.Arguments so that SettingsState.ProcessBackClick can switch back to
            // ReplayUI with them.
            var args = new System.Collections.Generic.List<object>(StateArguments);
            args.RemoveAt(0);
            _subSceneSwitcher.SwitchToScene(
                                            GameMenuState.ESubSceneNames.Settings.ToString(),
                                            new SettingsData()
                                            {
                                                SceneName = "ReplayUI",
                                                Arguments = args.ToArray(),
                                                ShowBackButton = true,
                                                ShowLoginButton = true,
                                                DisableLoginButton = true,
                                                HideReplayTutorialButton = true,
                                                HideFeedbackButton = true
                                            });
        }

        public void ProcessMailClick()
        {
            _subSceneSwitcher.SwitchToScene(GameMenuState.ESubSceneNames.Mail.ToString());
        }

        /// <summary>
        /// Processes the initial state dependencies.
        /// </summary>
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            GamePlay = ResolveDependency<IGamePlay>();
            CommonRoot = ResolveDependency<ICommonRoot>();
            SpecialMomentImages = ResolveDependency<ISpecialMomentImagesController>();
        }

        /// <summary>
        /// Called when [push].
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // args and StateArguments are read separately: args[0] must be the sub-scene switcher,
            // while StateArguments[0] must be an EGameType value.
            _subSceneSwitcher = args[0] as ISubSceneSwitcher;
            GameType = (EGameType)StateArguments[0];

            // For Highlight, StateArguments[1] to [3] are the moment, the match statistics and the
            // back-scene type. Otherwise, a length above 2 means a highlight inside a match, with
            // the moment at index 2. A value of the wrong type makes its cast throw.
            if (GameType == EGameType.Highlight)
            {
                MomentData = (LastOverItem)StateArguments[1];
                MatchStats = (MatchStatisticsData)StateArguments[2];
                BackScene = (System.Type)StateArguments[3];
            }
            else if (StateArguments.Length > 2)
            {
                MomentData = (LastOverItem)StateArguments[2];
                IsInGameHighlight = true;
                // GameType is rewritten to Highlight, while IsInGameHighlight keeps
                // ExitPlaybackMode on the over-summary path.
                GameType = EGameType.Highlight;
                // Only the team names are filled, taken from the current Over, which must be
                // non-null here.
                MatchStats = new MatchStatisticsData();
                MatchStats.HostTeam = new TeamStatisticsData {TeamName = Over.HostTeam.TeamName };
                MatchStats.GuestTeam = new TeamStatisticsData { TeamName = Over.GuestTeam.TeamName };
            }
        }

        /// <summary>
        /// throwIndex must be valid for HitDirections, Runs and OverResults alike, and
        /// BattingResult.Result is always Normal. The moment type feeds two switches: NoBall or
        /// WideBall sets an extra ball, and Caught, RunOut or Stumped sets a fielding result. Any
        /// other type leaves both at their defaults. Example: a Caught moment with Runs[throwIndex]
        /// = 0 gives Runs 0, no extra ball and FieldingResult Caught.
        /// </summary>
        public ThrowBallResult SetThrowResultFromOverData(OverData overData, int throwIndex)
        {
            var throwResult = new ThrowBallResult();
            throwResult.BattingResult = new BattingResult();
            throwResult.BattingResult.Direction = overData.HitDirections[throwIndex];
            throwResult.BattingResult.StrikerPlayerId = overData.StrikerId;
            throwResult.BattingResult.NonStrikerPlayerId = overData.NonStrikerId;
            throwResult.BattingResult.Result = EBatsmanHitResult.Normal;
            throwResult.BattingResult.Runs = overData.Runs[throwIndex];

            throwResult.BowlingThrowResult = new BowlingResult();
            switch (overData.OverResults[throwIndex].KeyMoment.MomentType)
            {
                case ESpecialMoments.NoBall:
                    throwResult.BowlingThrowResult.ExtraBall = EExtraBallType.NoBall;
                    break;
                case ESpecialMoments.WideBall:
                    throwResult.BowlingThrowResult.ExtraBall = EExtraBallType.WideBall;
                    break;
            }

            throwResult.FieldingResult = new FieldingResult();
            switch (overData.OverResults[throwIndex].KeyMoment.MomentType)
            {
                case ESpecialMoments.Caught:
                    throwResult.FieldingResult.Result = EFieldingResult.Caught;
                    break;
                case ESpecialMoments.RunOut:
                    throwResult.FieldingResult.Result = EFieldingResult.RunOut;
                    break;
                case ESpecialMoments.Stumped:
                    throwResult.FieldingResult.Result = EFieldingResult.Stumped;
                    break;
            }

            return throwResult;
        }
        #endregion
    }
}
