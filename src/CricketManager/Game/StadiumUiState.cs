/*
 * Drives the stadium screen's UI: it resolves the web socket and share popup services, then
 * answers UI queries about three building sections (stadium, training, hospital). It reads their
 * cached BuildingInfo from UserGameDataController and maps each building's progress flags to an
 * upgrade button state. A section's data can be re-requested with a callback once it arrives, and
 * level marker positions are looked up in the scene's StadiumRootBehaviour. Leaving for the main
 * menu goes through the splash screen, and settings goes through the sub-scene switcher.
 */
using UnityEngine;
using System;
using Cricket.Messaging;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class StadiumUiState : CricketSubstate<StadiumUiBehaviour>
    {
        #region Private Fields

        private const string cBaseLevelScene = "StadiumUi";

        #endregion

        #region Construction

        public StadiumUiState()
        {
        }

        #endregion

        #region Overrides

        protected override void OnInitDependencies()
        {
            // The base resolution runs first so inherited dependencies are in place before this
            // state's own services are resolved.
            base.OnInitDependencies();

            WebsocketController = ResolveDependency<IWebSocketRequests>();
            SharePopup = ResolveDependency<ISharePopup>();
        }

        #endregion

        public void SwitchToMainMenu()
        {
            SplashScreen.ShowLevelSplashScreen(() =>
            {
                // The state switch happens only inside the splash screen callback, so the parent
                // state changes after the splash has been shown.
                SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>();
            },false);
        }

        public void ProcessSettingsClick()
        {
			SubSceneSwitcher.SwitchToScene("Settings");
        }

        /// <summary>
        /// The checks run in order, so IsReadyToApply wins whenever it is true, whatever InProgress
        /// says. InProgress=true with ready=false gives Boost, ready=true gives Accept, and both
        /// false gives Buy.
        /// </summary>
        public EUpgradeState GetUpgradeState(BuildingInfo buildingInfo)
        {
            if (buildingInfo.InProgress && !buildingInfo.IsReadyToApply)
            {
                return EUpgradeState.Boost;
            }
            if (buildingInfo.IsReadyToApply)
            {
                return EUpgradeState.Accept;
            }
            return EUpgradeState.Buy;
        }

        public void UpdateSectionInfo(EStadiumSection section, Action callback)
        {
            switch (section)
            {
                case EStadiumSection.Stadium:
                    // The fetched info is discarded and the caller's callback takes no arguments,
                    // so callers read the refreshed data back through GetSectionInfo. For a
                    // section value not listed in this switch, no request is made and the callback
                    // never runs.
                    UserGameDataController.Stadium.GetStadiumBuildingInfo(true, info => callback(), null);
                    break;
                case EStadiumSection.Training:
                    UserGameDataController.Stadium.GetTrainingBuildingInfo(true, info => callback(), null);
                    break;
                case EStadiumSection.Hospital:
                    UserGameDataController.Stadium.GetHospitalBuildingInfo(true, info => callback(), null);
                    break;
            }
        }

        public BuildingInfo GetSectionInfo(EStadiumSection stadiumSection)
        {
            // StadiumInfo is the default, so Stadium and any unlisted section both return it.
            BuildingInfo info = UserGameDataController.StadiumInfo;
            switch (stadiumSection)
            {
                case EStadiumSection.Training:
                    info = UserGameDataController.TrainingInfo;
                    break;
                case EStadiumSection.Hospital:
                    info = UserGameDataController.HospitalInfo;
                    break;
            }
            return info;
        }
        public Vector3 GetBuildingLevelPosition(EStadiumSection section)
        {
            switch (section)
            {
                case EStadiumSection.Stadium:
                    // Levels are 1-based and the point arrays are 0-based, so Level 3 reads
                    // StadiumLevelPoints[2]. Level must be at least 1 and no greater than the
                    // array length.
                    int stadiumLevelIndex = UserGameDataController.StadiumInfo.Level - 1;
                    return StadiumRootBehaviour.StadiumLevelPoints[stadiumLevelIndex].position;
                case EStadiumSection.Training:
                    // Training has a single marker, used whatever its level.
                    return StadiumRootBehaviour.TrainingLevelPoint.position;
                case EStadiumSection.Hospital:
                    int hospitalLevelIndex = UserGameDataController.HospitalInfo.Level - 1;
                    return StadiumRootBehaviour.HospitalLevelPoints[hospitalLevelIndex].position;
            }
            // Any section not matched above yields the world origin.
            return Vector3.zero;
        }

        #region Properties

        public override string Name
        {
            get{ return cBaseLevelScene; }
        }

        public bool SceneInitialized
        {
            get;
            private set;
        }
        public Camera LevelOverlayCamera
        {
            get;
            set;
        }

        public StadiumRootBehaviour StadiumRootBehaviour
        {
            // The behaviour is looked up again on every access rather than cached.
            get { return GetSceneBehaviour<StadiumRootBehaviour>(); }
        }

        public IWebSocketRequests WebsocketController
        {
            get;
            private set;
        }

        public ISharePopup SharePopup
        {
            get;
            private set;
        }

        #endregion
    }

}
