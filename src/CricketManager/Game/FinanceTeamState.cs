/*
 * Supplies the finance team screen with its services, resolved as dependencies and exposed as
 * properties. When pushed, it reads a sub-scene switcher and an Action<int> scene switch from its
 * arguments. It then polls each frame until the FinanceTeamBehaviour scene behaviour exists and
 * hands itself to it, which the behaviour waits for before building the screen.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game{
    public class FinanceTeamState : UnityAppSubstate{
        public ISubSceneSwitcher SubSceneSwitcher { get; private set; }
        public Action<int> SceneSwitcher { get; private set; }
        public IUiAnimationAlternative UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public ISplashScreen SplashScreen { get; private set; }
        public ISoundsController SoundController { get; private set; }
        public IPopup PopupController { get; private set; }

        /// <summary>
        /// Asks the sub-scene switcher for a scene with an empty name.
        /// </summary>
        public void ProcessCloseClick(){
            SubSceneSwitcher.SwitchToScene(string.Empty);
        }
        protected override void OnInitDependencies(){
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            SoundController = ResolveDependency<ISoundsController>();
            SplashScreen = ResolveDependency<ISplashScreen>();
            PopupController = ResolveDependency<IPopup>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
        }

        protected override void OnPush(object[] args){
            base.OnPush(args);
            // args needs at least two entries; an entry of the wrong type becomes null through the
            // as cast.
            SubSceneSwitcher = args[0] as ISubSceneSwitcher;
            SceneSwitcher = args[1] as Action<int>;
            StartCoroutine(SceneWaiter());
        }

        private IEnumerator SceneWaiter(){
            while (GetSceneBehaviour<FinanceTeamBehaviour>() == null){
                yield return null;
            }

            GetSceneBehaviour<FinanceTeamBehaviour>().InitializeParentState(this);
        }
    }
}
