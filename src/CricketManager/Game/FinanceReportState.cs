/*
 * Holds the services for the finance report scene and connects its behaviour to them.
 * OnInitDependencies resolves user data, sound, popup and animation services, and OnPush reads the
 * two switchers from its arguments. OnPush then starts a coroutine that polls each frame until
 * FinanceReportBehaviour exists and calls its InitializeParentState.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class FinanceReportState : UnityAppSubstate
    {
        public System.Action<int> SceneSwitcher { get; private set; }
        public ISubSceneSwitcher SubSceneSwitcher { get; private set; }
        public IPopup PopupController { get; private set; }
        public IUiAnimationAlternative UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public ISoundsController SoundController { get; private set; }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            SoundController = ResolveDependency<ISoundsController>();
            PopupController = ResolveDependency<IPopup>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // args needs at least two elements; a wrong type yields null through "as".
            SubSceneSwitcher = args[0] as ISubSceneSwitcher;
            SceneSwitcher = args[1] as System.Action<int>;

            StartCoroutine(SceneWaiter());
        }

        public void ProcessCloseClick()
        {
        }

        private IEnumerator SceneWaiter()
        {
            // The behaviour's scene may load after the push, so this polls once per frame until it
            // exists.
            while (GetSceneBehaviour<FinanceReportBehaviour>() == null)
            {
                yield return null;
            }
            GetSceneBehaviour<FinanceReportBehaviour>().InitializeParentState(this);
        }
    }
}
