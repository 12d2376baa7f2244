/*
 * Fills the shared trophy view with a rival team's trophies. ResetSceneState gives the base class
 * its animation, sound, splash and resource services from the parent state, shows the splash and
 * requests the trophies for RivalTeamId.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    //----------------------------------
    public class InformationTrophiesBehaviour : TrophyBaseBehaviour
    {
        //----------------------------------
        private InformationTrophiesState _parentSubState;

        //-----------------------------------
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            _parentSubState = GetParentState<InformationTrophiesState>();

            UiAnimation = _parentSubState.UiAnimationControllerV2;
            SoundsController = _parentSubState.SoundController;
            SplashScreen = _parentSubState.SplashScreen;
            ResourcesManager = _parentSubState.ResolveDependency<IResourcesManager>();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            // Success goes to OnTrophieUpdated and failure to the parent state's own
            // OnRequestFailed.
            _parentSubState.UserGameDataController.Team.GetProfileTrophies(_parentSubState.RivalTeamId, OnTrophieUpdated, _parentSubState.OnRequestFailed);
        }

        //-----------------------------------
        private void OnTrophieUpdated(ServerApiData.GetProfileTrophies trophiesData)
        {
            // The trophies are shown together with the rival user's country name.
            SetTrophiesData(trophiesData.Trophies, _parentSubState.UserGameDataController.RivalUserInfo.TeamInfo.CountryName);
        }
    }
}
