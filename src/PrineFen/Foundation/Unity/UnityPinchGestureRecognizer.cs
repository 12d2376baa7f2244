/*
 * Tracks a two-finger pinch, or emulates one with the mouse, and exposes scale, velocity, rotation
 * angle and center point. For touch, Scale is the current finger distance divided by the distance
 * captured at start. For the mouse, scroll ticks multiply a stored _scale and the second point is
 * pinned at screen center. OnGestureUpdateTouchPosition moves the current positions into the Last
 * fields before storing new ones, so Angle compares the two most recent samples. Reset puts the
 * scale back to 1 and clears all stored positions.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    #region UnityPinchGestureRecognizer

    /// <summary>
    /// Represents the pinch gesture recognizer.
    /// </summary>
    internal class UnityPinchGestureRecognizer : UnityGestureRecognizer, IPinchGestureRecognizer
    {
        /// <inheritdoc />
        protected override GestureRecognizerStateId GetNextState(GestureInputSourceId inputSource)
        {
            // Mouse emulation stays Possible while scrolling or Ctrl+left is active and becomes
            // Recognized as soon as neither is, so the mouse path never fails or cancels.
            if (inputSource == GestureInputSourceId.Mouse)
            {
                if (IsMouseInputProvided())
                    return GestureRecognizerStateId.Possible;

                return GestureRecognizerStateId.Recognized;
            }

            // Any touch count other than two fails; lifting either finger completes the pinch, and
            // Ended wins over Canceled when both occur.
            if (Input.touchCount == 2)
            {
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                if (touch0.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Ended)
                    return GestureRecognizerStateId.Recognized;

                if (touch0.phase == TouchPhase.Canceled || touch1.phase == TouchPhase.Canceled)
                    return GestureRecognizerStateId.Cancelled;
                
                return GestureRecognizerStateId.Possible;
            }

            return GestureRecognizerStateId.Failed;
        }

        /// <inheritdoc />
        protected override bool OnGestureStart(GestureInputSourceId inputSource)
        {
            // A mouse pinch starts on scroll or Ctrl with the left button held, but only when the
            // pointer hits the world.
            if (inputSource == GestureInputSourceId.Mouse)
                return IsMouseInputProvided() && IsWorldTouch(TOUCH_ID_MOUSE);

            if (Input.touchCount == 2)
            {
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);

                // There are three starting cases: finger 0 lands while finger 1 is already down,
                // finger 1 lands while finger 0 is down, or both land in the same frame. Only
                // newly landed fingers are hit-tested with IsWorldTouch.
                return (touch0.phase == TouchPhase.Began && (touch1.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Stationary) && IsWorldTouch(touch0.fingerId)) ||
                    (touch1.phase == TouchPhase.Began && (touch0.phase == TouchPhase.Moved || touch0.phase == TouchPhase.Stationary) && IsWorldTouch(touch1.fingerId)) ||
                    (touch0.phase == TouchPhase.Began && touch1.phase == TouchPhase.Began && IsWorldTouch(touch0.fingerId) && IsWorldTouch(touch1.fingerId));
            }
            
            return false;
        }

        /// <inheritdoc />
        protected override void OnGestureUpdate(GestureInputSourceId inputSource, GesturePhaseId gesturePhase)
        {
            if (inputSource == GestureInputSourceId.Mouse)
            {
                // Each update multiplies the stored scale by that frame's scroll factor. For
                // example, 1.04 followed by another +1 tick gives 1.04 × 1.04 ≈ 1.082, and a frame
                // without scroll multiplies by 1.
                _scale *= CalcScaleFromScrollDelta();
            }

            ExecuteDelegate();
        }

        /// <inheritdoc />
        protected override void OnGestureUpdateTouchPosition(GestureInputSourceId inputSource, bool initialPosition)
        {
            Vector2 touch0Position;
            Vector2 touch1Position;
            if (inputSource == GestureInputSourceId.Mouse)
            {
                touch0Position = Input.mousePosition;
                // The pointer acts as one finger with the other pinned at screen center, so Angle
                // reports the pointer's rotation around the center.
                touch1Position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            }
            else
            {
                touch0Position = Input.GetTouch(0).position;
                touch1Position = Input.GetTouch(1).position;
            }

            // On the first sample Last is set to the current position, so the first Angle is 0 and
            // the center shows no movement.
            if (initialPosition)
            {
                _touchInfo[0].LastX = touch0Position.x;
                _touchInfo[0].LastY = touch0Position.y;
                _touchInfo[1].LastX = touch1Position.x;
                _touchInfo[1].LastY = touch1Position.y;
                if (inputSource == GestureInputSourceId.Mouse)
                {
                    _touchCenter.LastX = touch0Position.x;
                    _touchCenter.LastY = touch0Position.y;
                    // An initial distance of zero makes Scale fall back to the scroll-driven
                    // _scale instead of a distance ratio.
                    _initialDistance = 0;
                    _scale = CalcScaleFromScrollDelta();
                }
                else
                {
                    _touchCenter.LastX = (touch0Position.x + touch1Position.x) * 0.5f;
                    _touchCenter.LastY = (touch0Position.y + touch1Position.y) * 0.5f;
                    // This is the reference distance for Scale: fingers starting 200 px apart and
                    // now 300 px apart give Scale 1.5.
                    _initialDistance = Vector2.Distance(touch0Position, touch1Position);
                    _scale = 1;
                }
            }
            else
            {
                // Later samples shift the previous current values into Last before they are
                // overwritten, so Last always holds the prior frame's positions.
                _touchInfo[0].LastX = _touchInfo[0].X;
                _touchInfo[0].LastY = _touchInfo[0].Y;
                _touchInfo[1].LastX = _touchInfo[1].X;
                _touchInfo[1].LastY = _touchInfo[1].Y;
                _touchCenter.LastX = _touchCenter.X;
                _touchCenter.LastY = _touchCenter.Y;
            }

            _touchInfo[0].X = touch0Position.x;
            _touchInfo[0].Y = touch0Position.y;
            _touchInfo[1].X = touch1Position.x;
            _touchInfo[1].Y = touch1Position.y;
            // For the mouse the center is the pointer itself, not the midpoint between the pointer
            // and screen center.
            _touchCenter.X = inputSource == GestureInputSourceId.Mouse ? touch0Position.x : (touch0Position.x + touch1Position.x) * 0.5f;
            _touchCenter.Y = inputSource == GestureInputSourceId.Mouse ? touch0Position.y : (touch0Position.y + touch1Position.y) * 0.5f;
        }

        #region Inspector

        /// <summary>
        /// Scale per scroll unit; values further above 1 zoom more per tick.
        /// </summary>
        [SerializeField]
        private float _mouseScrollSpeedFactor = 1.04f;

        #endregion //Inspector

        #region IPinchGestureRecognizer Members

        /// <inheritdoc />
        public float Scale
        {
            get
            {
                // The Epsilon guard avoids dividing by zero and also selects mouse mode, where
                // _initialDistance stays 0.
                if (_initialDistance > Mathf.Epsilon)
                {
                    float distance = Vector2.Distance(new Vector2(_touchInfo[0].X, _touchInfo[0].Y), new Vector2(_touchInfo[1].X, _touchInfo[1].Y));
                    return distance / _initialDistance;
                }

                return _scale;
            }
        }

        /// <inheritdoc />
        public float Velocity
        {
            get
            {
                float scale = Scale;
                // Growing pinches give scale/time and shrinking ones give -1/scale/time, so both
                // directions are symmetric. Scale 2 after 2 s gives 1, scale 0.5 after 2 s gives
                // -1, and scale exactly 1 takes the negative branch.
                if (scale > 1)
                {
                    return scale / TimeSinceStarted;
                }

                return -1F / scale / TimeSinceStarted;
            }
        }

        /// <inheritdoc />
        public float Angle
        {
            // Returns the rotation in degrees of the line joining the two points between the
            // previous and the current sample, not since the gesture began.
            get { return GetAngularDiff(_touchInfo[0], _touchInfo[1]); }
        }

        #endregion //IPinchGestureRecognizer Members

        #region GestureRecognizer Members

        /// <inheritdoc />
        public override void Reset()
        {
            base.Reset();
            _scale = 1;
            _initialDistance = 0;
            _touchCenter.Reset();
            _touchInfo[0].Reset();
            _touchInfo[1].Reset();
        }

        #endregion //GestureRecognizer Members

        #region IPreciseGestureRecognizer Members

        /// <inheritdoc />
        public override GestureTouchPosition CenterPoint
        {
            get { return _touchCenter; }
        }

        /// <inheritdoc />
        public override bool IsContinuous
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc />
        public override int TouchCount
        {
            get { return 2; }
        }

        /// <inheritdoc />
        public override GestureTouchPosition GetTouch(int touchId)
        {
            // touchId indexes the two-element array directly, so only 0 and 1 are valid.
            return _touchInfo[touchId];
        }

        #endregion //IPreciseGestureRecognizer Members

        #region Other Stuff

        private bool IsMouseInputProvided()
        {
            // Any vertical scroll, or either Ctrl key with the left button held, counts as mouse
            // pinch input.
            bool isKeyPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool isMousePressed = Input.GetMouseButton(MOUSE_BUTTON_LEFT);
            bool isMouseScrolled = Input.mouseScrollDelta.y != 0f;

            return isMouseScrolled || (isKeyPressed && isMousePressed);
        }

        private float CalcScaleFromScrollDelta()
        {
            // With factor 1.04, a scroll of +1 gives 1.04 and -1 gives -1/(-1.04) ≈ 0.962, the
            // reciprocal, so one tick in and one tick out cancel. A scroll of 0 gives 1.
            float scrollDelta = Input.mouseScrollDelta.y;
            if (scrollDelta > 0)
                return scrollDelta * _mouseScrollSpeedFactor;

            if (scrollDelta < 0)
                return -1F / (scrollDelta * _mouseScrollSpeedFactor);

            return 1;
        }

        private float GetAngularDiff(GestureTouchPosition touch1, GestureTouchPosition touch2)
        {
            // Atan2 returns angles in -180..180. When the line crosses the ±180 boundary between
            // samples, the current angle is shifted by 360. For example, last -170 and now 170
            // becomes -190, giving -20 instead of 340.
            float angle = Mathf.Atan2((touch1.Y - touch2.Y), (touch1.X - touch2.X)) * Mathf.Rad2Deg;
            float lastAngle = Mathf.Atan2((touch1.LastY - touch2.LastY), (touch1.LastX - touch2.LastX)) * Mathf.Rad2Deg;

            if (angle > 90 && lastAngle < -90)
                angle -= 360;

            if (angle < -90 && lastAngle > 90)
                angle += 360;

            return angle - lastAngle;
        }

        #endregion //Other Stuff

        #region Variables

        /// <summary>
        /// Zero selects scroll-based scaling; for touch it is set from the finger distance at
        /// start.
        /// </summary>
        private float _initialDistance = 0;
        private float _scale = 1;

        private GestureTouchPosition _touchCenter;
        private readonly GestureTouchPosition[] _touchInfo = new GestureTouchPosition[2];

        #endregion //Variables
    }

    #endregion //UnityPinchGestureRecognizer
}
