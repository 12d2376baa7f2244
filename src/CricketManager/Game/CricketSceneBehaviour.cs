using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Base for substate scenes; each scene deactivates itself on start and runs its start sequence
    /// whenever enabled.
    /// </summary>
    public abstract class CricketSceneBehaviour : UnitySceneBehaviour, ISceneFinisher
    {
        readonly Vector2 _referenceScreenResolution = new Vector2(2048f, 1536f);

		/// <summary>
        /// The state that contains this instance
        /// </summary>
        object _parentState;

        bool _sceneStarted;
        Action _stateStarter;

        const string cGALogEventGroupName = "Cricket events";
        const string cGALogActionName = "Load menu";
        const string cGAApplicationGroupRuleName = "_Screen";

        #region Public Methods

        public void InitializeParentState(object parentState)
        {
            _parentState = parentState;
        }
        public override void OnStart()
        {
            base.OnStart();
			_sceneStarted = true;

            AdaptCanvas();

            // The scene stays hidden until SetSubstate activates it, which triggers OnEnable.
            gameObject.SetActive(false);
        }

        public virtual void OnSceneEnabled()
        {
        }

        public void OnEnable()
        {
            StartCoroutine(SceneStarter());
        }
        public virtual void FinishScene(Action callback)
        {
        }

		/// <summary>
        /// Gets the parent state of the specified type
        /// </summary>
        /// <typeparam name="T">Expected type of the parent state. Should inherit from UnityAppSubstate</typeparam>
        /// <returns>instance of the parent state or null if it is not assigned or is not of the expected type</returns>
        protected T GetParentState<T>() where T : class
        {
            return _parentState as T;
        }

        /// <summary>
        /// Gets the parent state of the specified type. Gets the dependencies from parent state.
        /// </summary>
        /// <typeparam name="T">Expected type of the parent state. Should inherit from UnityAppSubstate</typeparam>
        /// <typparam name="TScene">Expected type of the current scene. Should inherit from CricketSceneBehaviour</typparam>
        /// <returns>instance of the parent state or null if it is not assigned or is not of the expected type</returns>
        protected T GetParentState<T, TScene>()
            where T : class
            where TScene : CricketSceneBehaviour
        {
            // Requires the parent to be a CricketSubstate of TScene, otherwise the cast throws.
            UiAnimator = ((CricketSubstate<TScene>)_parentState).UiAnimationControllerV2;
            _stateStarter = ((CricketSubstate<TScene>)_parentState).OnSceneStarted;

            return _parentState as T;
        }

        protected virtual void ResetSceneState()
        { }

        protected virtual void ProcessSceneStart(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        #endregion

        #region General Utilities

        protected float CalculatePosition(float leftBorderOffset, int index)
        {
            // Splits the width remaining after the offset into 4 equal steps; with offset 0.2,
            // index 2 gives 0.6.
            float step = (1 - leftBorderOffset) / 4;
            step = leftBorderOffset + step * index;
            return step;
        }
        #endregion

        #region PRIVATE

        void AdaptCanvas()
        {
            Canvas sceneCanvas = gameObject.GetComponentInChildren<Canvas>();
            CanvasScaler canvasScaler = gameObject.GetComponentInChildren<CanvasScaler>();
            
            float heightRatio = Screen.height / _referenceScreenResolution.y;
            float widthRatio = Screen.width / _referenceScreenResolution.x;
            float minRatio = Mathf.Min(heightRatio, widthRatio);
            canvasScaler.scaleFactor = minRatio;

            // The canvas size in reference units, for example 1920x1080 divided by 0.703 gives
            // about 2731x1536.
            ScaledScreenSize = sceneCanvas.pixelRect.size / minRatio;
        }

        IEnumerator SceneStarter()
        {
            WaitForEndOfFrame waiter = new WaitForEndOfFrame();
			// Enables before OnStart are skipped, so the start sequence runs only on later
			// activations.
			if (!_sceneStarted)
			{
				yield break;
			}

            while (_parentState == null)
            {
                yield return null;
            }
            // Each hook runs on its own end-of-frame so layout from the previous step has settled.
            yield return waiter;
            OnSceneEnabled();
            yield return waiter;
            ResetSceneState();
            yield return waiter;
            ProcessSceneStart(_stateStarter);


            // A direct cast throws instead of yielding null if the parent is not a
            // UnityAppSubstate.
            UnityAppSubstate substate = (UnityAppSubstate)_parentState;
            if (substate != null)
            {
                // The screen name is the substate name plus "_Screen".
                string sceneGAApecificName = substate.Name + cGAApplicationGroupRuleName;
                GoogleAnalyticsV4.instance.LogScreen(sceneGAApecificName);
                GoogleAnalyticsV4.instance.LogEvent(
                    cGALogEventGroupName,
                    cGALogActionName,
                    sceneGAApecificName,
                    1);
            }

            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region PROPERTIES

        protected Vector2 ScaledScreenSize { get; private set; }
        protected IUiAnimationAlternative UiAnimator { get; private set; }

        #endregion       
    }
}
