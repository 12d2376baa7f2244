/*
 * Holds the services the achievements scene behaviour uses and hands them over once that behaviour
 * exists. Dependencies are resolved through the base class. On push, the scene switcher and
 * back-scene name are read from the arguments, and a coroutine polls each frame until the
 * behaviour appears, then passes this state to it. The behaviour's own startup waits for that
 * call, so the two sides meet regardless of which is ready first. Pressing close switches to the
 * stored scene name.
 */
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class ProfileAchievementsState : UnityAppSubstate
    {
        private string _backButtonSceneName;

        public IUiAnimationAlternative UiAnimationController
        {
            get;
            private set;
        }

        public IUserGameData UserGameDataController
        {
            get;
            private set;
        }

        public ISplashScreen SplashScreenController
        {
            get;
            private set;
        }

        public ISoundsController SoundController
        {
            get;
            private set;
        }

        public ISubSceneSwitcher SubSceneSwitcher
        {
            get;
            private set;
        }

        public IResourcesManager ResourcesManager
        {
            get;
            private set;
        }

        public IAppTools AppTools
        {
            get { return _appTools; }
        }

        /// <summary>
        /// Lets the behaviour register a callback for GetUserAchievements responses.
        /// </summary>
        public IRequestDependencyController DependencyController { get; set; }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            SoundController = ResolveDependency<ISoundsController>();
            SplashScreenController = ResolveDependency<ISplashScreen>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
            ResourcesManager = ResolveDependency<IResourcesManager>();
            DependencyController = ResolveDependency<IRequestDependencyController>();
        }

        protected override void OnPush(params object[] args)
        {
            base.OnPush(args);

            // Expects the switcher at index 0 and the back-scene name at index 2; index 1 is not
            // read here. When the profile root state pushes this substate, index 2 holds an empty
            // string.
            SubSceneSwitcher = args[0] as ISubSceneSwitcher;
            _backButtonSceneName = (string) args[2];
            StartCoroutine(SceneWaiter());
        }

        public void ProcessCloseClick()
        {
            SubSceneSwitcher.SwitchToScene(_backButtonSceneName);
        }

        #region Private

        private IEnumerator SceneWaiter()
        {
            // Polls once per frame because the scene behaviour may not be loaded yet when the
            // state is pushed.
            while (GetSceneBehaviour<ProfileAchievementsBehaviour>() == null)
            {
                yield return null;
            }

            GetSceneBehaviour<ProfileAchievementsBehaviour>().InitializeParentState(this);
        }
        #endregion
    }
}
