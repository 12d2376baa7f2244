/*
 * Recognizes a one-finger drag from the left mouse button or from a single touch. OnGestureStart
 * decides whether a pan begins. GetNextState then reports each frame whether it continues, ends,
 * is cancelled or fails. OnGestureUpdate fires the delegate on every update. On touch input, a
 * second finger makes GetNextState return Failed, because only a touch count of exactly one is
 * handled.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    #region UnityOneFingerPanGestureRecognizer

    /// <summary>
    /// Represents the one finger pan gesture recognizer.
    /// </summary>
    internal class UnityOneFingerPanGestureRecognizer : UnitySingleTouchGestureRecognizer, IPanGestureRecognizer
    {
        #region GestureRecognizer Members

        /// <inheritdoc />
        protected override GestureRecognizerStateId GetNextState(GestureInputSourceId inputSource)
        {
            // With the mouse, releasing the left button completes the pan and holding it keeps it
            // Possible; with the button neither held nor just released, the code falls through to
            // Failed.
            if (inputSource == GestureInputSourceId.Mouse)
            {
                if (Input.GetMouseButtonUp(MOUSE_BUTTON_LEFT))
                return GestureRecognizerStateId.Recognized;
                if (Input.GetMouseButton(MOUSE_BUTTON_LEFT))
                return GestureRecognizerStateId.Possible;
            }
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                // Ended is tested before Canceled, and any other phase (Moved, Stationary) keeps
                // the pan going.
                if (touch.phase == TouchPhase.Ended)
                    return GestureRecognizerStateId.Recognized;

                if (touch.phase == TouchPhase.Canceled)
                    return GestureRecognizerStateId.Cancelled;

                return GestureRecognizerStateId.Possible;
            }

            return GestureRecognizerStateId.Failed;
        }

        /// <inheritdoc />
        protected override bool OnGestureStart(GestureInputSourceId inputSource)
        {
            if (inputSource == GestureInputSourceId.Mouse)
            {
                // A left press starts a pan only while the right button is up and the press hits
                // the world. Releasing the right button while left is still held also starts one,
                // with no IsWorldTouch check.
                if (Input.GetMouseButtonDown(MOUSE_BUTTON_LEFT) && !Input.GetMouseButton(MOUSE_BUTTON_RIGHT))
                    return IsWorldTouch(TOUCH_ID_MOUSE);

                if (Input.GetMouseButtonUp(MOUSE_BUTTON_RIGHT) && Input.GetMouseButton(MOUSE_BUTTON_LEFT))
                    return true;
            }
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                // Only the frame in which the finger lands can start the pan, and only if that
                // finger's position hits the world.
                return (touch.phase == TouchPhase.Began && IsWorldTouch(touch.fingerId));
            }

            return false;
        }

        /// <inheritdoc />
        protected override void OnGestureUpdate(GestureInputSourceId inputSource, GesturePhaseId gesturePhase)
        {
            // The delegate fires for every update regardless of gesturePhase, so listeners see
            // each step of the drag, not only its end.
            ExecuteDelegate();
        }

        #endregion //GestureRecognizer Members

        #region IPanGestureRecognizer Members

        /// <inheritdoc />
        public int MinimumNumberOfTouches
        {
            get { return 1; }
        }

        /// <inheritdoc />
        public int MaximumNumberOfTouches
        {
            get { return 1; }
        }

        /// <inheritdoc />
        public float MaximumTouchesDistance
        {
            // A single finger has no spacing to limit: the getter is fixed at 0 and assigned
            // values are discarded.
            get { return 0; }
            set { }
        }

        /// <inheritdoc />
        public override bool IsContinuous
        {
            get
            {
                return true;
            }
        }

        #endregion //IPanGestureRecognizer Members

        #region Variables

        private readonly Touch[] _tmpTouches = new Touch[1];

        #endregion //Variables
    }

    #endregion //UnityOneFingerPanGestureRecognizer
}
