/*
 * Gives the trophy-shelf base its animation, sound, splash and resource services from the parent
 * profile trophies substate. It fills the shelves each time a profile-trophies server response
 * arrives. The trophy list and country come from the user game data controller, not from the
 * response object.
 */
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class ProfileTrophiesBehaviour : TrophyBaseBehaviour
    {
        private ProfileTrophiesState _parentSubState;

        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            
            _parentSubState = GetParentState<ProfileTrophiesState>();
            
            UiAnimation = _parentSubState.UiAnimationControllerV2;

            SoundsController = _parentSubState.SoundController;

            SplashScreen = _parentSubState.SplashScreen;

            ResourcesManager = _parentSubState.ResolveDependency<IResourcesManager>();

            // Must run after _parentSubState is assigned; it registers OnTrophieUpdated for
            // GetProfileTrophies responses keyed to ProfileRootState, so shelves are built only
            // when that response arrives.
            _parentSubState.DependencyController
                .SetResponseCallback<ProfileRootState, ServerApiData.GetProfileTrophies>(OnTrophieUpdated);
        }

        protected override void ProcessSceneStart(System.Action callback)
        {
            base.ProcessSceneStart(callback);
            AppRoot.LogScreen("Profile_trophoes_screen");
        }

        private void OnTrophieUpdated(ServerApiData.GetProfileTrophies trophiesData)
        {
            SetTrophiesData(_parentSubState.UserGameDataController.ProfileTrophies, _parentSubState.UserGameDataController.ProfileUser.Country);
        }
    }
}
