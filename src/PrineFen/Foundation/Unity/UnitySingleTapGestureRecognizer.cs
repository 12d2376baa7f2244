/*
 * Recognizes a short single tap from the left mouse button or one touch. A tap starts when the
 * press lands on the world. It stays Possible while held within ±MaximumTouchOffset of the start
 * position on each axis and is Recognized on release. Holding longer than MaximumTouchDuration,
 * drifting too far or using another finger count makes it fail. The delegate runs only when the
 * gesture reaches the Finished phase.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    #region UnitySingleTapGestureRecognizer

    /// <summary>
    /// Represents the single-tap gesture recognizer.
    /// </summary>
    internal sealed class UnitySingleTapGestureRecognizer : UnitySingleTouchGestureRecognizer, ITapGestureRecognizer
    {
        #region GestureRecognizer Members

        /// <inheritdoc />
        protected override GestureRecognizerStateId GetNextState(GestureInputSourceId inputSource)
        {
            // check touch duration
            if (TimeSinceStarted > _maximumTouchDuration)
                return GestureRecognizerStateId.Failed;

            if (inputSource == GestureInputSourceId.Mouse)
            {
                // The release frame is not position-checked, so drift is only caught on frames
                // while the button is still held.
                if (Input.GetMouseButtonUp(MOUSE_BUTTON_LEFT))
                    return GestureRecognizerStateId.Recognized;

                if (Input.GetMouseButton(MOUSE_BUTTON_LEFT))
                {
                    if (CheckTouchPosition(Input.mousePosition))
                        return GestureRecognizerStateId.Possible;
                }
            }
            else if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                // Ended is likewise checked before position; only Moved or Stationary frames are
                // tested against the offset.
                if (touch.phase == TouchPhase.Ended)
                    return GestureRecognizerStateId.Recognized;

                if (touch.phase == TouchPhase.Canceled)
                    return GestureRecognizerStateId.Cancelled;

                if (CheckTouchPosition(touch.position))
                    return GestureRecognizerStateId.Possible;
            }

            return GestureRecognizerStateId.Failed;
        }

        /// <inheritdoc />
        protected override bool OnGestureStart(GestureInputSourceId inputSource)
        {
            if (inputSource == GestureInputSourceId.Mouse)
            {
                return (Input.GetMouseButtonDown(MOUSE_BUTTON_LEFT) && IsWorldTouch(TOUCH_ID_MOUSE));
            }
            
            if (Input.touchCount == 1)
            {
                // Hit-tests with TOUCH_ID_FIRST_TOUCH rather than the touch's own fingerId.
                return (Input.GetTouch(0).phase == TouchPhase.Began && IsWorldTouch(TOUCH_ID_FIRST_TOUCH));
            }

            return false;
        }

        /// <inheritdoc />
        protected override void OnGestureUpdate(GestureInputSourceId inputSource, GesturePhaseId gesturePhase)
        {
            // tap works only until its end :)
            if (gesturePhase == GesturePhaseId.Finished)
            {
                ExecuteDelegate();
            }
        }

        #endregion //GestureRecognizer Members

        #region ITapeGestureRecognizer Members

        /// <inheritdoc />
        public int NumberOfTouchesRequired
        {
            get { return 1; }
        }

        /// <inheritdoc />
        public float MaximumTouchOffset
        {
            get { return _maximumTouchOffset; }
            set { _maximumTouchOffset = value; }
        }

        /// <inheritdoc />
        public float MaximumTouchDuration
        {
            get { return _maximumTouchDuration; }
            set { _maximumTouchDuration = value; }
        }

        #endregion //ITapeGestureRecognizer Members

        #region Other Stuff

        private bool CheckTouchPosition(Vector2 pos)
        {
            // Each axis is tested on its own, so the allowed area is a square: with offset 5,
            // moving (4, 4) passes while (6, 0) fails even though (4, 4) is farther.
            float dx = Mathf.Abs(pos.x - _startPosition.x);
            float dy = Mathf.Abs(pos.y - _startPosition.y);
            
            return (dx <= _maximumTouchOffset && dy <= _maximumTouchOffset);
        }

        #endregion //Other Stuff

        #region Inspector

        /// <summary>
        /// Compared with TimeSinceStarted before any input is read, so a hold that runs too long
        /// fails even on the release frame.
        /// </summary>
        [SerializeField, Tooltip("Maximum time until touch end")]
        private float _maximumTouchDuration = 0.5f;
        /// <summary>
        /// Compared against the difference between Input positions and the start position on each
        /// axis separately.
        /// </summary>
        [SerializeField, Tooltip("Maximum touch offset from initial position")]
        private float _maximumTouchOffset = 5;

        #endregion //Inspector
    }

    #endregion //UnitySingleTapGestureRecognizer
}
