using System.Linq;

namespace CricketManager.Game
{
    public class SettingsState : CricketSubstate<SettingsBehaviour>
    {
        #region Properties
        /// <summary>
        /// The name of the settings sub-scene.
        /// </summary>
        public static string StateScene
        {
            get { return Constants.cSettingsSceneName; }
        }

        public IGraphicController GraphicController { get; private set; }
        public IApplicationSettings ApplicationSettings { get; private set; }

        public SettingsData Data { get; private set; }
        #endregion

        #region Variables
        private string _backButtonSceneName;

        #endregion

        #region Methods

        /// <summary>
        /// Processes reset tutorial click.
        /// </summary>
        public void ProcessResetTutorialClicked()
        {
            // Every tutorial except None is reset on the server and marked reset locally, then the
            // game menu reloads.
            foreach (var item in UserGameDataController.User.TutorialStates)
            {
                if (item.Key == ETutorialState.None)
                {
                    continue;
                }

                UserGameDataController.User.ResetTutorialState(item.Key, null, null);
                item.Value.IsReseted = true;
            }

            SplashScreen.ShowLevelSplashScreen(() => SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>(false, true), false);
        }

        /// <summary>
        /// Called when Back 
        /// </summary>
        public void ProcessBackClick()
        {
            // No arguments are passed if no SettingsData was pushed; only the scene name falls back
            // to args[2].
            SubSceneSwitcher.SwitchToScene(_backButtonSceneName, Data == null ? null : Data.Arguments);
        }

        /// <summary>
        /// Called when Logout
        /// </summary>
        public void ProcessLogoutClick()
        {
            StartFadeScreen(false, () => SubSceneSwitcher.ParentStateSwitcher.SetState<LoginSceneState>(), -1);
        }

        /// <summary>
        /// Switches the audio on/off.
        /// </summary>
        /// <param name="switchOn">if set to <c>true</c> [switch on].</param>
        public void SwitchMainAudio(bool switchOn)
        {
            if (SoundController != null)
            {
                StartCoroutine(SoundController.PlayMainAudio(switchOn));
            }
        }

        /// <summary>
        /// Processes the initial state dependencies.
        /// </summary>
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            GraphicController = ResolveDependency<IGraphicController>();
            ApplicationSettings = ResolveDependency<IApplicationSettings>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // When several SettingsData arguments are present, the last one wins.
            foreach (var stateArgument in StateArguments.Where(stateArgument => stateArgument is SettingsData))
            {
                Data = stateArgument as SettingsData;
            }

            // Without SettingsData the back scene name must be a string at args[2].
            _backButtonSceneName = Data == null ? (string)args[2] : Data.SceneName;
        }

        #endregion
    }
}
