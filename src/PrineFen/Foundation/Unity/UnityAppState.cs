/*
 * Base for top-level application states, each living on its own GameObject with a content root and
 * an input root created by the static factory. A state loads its level through a lazily added
 * level manager. Every scene root that finishes loading goes to AddContentGo, which places its
 * cameras into a depth band derived from the stack index and enables or disables its UI input.
 * Activation and deactivation are forwarded to the active substate when a substate manager exists,
 * and they restore or save the state's render settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;

namespace PrineFen.Foundation.Unity
{    
    public abstract class UnityAppState: UnityAppStateBase
    {
        internal Coroutine LoadLevel()
        {
            // Full-screen states go through LoadLevel and all other presentation modes through
            // LoadLevelAdditive. Both return the level manager's coroutine, so the caller can wait
            // for loading to finish.
            if (PresentationMode == StatePresentationModeId.FullScreen)
            {
                return SceneManager.LoadLevel(GetLevelName());
            }
            else
            {
                return SceneManager.LoadLevelAdditive(GetLevelName());
            }
        }
        
        #region Framework's callbacks
       
        internal const string ContentRootName = "ContentRoot";
        internal const string InputRootName = "InputRoot";
        internal const string SubstateRootName = "Substates";

        protected IAppStateManager _substateManager
        {
            // Creates and initializes the substate manager on first access. OnActivate and
            // OnDeactivate only look it up, so states that never used substates skip the
            // forwarding.
            get 
            {
                UnityAppSubstateManager appSubstateManager = gameObject.GetComponent<UnityAppSubstateManager>();
                if (appSubstateManager == null)
                {
                    appSubstateManager = gameObject.AddComponent<UnityAppSubstateManager>();
                    appSubstateManager.Initialize(this, _console);                
                }
                
                return appSubstateManager;
            }
        }         

        protected override void OnActivate(bool firstActivate)
        {
            UnityAppSubstateManager appSubstateManager = gameObject.GetComponent<UnityAppSubstateManager>();
            if (appSubstateManager != null)
            {
                UnityAppStateBase appStateBase = appSubstateManager.ActiveState as UnityAppStateBase;
                if (appStateBase != null)
                {
                    appStateBase.Activate();
                }
            }

            // Render settings are saved when the state is deactivated and restored when it becomes
            // active again, so each state gets back the settings it had.
            _renderSettings.Restore();
        }

        protected override void OnDeactivate()
        {
            UnityAppSubstateManager appSubstateManager = gameObject.GetComponent<UnityAppSubstateManager>();
            if (appSubstateManager != null)
            {
                UnityAppStateBase appStateBase = appSubstateManager.ActiveState as UnityAppStateBase;
                if (appStateBase != null)
                {
                    appStateBase.Deactivate();
                }
            }

            _renderSettings.Save();
        }

        protected override void OnPop()
        {
            // Unused assets are unloaded only for states whose GetFlags includes
            // ForceUnloadUnusedAssets.
            if ((GetFlags() & UnityAppStateFlags.ForceUnloadUnusedAssets) != 0)
            {
                UnityEngine.Resources.UnloadUnusedAssets();
            }
        }

        #endregion

        #region UnityAppState implementation

        internal static UnityAppState Create(GameObject parentGo, Type stateType, int stackIndex, IPdaStateSwitcher stateManager, IConsole console)
        {
            if (stackIndex < 0)
            {
                throw new ArgumentOutOfRangeException("stackIndex", stackIndex, "Stack index should have non-negative value");
            }
            
            // IsSubclassOf is strict, so UnityAppState itself is rejected as well as unrelated
            // types.
            if (!stateType.IsSubclassOf(typeof(UnityAppState)))
            {
                throw new ArgumentException(String.Format(
                        "Invalid argument type '{0}', {1} subclass expected", stateType.Name, typeof(UnityAppState).Name), 
                        "stateType");
            }
            
            GameObject go;
            
            if (parentGo == null)
            {
                // The state object gets an empty name; without a parent it is created at the scene
                // root.
                go = new GameObject(String.Empty);
            }
            else
            {
                go = parentGo.CreateChild(String.Empty);
            }
            
            UnityAppState appState = (UnityAppState)go.AddComponent(stateType);            
            GameObject contentRoot = go.CreateChild(ContentRootName);
            GameObject inputRoot = go.CreateChild(InputRootName);
            
            // No main camera is passed here; SetupCamera assigns it later from the first loaded
            // camera tagged MainCamera.
            appState.Initialize(stateManager, stackIndex, contentRoot, null, inputRoot);
            
            return appState;
        }

        internal static UnityAppState Create(GameObject parentGo, Type stateType, int stackIndex)
        {
            // Resolves the state switcher and console through the parent object before delegating
            // to the full overload.
            IPdaStateSwitcher pdaStateSwitcher = UnityDependencyResolver.Resolve<IPdaStateSwitcher>(parentGo);
            IConsole console = UnityDependencyResolver.Resolve<IConsole>(parentGo);
            
            return Create(parentGo, stateType, stackIndex, pdaStateSwitcher, console);
        }

        protected IDependencyContainer _dependencyContainer
		{ 
            // Each state's container is created on first use, on the state's own GameObject.
            get { return _stateDependencyContainer != null ? _stateDependencyContainer : _stateDependencyContainer = UnityAppRoot.CreateDependencyContainer(gameObject); }
		}

        public virtual IUnityAppStateTransition GetTransition(StateTransitionTypeId transitionType)
        {
            return null;
        }

        public virtual Vector3 GetLevelSize()
        {
            return Vector3.zero; /* Unspecified (decided by Unity) */
        }

        public virtual UnityAppStateFlags GetFlags()
        {
            return UnityAppStateFlags.Default;
        }

        protected virtual string GetLevelName()
        {
            return Name;
        }

        protected virtual void OnAddContent(GameObject go)
        {
        }

        protected virtual void OnInitMainCamera(Camera mainCamera)
        {            
        }

        protected virtual void OnLevelRootLoaded(GameObject levelRoot)
        {
        }

        protected virtual void OnLevelSceneLoaded(GameObject sceneRoot)
        {
            _console.Log(this, "Scene loaded: '{0}'", sceneRoot.name);
            
            AddContentGo(sceneRoot);    
        }

        protected virtual void OnLevelLoaded()
        {
        }

        private IDependencyContainer _stateDependencyContainer;
        
        private UnityRenderSettings _renderSettings = new UnityRenderSettings();

        public override UnityLevelManager SceneManager
        {
            get
            {
                UnityLevelManager levelManager = gameObject.GetComponent<UnityLevelManager>();
                if (levelManager == null)
                {
                    levelManager = gameObject.AddComponent<UnityLevelManager>();
                    // The level manager is added and wired on first access, so the load callbacks
                    // receive this state's content root.
                    levelManager.Initialize(ContentRootGo, OnLevelRootLoaded, OnLevelSceneLoaded, OnLevelLoaded);
                }

                return levelManager;
            }
        }
        
        private void SetupCamera(Camera camera, int contentIndex)
        {
            // Each stack index owns a band of ten depth values. With StackIndex 2, a
            // negative-depth camera becomes 29 on the UI layer or 20 otherwise, while a camera at
            // depth 3 becomes 23.
            if (camera.depth < 0)
            {
                if (camera.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    camera.depth = StackIndex * 10 + 9;
                }
                else
                {
                    camera.depth = StackIndex * 10;
                }
            }   
            else
            {
                camera.depth += StackIndex * 10;
            }

            if (PresentationMode != StatePresentationModeId.FullScreen)
            {
                // States that are not full-screen clear only depth, so the layers beneath them
                // stay visible.
                camera.clearFlags = CameraClearFlags.Depth;
            }

            // Only the first MainCamera-tagged camera across all loaded scenes becomes the main
            // camera and triggers OnInitMainCamera.
            if (camera.tag == "MainCamera" && MainCameraGo == null)
            {
                MainCameraGo = camera.gameObject;
                OnInitMainCamera(camera); 
            }            
        }
        
        private void AddContentGo(GameObject go)
        {
            int contentIndex = ContentRootGo.transform.childCount;

            // Inactive cameras are included, so their depth is set too.
            Camera[] cameras = go.GetComponentsInChildren<Camera>(true);
            if (cameras != null)
            {
                foreach (Camera camera in cameras)
                {
                    SetupCamera(camera, contentIndex);
                }
            }
            
            // UI input on new content follows the state's current InputEnabled value.
            UnityUtility.EnableUiInput(go, InputEnabled);
            
            OnAddContent(go);
        }
    	
        #endregion
    }
}
