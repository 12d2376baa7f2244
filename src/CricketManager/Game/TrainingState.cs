/*
 * Substate behind the training screen that owns the services TrainingBehaviour uses and performs
 * its navigation. OnInitDependencies resolves user data, splash screen, sound and animation
 * services. OnPush stores the sub-scene switcher from its first argument, then polls each frame
 * until a TrainingBehaviour exists and hands itself to it. Navigation methods either switch
 * sub-scene directly or show the level splash screen and change the parent state in its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation.Unity;
namespace CricketManager.Game
{
    public class TrainingState : UnityAppSubstate
    {
        #region ServerData

        public IUiAnimationAlternative UiAnimationController { get; private set; }

        public IUserGameData UserGameDataController { get; private set; }

        public ISoundsController SoundController { get; private set; }
        #endregion

        #region PrivateVariables

        private ISubSceneSwitcher _subSceneSwitcher;

        private ISplashScreen _splashScreen;
        #endregion

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            SoundController = ResolveDependency<ISoundsController>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // as yields null when the first argument is not a switcher; every navigation call and
            // SendStateParams go through it.
            _subSceneSwitcher = args[0] as ISubSceneSwitcher;

            StartCoroutine(SceneWaiter());
        }
        
        /// <summary>
        /// Returns to the game menu once the splash screen's callback runs.
        /// </summary>
        public void ProcessTrainingBackClick()
        {
            _splashScreen.ShowLevelSplashScreen(() =>
            {
                _subSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>();
            }, true);
        }

        public void SendStateParams(params object[] objs)
        {
            _subSceneSwitcher.SendParams(objs);
        }

        public void ProcessSettingsClick()
        {
            _subSceneSwitcher.SwitchToScene(GameMenuState.ESubSceneNames.Settings.ToString());
        }

        public void ProcessMailClick()
        {
            _splashScreen.ShowLevelSplashScreen(() =>
            {
                // The training scene's state type is passed as the argument to the mail state; the
                // finance click does the same.
                _subSceneSwitcher.ParentStateSwitcher.SetState<MailRootState>(new object[]{typeof(TrainingSceneState)});
            }, false);
        }

        public void ProcessFinanceClick()
        {
            _splashScreen.ShowLevelSplashScreen(() =>
            {
                _subSceneSwitcher.ParentStateSwitcher.SetState<FinanceRootState>(new object[] { typeof(TrainingSceneState) });
            }, false);
        }

        /// <summary>
        /// StartCoroutine runs FadeScreen up to its first yield at once, so callback runs inside
        /// this call.
        /// </summary>
        public void StartFadeScreen(bool fadeIn, System.Action callback = null)
        {
            StartCoroutine(FadeScreen(fadeIn, callback));
        }

        private IEnumerator SceneWaiter()
        {
            while(GetSceneBehaviour<TrainingBehaviour>() == null)
            {
                yield return null;
            }

            GetSceneBehaviour<TrainingBehaviour>().InitializeParentState(this);
        }

        private IEnumerator FadeScreen(bool fadeIn, System.Action callback)
        {
            if(callback != null)
            {
                callback();
            }

            yield break;
        }
    }
}
