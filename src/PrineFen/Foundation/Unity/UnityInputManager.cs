/*
 * Provides the input service. Initialize adds Unity's EventSystem and StandaloneInputModule to the
 * manager's own GameObject. The factory methods map a requested touch configuration to a concrete
 * recognizer component and attach a new instance to the owner when the owner is a GameObject.
 * Otherwise the recognizer goes on the manager's object. Configurations without a matching
 * recognizer throw NotImplementedException.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents the Input Manager based on UnityEngine Input.
    /// </summary>
    internal class UnityInputManager : UnityServiceManager, IInputManager
    {
        public override void Initialize()
        {
            base.Initialize();

            // create unity Input system
            gameObject.AddComponent<EventSystem>();
            gameObject.AddComponent<StandaloneInputModule>();
        }

        #region IInputManager Members

        /// <summary>
        /// Reads and writes EventSystem.current, the event system Unity treats as active, which is
        /// not necessarily the one added in Initialize.
        /// </summary>
        public bool Enabled
        {
            get { return EventSystem.current.enabled; }
            set { EventSystem.current.enabled = value; }
        }

        /// <inheritdoc />
        public ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired, object owner)
        {
            // 1 yields UnitySingleTapGestureRecognizer and 2 yields
            // UnityDoubleTapGestureRecognizer; any other count throws.
            if (numberOfTouchesRequired == 1)
                return GetSceneGestureRecognizer<UnitySingleTapGestureRecognizer>(owner as GameObject);

            if (numberOfTouchesRequired == 2)
                return GetSceneGestureRecognizer<UnityDoubleTapGestureRecognizer>(owner as GameObject);
            
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public ILongPressGestureRecognizer CreateLongPressRecognizer(object owner)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches, object owner)
        {
            // Only the exact 1-to-1 range is supported; for example min 1, max 2 throws.
            if (minimumNumberOfTouches == 1 && maximumNumberOfTouches == 1)
                return GetSceneGestureRecognizer<UnityOneFingerPanGestureRecognizer>(owner as GameObject);

            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public IPinchGestureRecognizer CreatePinchRecognizer(object owner)
        {
            return GetSceneGestureRecognizer<UnityPinchGestureRecognizer>(owner as GameObject);
        }

        #endregion //IInputManager Members

        #region INamedContext

        public override string Name
        {
            get { return "InputManager"; }
        }

        #endregion //INamedContext

        #region Other stuff

        /// <summary>
        /// "owner as GameObject" gives null for any owner that is not a GameObject, for example a
        /// component, so such recognizers end up on the manager's object. Every call adds a fresh
        /// component; existing recognizers are never reused.
        /// </summary>
        private T GetSceneGestureRecognizer<T>(GameObject owner) where T : UnityGestureRecognizer
        {
            if (owner != null)
            {
                return owner.AddComponent<T>();
            }

            return gameObject.AddComponent<T>();
        }

        #endregion //Other stuff
    }
}
