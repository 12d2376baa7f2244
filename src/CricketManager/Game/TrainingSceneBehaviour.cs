/*
 * Level behaviour for the training scene. Its scene list comes from the parent state. On start it
 * finds the camera object named TrainingCamera, tells the parent state the scene has started, and
 * then passes that camera for menu variables and camera control.
 */
using UnityEngine;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class TrainingSceneBehaviour : UnityLevelBehaviour<TrainingSceneState, AppRoot>
    {
        private const string cTrainingCameraGoName = "TrainingCamera";
        #region SerializedFields
        [SerializeField] private Color _cloudDayColor;

        [SerializeField] private Color _cloudNightColor;
        #endregion

        #region PrivateVariables
        private Camera _camera;
        #endregion

        public override string[] Scenes
        {
            get { return ParentState.StateUiScenes; }
        }

        public override void OnStart()
        {
            base.OnStart();

            _camera = GameObject.Find(cTrainingCameraGoName).GetComponent<Camera>();

            // The parent is told the scene started before it receives the camera.
            ParentState.OnSceneStarted();
            ParentState.SetGameMenuVariables(_camera);
            ParentState.SetCameraControl(_camera);
        }
    }
}
