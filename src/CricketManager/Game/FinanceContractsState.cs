/*
 * Holds the services the finance contracts scene uses and wires the scene behaviour to them.
 * OnInitDependencies resolves the shared controllers, and OnPush reads the switchers from its
 * arguments. OnPush then starts SceneWaiter, which polls until FinanceContractsBehaviour exists,
 * hands it this state, and takes the money panel from FinanceRootBehaviour. Sharing goes through
 * SharePopup, and OnShareClick builds the image Uri and posts to Facebook.
 */
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class FinanceContractsState : UnityAppSubstate
    {
        /// <summary>
        /// Resolved in OnInitDependencies; the behaviour waits for this property before starting.
        /// </summary>
        public IUiAnimationAlternative UiAnimationController { get; private set; }
        public System.Action<int> SceneSwitcher { get; private set; }
        public IPopup PopupController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public ISoundsController SoundController { get; private set; }
        public ISplashScreen SplashScreen { get; private set; }
        public ISharePopup SharePopup { get; private set; }
        /// <summary>
        /// Null until SceneWaiter finds the scenes, so the behaviour reads it only later, from
        /// StartScene.
        /// </summary>
        public MoneyPanel MoneyPanel { get; private set; }
        public ISubSceneSwitcher SubSceneSwitcher { get; private set; }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            SplashScreen = ResolveDependency<ISplashScreen>();
            PopupController = ResolveDependency<IPopup>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
            SoundController = ResolveDependency<ISoundsController>();
            SharePopup = ResolveDependency<ISharePopup>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // args needs at least two elements; with "as", a wrong type leaves the property null
            // instead of throwing.
            SubSceneSwitcher = args[0] as ISubSceneSwitcher;
            SceneSwitcher = args[1] as System.Action<int>;

            StartCoroutine(SceneWaiter());
        }

        public void ProcessCloseClick()
        {
            SubSceneSwitcher.SwitchToScene(string.Empty);
        }

        public void ShowSharingPopup(EContractTypes contractType, SharePopupInfo sharePopupInfo)
        {
            SharePopup.ShowContractPopup(contractType, sharePopupInfo, OnShareClick);
        }

        public void OnShareButtonClick(object sender, System.EventArgs args)
        {
            // Reads the last confirmed contract's share data from UserFinance instead of taking it
            // as an argument.
            string desc = UserGameDataController.UserFinance.ConfirmedContractSharePopupInfo.Description;
            string shareTitle = UserGameDataController.UserFinance.ConfirmedContractSharePopupInfo.Title;
            string imgUrl = UserGameDataController.UserFinance.ConfirmedContractSharePopupInfo.ShareImageUrl;
            // new Uri throws if the image URL is null or not a valid absolute URI.
            System.Uri uri = new System.Uri(imgUrl);
            FacebookPlugin.Share(uri, shareTitle, desc, null);
        }

        private IEnumerator SceneWaiter()
        {
            while (GetSceneBehaviour<FinanceContractsBehaviour>() == null)
            {
                yield return null;
            }
            GetSceneBehaviour<FinanceContractsBehaviour>().InitializeParentState(this);
            MoneyPanel = GetSceneBehaviour<Game.FinanceRootBehaviour>().MoneyPanel;
        }

        private void OnShareClick(SharePopupInfo sharePopupInfo)
        {
            System.Uri imgUri = new System.Uri(sharePopupInfo.ShareImageUrl);
            // The image Uri is passed both as the link and as the final argument.
            FacebookPlugin.Share(imgUri, sharePopupInfo.Title, sharePopupInfo.Description, imgUri);
        }
    }
}
