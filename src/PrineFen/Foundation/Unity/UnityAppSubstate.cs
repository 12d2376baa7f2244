/*
 * Substate inside a parent UnityAppState that shares the parent's content root, main camera and
 * scene manager. Its own input root is created under the parent's input root and named after the
 * substate, and SetEnabled toggles that root together with the substate's object.
 */
using System;
using UnityEngine;
using PrineFen.Foundation;

namespace PrineFen.Foundation.Unity
{
    public abstract class UnityAppSubstate : UnityAppStateBase
    {
        internal void Initialize(IPdaStateSwitcher stateManager, int stackIndex, UnityAppState parentState)
        {
            _parentState = parentState;
            Initialize(stateManager, stackIndex, parentState.ContentRootGo, parentState.MainCameraGo, parentState.InputRootGo.CreateChild(Name));
        }
        
        internal void SetEnabled(bool enabled)
        {
            gameObject.SetActive(enabled);
            InputRootGo.SetActive(enabled);
        }

        public override UnityLevelManager SceneManager
        {
            get { return _parentState.SceneManager; }
        }
        
        private UnityAppState _parentState;

	    protected override void OnPop()
	    {
            // The input root is destroyed explicitly because it sits under the parent's input
            // root, not under this object.
            UnityEngine.Object.Destroy(InputRootGo);
	    }
    }
}
