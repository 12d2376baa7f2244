/*
 * Steers the main camera each frame: Update runs up to three swappable actions (placement and aim,
 * field of view, depth-of-field focus), then eases the camera toward the target position _camPos,
 * turns it toward LookPoint and passes position, rotation and _camFov to the interpolator. Public
 * calls such as MoveToPosition, LookAtObject, FlyByStadium and the zoom methods only swap those
 * actions or the targets they read. The actions aim by moving LookPoint's parent, so LookPoint
 * keeps its local offset. Timed effects run as coroutines on the ICommonRoot, with one
 * field-of-view and one blur coroutine tracked at a time.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class InGameCamera : CameraMovement
    {
        #region Constants
        /// <summary>
        /// Lower clamp for the field of view computed when framing two objects.
        /// </summary>
        private const float cCameraMinFov = 1;
        /// <summary>
        /// Default field of view: used at construction, as SetCameraFov's default and when
        /// following a player, and as the upper clamp when framing two objects.
        /// </summary>
        const float cCameraZoomStandartFov = 60;
        /// <summary>
        /// Distance under which a move counts as arrived and Finished is set.
        /// </summary>
        const float cMinDistanceToPoint = 0.5f;
        private const float cCameraZoomAnimationTime = 0.5f;
        /// <summary>
        /// Degrees of field of view removed per second by ZoomToObject by default.
        /// </summary>
        private const float cCameraFastZoomSpeed = 40;
        /// <summary>
        /// Viewport height that ends ZoomToObject once the object's pivot falls to or below it.
        /// </summary>
        private const float cCameraZoomMinViewportPos = 0.2f;
        /// <summary>
        /// World height of the aim point when looking at a player.
        /// </summary>
        private const float cPlayerCenter = 1.25f;
        private const float cCameraLerpSpeed1 = 1;
        private const float cCameraLerpSpeed4 = 4;
        /// <summary>
        /// Extra width added to the span between two framed objects.
        /// </summary>
        private const float cZoomMargin = 1f;
        private const float cCameraRotationLerpSpeed = 10;
        /// <summary>
        /// Speeds up the ball zoom so endFov is reached before the ball's progress hits 1; see
        /// FollowHittedBall.
        /// </summary>
        private const float cBallMoveProgressMultiplier = 1.4f;
        private const float cStartZoomingValue = 0.6f;
        /// <summary>
        /// Scales flat distance to a blend factor, so full zoom-in is reached at 100 units; see
        /// CalculateCameraFov.
        /// </summary>
        private const float cHittedBallLerpMultiplier = 0.01f;
        private const float cHittedBallStartFov = 10f;
        private const float cHittedBallEndFov = 1.5f;
        /// <summary>
        /// Devices reporting less system memory than this, in megabytes, skip depth of field.
        /// </summary>
        private const float cMemorySizeLimit = 600f;

        #endregion

        #region Declarations

        /// <summary>
        /// Player-follow offset: z units behind, x to the left, and y as an absolute world height
        /// rather than a relative one.
        /// </summary>
        private readonly Vector3 _cameraPlayerOffset = new Vector3(1, 1.5f, 3);
        private readonly Camera _mainCamera;
        private readonly Camera _nearWicketCamera;
        private readonly ICommonRoot _commonRoot;
        private readonly MobileDoF _mobileDoF;
        private readonly MobileDofPostEffectsFinalBlit _mobileDofFinalBlit;

        /// <summary>
        /// Target position that Update eases toward; written by the per-frame actions and the
        /// setters.
        /// </summary>
        private Vector3 _camPos;
        /// <summary>
        /// Field of view handed to the interpolator every frame; coroutines and zoom actions write
        /// it.
        /// </summary>
        private float _camFov;
        private Ball _cricketBall;
        /// <summary>
        /// Per-second rates multiplied by Time.deltaTime as lerp factors in Update; both start at
        /// zero, so the camera neither moves nor turns until a call sets them.
        /// </summary>
        private float _camLerpMoveSpeed;
        private float _camLerpRotationSpeed;
        private Vector3 _offsetVector;
        private Vector3 _pointToMove;
        private Vector3 _lookPoint;

        private Transform _transformToFollow;
        private Transform _transformToLook;

        /// <summary>
        /// Kept so a new field-of-view animation can stop the running one; each coroutine clears it
        /// when it ends.
        /// </summary>
        private System.Collections.IEnumerator _fovAnimationCoroutine;
        private System.Collections.IEnumerator _blurAnimationCoroutine;
        /// <summary>
        /// Callback of the running blur fade, invoked by EnableDepthOfField if that fade is stopped
        /// early.
        /// </summary>
        private System.Action _blurAnimationCallback;

        /// <summary>
        /// Per-frame actions, run by Update in this order; null turns that behaviour off.
        /// </summary>
        private System.Action _updateAction;
        private System.Action _updateFovAction;
        private System.Action<Transform> _updateBlurAction;

        /// <summary>
        /// Ball progress seen on the previous frame while following a hit ball; a drop switches to
        /// plain tracking.
        /// </summary>
        private float _lastBallMoveProgress;
        private Transform _firstZoomingTransform;
        private Transform _secondZoomingTransform;
        private Transform _focusTransform;

        #endregion

        #region Properties

        public Vector3 StartPosition { get; private set; }
        public Vector3 CurrentPosition
        {
            get { return _mainCamera.transform.position; }
        }
        public float CameraFov
        {
            get { return _mainCamera.fieldOfView; }
        }
        public Transform LookPoint { get; private set; }
        #endregion

        public InGameCamera(CameraInterpolator interpolator, Camera cam, Camera nearWicketCamera, Transform lookPointHolder, ICommonRoot commonRoot) : base(interpolator)
        {
            _mainCamera = cam;
            _camFov = cCameraZoomStandartFov;
            Interpolator = interpolator;
            StartPosition = cam.transform.position;
            LookPoint = lookPointHolder;
            _commonRoot = commonRoot;
            _nearWicketCamera = nearWicketCamera;
            _mobileDoF = _mainCamera.GetComponent<MobileDoF>();
            _mobileDofFinalBlit = _mainCamera.GetComponentInChildren<MobileDofPostEffectsFinalBlit>();
        }

        /// <summary>
        /// The ball must be assigned before LookAtObject gets a null transform or uses LookAtBall,
        /// since both read it.
        /// </summary>
        public void AssignParameters(Ball ball, GameObject bowler)
        {
            _cricketBall = ball;
        }

        #region Public

        /// <summary>
        /// Writes both the camera and _camFov so the next Update passes the same value to the
        /// interpolator.
        /// </summary>
        public void SetCameraFov(float fov = cCameraZoomStandartFov)
        {
            _mainCamera.fieldOfView = fov;
            _camFov = fov;
        }

        /// <summary>
        /// Setting the target too leaves Update nothing to ease, though an active _updateAction may
        /// overwrite _camPos on the next frame.
        /// </summary>
        public void SetCameraPosition(Vector3 cameraPosition)
        {
            _mainCamera.transform.position = cameraPosition;
            _camPos = cameraPosition;
        }

        public void SetCameraPosition(Vector3 cameraPosition, Vector3 lookPoint)
        {
            // Clearing the action holds the camera here instead of letting an earlier move or look
            // behaviour pull it away.
            _updateAction = null;
            _mainCamera.transform.position = cameraPosition;
            _camPos = cameraPosition;
            // Moving the look point's parent keeps later Update rotations aimed at this point.
            LookPoint.parent.position = lookPoint;
            _mainCamera.transform.LookAt(lookPoint);
        }

        public override void Update()
        {
            // Actions run first so the targets they write are used in this same frame.
            if (_updateAction != null)
                _updateAction();

            if (_updateFovAction != null)
                _updateFovAction();

            if (_updateBlurAction != null)
                _updateBlurAction(_focusTransform);

            // Exponential easing: at 60 fps with rate 4, each frame closes about 6.7 percent of
            // the remaining gap.
            var nextPos = Vector3.Lerp(_mainCamera.transform.position, _camPos, Time.deltaTime * _camLerpMoveSpeed);
            var rotationVector = LookPoint.position - nextPos;
            var needRotation = Quaternion.LookRotation(rotationVector.normalized);
            var nextRotation = Quaternion.Slerp(_mainCamera.transform.rotation, needRotation, Time.deltaTime * _camLerpRotationSpeed);
            Interpolator.UpdateCamera(nextPos, nextRotation, _camFov);
        }

        public void AnimateCameraFov(float fromFov, float toFov, float animationTime = cCameraZoomAnimationTime, System.Action callback = null)
        {
            // Stopping the previous animation keeps two coroutines from writing _camFov; its
            // callback is not invoked.
            if (_fovAnimationCoroutine != null)
                _commonRoot.EndCoroutine(_fovAnimationCoroutine);

            _fovAnimationCoroutine = ProcessCameraFovAnimation(fromFov, toFov, animationTime, null, callback);
            _commonRoot.ExecuteCoroutine(_fovAnimationCoroutine);
        }

        public void AnimateCameraFov(AnimationCurve animationCurve, float animationTime = cCameraZoomAnimationTime, System.Action callback = null)
        {
            if (_fovAnimationCoroutine != null)
                _commonRoot.EndCoroutine(_fovAnimationCoroutine);

            // fromFov and toFov are ignored here; the curve maps progress from 0 to 1 straight to
            // a field of view.
            _fovAnimationCoroutine = ProcessCameraFovAnimation(0, 0, animationTime, animationCurve, callback);
            _commonRoot.ExecuteCoroutine(_fovAnimationCoroutine);
        }

        /// <summary>
        /// Shares the field-of-view coroutine slot, so it cancels any running FOV animation, and a
        /// later FOV animation cancels it.
        /// </summary>
        public void ZoomToObject(GameObject objectToZoom, float pivotOffset = 0, float height = 1, float zoomSpeed = cCameraFastZoomSpeed, System.Action callback = null)
        {
            if (_fovAnimationCoroutine != null)
                _commonRoot.EndCoroutine(_fovAnimationCoroutine);

            _fovAnimationCoroutine = ProcessCameraZoomToObject(objectToZoom, pivotOffset, height, zoomSpeed, callback);
            _commonRoot.ExecuteCoroutine(_fovAnimationCoroutine);
        }

        public void ZoomBetweenTwoObjects(Transform firstPoint, Transform secondPoint)
        {
            _firstZoomingTransform = firstPoint;
            _secondZoomingTransform = secondPoint;
            // The lambda reads both transforms each frame, so moving objects stay framed until
            // StopZooming or another zoom call replaces it.
            _updateFovAction = () => CalculateFovBetweenTwoPosition(_firstZoomingTransform.position, _secondZoomingTransform.position, cZoomMargin);
        }

        public void ZoomBetweenTwoObjects(Transform firstPoint, Vector3 secondPoint)
        {
            _firstZoomingTransform = firstPoint;
            // Only the first point is tracked; the second is captured once as a fixed position.
            _updateFovAction = () => CalculateFovBetweenTwoPosition(_firstZoomingTransform.position, secondPoint, cZoomMargin);
        }

        public void StopZooming()
        {
            _updateFovAction = null;
        }

        /// <summary>
        /// With no look transform, lookOffset is stored but has no effect, because
        /// MoveCameraToPosition applies the offset only to a transform.
        /// </summary>
        public void MoveToPosition(Vector3 positionToMove, Vector3 lookPoint, float moveSpeed = cCameraLerpSpeed4, Vector3 lookOffset = new Vector3())
        {
            _lookPoint = lookPoint;
            _transformToLook = null;
            SetMoveParameters(ECameraMoveType.MoveToPoint, positionToMove, moveSpeed, lookOffset);
        }

        /// <summary>
        /// The aim follows the transform each frame, shifted by lookOffset along the transform's
        /// own axes.
        /// </summary>
        public void MoveToPosition(Vector3 positionToMove, Transform lookPoint, float moveSpeed = cCameraLerpSpeed4, Vector3 lookOffset = new Vector3())
        {
            _transformToLook = lookPoint;
            _lookPoint = lookPoint.position;
            SetMoveParameters(ECameraMoveType.MoveToPoint, positionToMove, moveSpeed, lookOffset);
        }

        public void FlyByStadium(ECameraFlyType flyType, Transform lookPoint = null, BezierCurve path = null)
        {
            _camLerpRotationSpeed = 10f;
            _camLerpMoveSpeed = 1f;
            LookPoint.parent.position = lookPoint == null ? Vector3.zero : lookPoint.position;
            // SetCameraPosition clears _updateAction, so the orbit has to be assigned after it;
            // without a lookPoint the pivot is the world origin.
            SetCameraPosition(_mainCamera.transform.position, LookPoint.parent.position);
            _updateAction = RotateCameraAroundPivot;

            // Only MoveFromStadiumCenter swaps the orbit for path movement; other fly types keep
            // orbiting.
            switch (flyType)
            {
                case ECameraFlyType.MoveFromStadiumCenter:
                    SetPathMovement(path);
                    break;
            }
        }

        public void LookAtObject(ECameraLookType lookType, Transform transformToLook, Vector3 offset = new Vector3(), float cameraRotationSpeed = 10f, bool ignoreHeight = false)
        {
            // A null transform falls back to the ball. The target position is left as it was, so
            // the camera keeps easing toward the last _camPos while it turns.
            _transformToLook = transformToLook != null ? transformToLook : _cricketBall.BallTransform;
            _transformToFollow = _transformToLook;
            _pointToMove = _mainCamera.transform.position;
            _lookPoint = _transformToLook.position;
            _offsetVector = offset;
            SetLookAtObjectState(lookType, cameraRotationSpeed, ignoreHeight);
        }

        public void LookAtPosition(Vector3 lookPoint, Vector3 offset = new Vector3(), float cameraRotationSpeed = 10f)
        {
            _transformToLook = null;
            _transformToFollow = _transformToLook;
            _pointToMove = _mainCamera.transform.position;
            _lookPoint = lookPoint;
            _offsetVector = offset;
            SetLookAtObjectState(ECameraLookType.LookAtPosition, cameraRotationSpeed, false);
        }

        public void MoveLookPoint(Vector3 startPoint, Vector3 endPoint, float animationTime = 1f, System.Action callback = null)
        {
            // The coroutine is not tracked, so only the root's EndAllCoroutines can stop it; it
            // also competes with any _updateAction that writes the look point.
            _commonRoot.ExecuteCoroutine(ProcessMoveLookPoint(startPoint, endPoint, animationTime, callback));
        }

        public void EnableNearWicketCamera(bool enable)
        {
            // Exactly one of the two cameras is active after this call.
            _mainCamera.gameObject.SetActive(!enable);
            _nearWicketCamera.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Only the camera's height is dropped. Example: a camera at (0,10,0) flattens to the
        /// origin; a look position at (30,0,40) is 50 away, giving 50 × 0.01 = 0.5 and Lerp(10,
        /// 1.5, 0.5) = 5.75. Lerp clamps, so 100 or more gives 1.5.
        /// </summary>
        public float CalculateCameraFov(Vector3 lookPosition)
        {
            var startFlatPosition = _mainCamera.transform.position;
            startFlatPosition.y = 0f;
            var distance = Vector3.Distance(startFlatPosition, lookPosition);
            var lerp = distance * cHittedBallLerpMultiplier;
            var lerpValue = Mathf.Lerp(cHittedBallStartFov, cHittedBallEndFov, lerp);
            return lerpValue;
        }

        public void ResetDepthOfField(bool enable)
        {
            // Without the component nothing changes, not even the focus action.
            if (_mobileDoF == null) return;

            _mobileDoF.enabled = enable;
            // The final blit is switched off whatever enable is, and focus tracking stops; a
            // running blur fade keeps going.
            _mobileDofFinalBlit.enabled = false;
            _updateBlurAction = null;
        }

        public void EnableDepthOfField(bool enable, Transform lookPoint = null, float offset = 0f, System.Action callback = null)
        {
            // Low-memory devices and cameras without the component skip the effect but still
            // report completion through callback.
            if (_mobileDoF == null || SystemInfo.systemMemorySize < cMemorySizeLimit)
            {
                Helper.Callback.Invoke(callback);
                return;
            }

            // Stopping a running fade means it never reaches its own callback, so that callback is
            // invoked here.
            if (_blurAnimationCoroutine != null)
            {
                _commonRoot.EndCoroutine(_blurAnimationCoroutine);
                if (_blurAnimationCallback != null) _blurAnimationCallback();
            }

            // Remembered so a later call can fire it if this fade is cut short; a fade that ends
            // normally invokes it itself and clears _blurAnimationCoroutine, so it is not fired
            // twice.
            _blurAnimationCallback = callback;

            _blurAnimationCoroutine = AnimateDepthOfField(enable, callback);
            _commonRoot.ExecuteCoroutine(_blurAnimationCoroutine);

            // While enabled, Update refocuses on lookPoint every frame.
            if (enable)
            {
                _focusTransform = lookPoint;
                _updateBlurAction = UpdateDepthDistance;
            }
            else
            {
                _updateBlurAction = null;
            }
        }

        #endregion

        #region Private
        System.Collections.IEnumerator AnimateDepthOfField(bool enable, System.Action callback = null)
        {
            float lerpDelta = 0;
            float startTime = Time.time;
            // 2 per second makes the fade last 0.5 s.
            float fadeRate = 2f;
            // Fading in starts from the current intensity; fading out always starts at 2, so a
            // lower current blur first jumps up.
            float startBlur = enable ? _mobileDoF.BlurIntensity : 2f;
            float endBlur = enable ? 2f : 0f;

            // The components are switched on before a fade in and off only after a fade out, so
            // the blur shows for the whole fade.
            if (enable)
            {
                _mobileDoF.enabled = true;
                _mobileDofFinalBlit.enabled = true;
            }

            while (lerpDelta < 1)
            {
                // Example: 0.25 s in, lerpDelta is 0.5. Lerp clamps, so the last step lands
                // exactly on endBlur.
                lerpDelta = (Time.time - startTime) * fadeRate;
                _mobileDoF.BlurIntensity = Mathf.Lerp(startBlur, endBlur, lerpDelta);
                yield return 0;
            }

            if (!enable)
            {
                _mobileDoF.enabled = false;
                _mobileDofFinalBlit.enabled = false;
            }
                
            if (callback != null) callback();
            // Cleared so the next EnableDepthOfField sees no fade running.
            _blurAnimationCoroutine = null;
        }

        private void SetPathMovement(BezierCurve path)
        {
            // Without a path only a warning is logged, and the orbit set by FlyByStadium stays.
            if (path == null)
            {
                Debug.LogWarning("Path not set");
                return;
            }

            // Moves the camera itself to the curve start, not just the target.
            SetCameraPosition(path.GetsBezierPoint(0));
            float startTime = Time.time;
            // A rate of 0.1 per second runs the whole curve in 10 s; CalculateLerpDelta clamps at
            // 1, so the camera then stays at the curve's end.
            _updateAction = () => MoveCameraAlongPath(path, startTime, 0.1f);
        }

        private void RotateCameraAroundPivot()
        {
            // Rotating the camera's actual offset rather than _camPos keeps the target one step
            // ahead. With the move rate of 1, each frame covers deltaTime of that degree, about
            // one degree per second at any frame rate.
            Vector3 pivotPoint = LookPoint.parent.position;
            var cam = _mainCamera.transform.position - pivotPoint;
            // Euler(Vector3.up) is a 1 degree turn about Y, applied each frame; the move speed of
            // 1 set before this turns it into a slow orbit around the pivot.
            _camPos = pivotPoint + Quaternion.Euler(Vector3.up) * cam;
        }

        void MoveCameraAlongPath(BezierCurve path, float startTime, float animationTime)
        {
            float lerpDelta = CalculateLerpDelta(startTime, animationTime);
            _camPos = path.GetsBezierPoint(lerpDelta);
        }

        /// <summary>
        /// animationTime is a rate per second here, not a duration; Clamp01 holds the result at 1
        /// once it is reached.
        /// </summary>
        float CalculateLerpDelta(float startTime, float animationTime)
        {
            float lerpDelta = (Time.time - startTime) * animationTime;
            lerpDelta = Mathf.Clamp01(lerpDelta);
            return lerpDelta;
        }

        /// <summary>
        /// Offsets along the transform's own forward, right and up axes, which are unit length, so
        /// scale does not stretch it; for example, (0, 1.25, 0) rises along a tilted player's up
        /// axis.
        /// </summary>
        static Vector3 MovesCenter(Transform transformToFollow, Vector3 offset)
        {
            var lookPoint = transformToFollow.position 
                          + transformToFollow.forward * offset.z
                          + transformToFollow.right * offset.x
                          + transformToFollow.up * offset.y;
            return lookPoint;
        }

        /// <summary>
        /// Uses world axes, so the target's rotation, such as a spinning ball, does not swing the
        /// look point.
        /// </summary>
        static Vector3 MovesCenterWorld(Transform transformToFollow, Vector3 offset)
        {
            var lookPoint = transformToFollow.position
                          + Vector3.forward * offset.z
                          + Vector3.right * offset.x
                          + Vector3.up * offset.y;
            return lookPoint;
        }

        System.Collections.IEnumerator ProcessCameraFovAnimation(
            float fromFov, float toFov, float animationTime, 
            AnimationCurve animationCurve = null, System.Action callback = null)
        {
            float lerpDelta = 0;
            float startTime = Time.time;
            // Turns the duration into a rate: 0.5 s becomes 2 per second.
            animationTime = 1f / animationTime;

            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime) * animationTime;
                // Lerp clamps, so the last step lands exactly on toFov; the curve is instead
                // evaluated at whatever value above 1 the last frame reached.
                _camFov = animationCurve != null ? animationCurve.Evaluate(lerpDelta) : Mathf.Lerp(fromFov, toFov, lerpDelta);

                yield return 0;
            }

            if (callback != null)
                callback();

            _fovAnimationCoroutine = null;
        }

        System.Collections.IEnumerator ProcessCameraZoomToObject(GameObject objectToZoom, float pivotOffset, float height, 
                                                                  float zoomSpeed, System.Action callback = null)
        {
            // Starting above the limit forces the loop to run at least once.
            float pos = cCameraZoomMinViewportPos + 1f;
            float endPos = 0f;
            // Keeps narrowing until the pivot drops to viewport height 0.2 or the point height
            // above it reaches 0.8; narrowing the field of view pushes points away from the
            // viewport centre.
            while (pos > cCameraZoomMinViewportPos && endPos < 0.8f)
            {
                Vector3 point = objectToZoom.transform.position;
                point.y = pivotOffset == 0 ? point.y : point.y + pivotOffset;
                pos = _mainCamera.WorldToViewportPoint(point).y;
                Vector3 pos2 = point;
                pos2.y += height;
                endPos = _mainCamera.WorldToViewportPoint(pos2).y;
                // The field of view has no lower bound in this loop.
                _camFov -= Time.deltaTime * zoomSpeed;
                yield return 0;
            }

            if (callback != null)
                callback();
            
            _fovAnimationCoroutine = null;
        }

        /// <summary>
        /// The actions read _pointToMove and _lookPoint when they run, so assigning them after the
        /// switch still takes effect.
        /// </summary>
        void SetMoveParameters(ECameraMoveType moveType, Vector3 positionToMove, float moveSpeed, Vector3 offset)
        {
            _camLerpRotationSpeed = cCameraRotationLerpSpeed;

            switch (moveType)
            {
                case ECameraMoveType.MoveToPoint:
                    _updateAction = () => { MoveCameraToPosition(_pointToMove, _lookPoint); };
                    break;

                case ECameraMoveType.MoveToPlayer:
                    _updateAction = MoveCameraToPlayer;
                    break;
            }

            // Cleared here; the move actions set it again once the camera is within 0.5 units of
            // its target.
            Finished = false; 
            _pointToMove = positionToMove;
            _offsetVector = offset;
            _camLerpMoveSpeed = moveSpeed;
        }

        private void SetLookAtObjectState(ECameraLookType lookType, float cameraRotationSpeed, bool ignoreHeight)
        {
            // A lookType not handled below keeps the previous action and move speed.
            _camLerpRotationSpeed = cameraRotationSpeed;
            switch (lookType)
            {
                case ECameraLookType.LookAtPosition:
                    _camLerpMoveSpeed = cCameraLerpSpeed4;
                    _updateAction = () => { LookAtPoint(_lookPoint); };
                    break;

                case ECameraLookType.LookAtTransform:
                    _camLerpMoveSpeed = cCameraLerpSpeed4;
                    _updateAction = () => { 
                        var point = MovesCenter(_transformToLook, _offsetVector);
                        // ignoreHeight pins the aim to ground height, y = 0.
                        point.y = ignoreHeight? 0f : point.y;
                        LookAtPoint(point); 
                    };
                    break;

                case ECameraLookType.LookAtPlayer:
                    // Slower easing, 1 per second, when following a player.
                    _camLerpMoveSpeed = cCameraLerpSpeed1;
                    var lookOffset = new Vector3();
                    lookOffset.x = 0;
                    lookOffset.y = cPlayerCenter;
                    lookOffset.z = 0;
                    _updateAction = () => { LookAtPoint(MovesCenter(_transformToFollow, lookOffset)); };
                    break;

                case ECameraLookType.LookAtBall:
                    _camLerpMoveSpeed = cCameraLerpSpeed4;
                    Vector3 ballOffset = new Vector3();
                    ballOffset.x = 0;
                    ballOffset.y = 0.5f;
                    ballOffset.z = 0;
                    var startFov = _camFov;
                    // Both ends of the ball zoom are fixed now: the current field of view and one
                    // picked from the distance to the ball's destination.
                    var endFov = CalculateCameraFov(_cricketBall.Destination);
                    // Starting below any real progress makes the first frame count as advancing.
                    _lastBallMoveProgress = -1f;
                    _updateAction = () => 
                    {
                        LookAtPoint(MovesCenterWorld(_transformToLook, ballOffset));
                        FollowHittedBall(startFov, endFov);
                    };
                    break;
            }
        }

        /// <summary>
        /// Puts the target behind and to the left of the followed transform at a fixed world
        /// height, aims at the look transform at player-centre height, and forces the default field
        /// of view every frame.
        /// </summary>
        void MoveCameraToPlayer()
        {
            var pos = _transformToFollow.position - 
                _transformToFollow.forward * _cameraPlayerOffset.z - 
                _transformToFollow.right * _cameraPlayerOffset.x;
            pos.y = _cameraPlayerOffset.y;

            var lookPoint = _transformToLook.position;
            lookPoint.y = cPlayerCenter;

            _camFov = cCameraZoomStandartFov;
            _camPos = pos;
            LookPoint.parent.position = lookPoint;

            // Arrival is measured from the actual camera, not from _camPos.
            Finished = Vector3.Distance(_mainCamera.transform.position, pos) < cMinDistanceToPoint;
        }

        void MoveCameraToPosition(Vector3 endPosition, Vector3 lookPoint)
        {
            // When a transform is set, its offset point replaces the passed lookPoint.
            lookPoint = _transformToLook != null ? _transformToLook.position : lookPoint;
            if(_transformToLook != null)
            {
                lookPoint = MovesCenter(_transformToLook, _offsetVector);
            }
                
            LookAtPoint(lookPoint);
            // Vector3.Slerp treats positions as vectors from the world origin, so the target arcs
            // around the origin rather than moving straight; this easing at rate 4 stacks with
            // Update's own easing at _camLerpMoveSpeed.
            _camPos = Vector3.Slerp(_camPos, endPosition, cCameraLerpSpeed4 * Time.deltaTime);
            Finished = Vector3.Distance(_mainCamera.transform.position, endPosition) < cMinDistanceToPoint;
        }

        void LookAtPoint(Vector3 lookPoint)
        {
            // Moving the parent keeps any local offset of LookPoint in the aim.
            LookPoint.parent.position = lookPoint;
        }

        /// <summary>
        /// Finds the vertical field of view at which the span between two points, plus margin,
        /// fills the camera's width at their midpoint, then eases toward it. Example: points 9
        /// apart plus margin 1 give width 10; at distance 20 and aspect 16:9, the tangent is 0.5 ×
        /// 10 / (20 × 1.778) ≈ 0.141, so the target is about 16 degrees.
        /// </summary>
        void CalculateFovBetweenTwoPosition(Vector3 position1, Vector3 position2, float margin)
        {
            var intersectedWidth = Vector3.Distance(position1, position2) + margin;

            Vector3 middleDirection = position2 - position1;
            Vector3 middlePoint = position1 + middleDirection.normalized * middleDirection.magnitude * 0.5f;

            float calculateDistance = Vector3.Distance(middlePoint, _mainCamera.transform.position);

            // A zero distance becomes 1 to avoid dividing by zero.
            if (calculateDistance == 0f) calculateDistance = 1;

            float newFov = 0.5f * intersectedWidth / (calculateDistance * _mainCamera.aspect);

            float angle = 2f * Mathf.Atan(newFov) * 57.29578f; //Mathf.Rad2Deg;

            // Eases from the camera's actual field of view at half the slow rate, then clamps to
            // between 1 and 60 degrees.
            _camFov = Mathf.Lerp(_mainCamera.fieldOfView, angle, Time.deltaTime * cCameraLerpSpeed1 * 0.5f);

            _camFov = Mathf.Clamp(_camFov, cCameraMinFov, cCameraZoomStandartFov);
        }

        /// <summary>
        /// Example: progress 0.8 gives (0.8 − 0.6) / 0.4 = 0.5, times 1.4 = 0.7 of the way to
        /// endFov; endFov is reached at about 0.886.
        /// </summary>
        void FollowHittedBall(float startFov, float endFov)
        {
            // When progress falls below last frame's value, LookAtObject replaces this action with
            // plain tracking of the ball transform and leaves the field of view where it is.
            if(_cricketBall.MoveProgress < _lastBallMoveProgress)
            {
                LookAtObject(ECameraLookType.LookAtTransform, _cricketBall.BallTransform);
            }
            else
            {
                if (_cricketBall.MoveProgress > cStartZoomingValue)
                {
                    var lerp = (_cricketBall.MoveProgress - cStartZoomingValue)/ (1 - cStartZoomingValue);
                    lerp *= cBallMoveProgressMultiplier;
                    lerp = Mathf.Clamp01(lerp);
                    _camFov = Mathf.Lerp(startFov, endFov, lerp);
                }
                _lastBallMoveProgress = _cricketBall.MoveProgress;
            }
        }

        System.Collections.IEnumerator ProcessMoveLookPoint(Vector3 startPoint, Vector3 endPoint, float animationTime, System.Action callback)
        {
            float lerpDelta = 0;
            float startTime = Time.time;
            animationTime = 1f / animationTime;

            while (lerpDelta < 1)
            {
                lerpDelta = (Time.time - startTime) * animationTime;
                // Lerp clamps, so the last frame lands exactly on endPoint before the callback
                // runs.
                LookPoint.parent.position = Vector3.Lerp(startPoint, endPoint, lerpDelta);
                yield return 0;
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Called every frame through _updateBlurAction with _focusTransform.
        /// </summary>
        void UpdateDepthDistance(Transform lookPoint)
        {
            _mobileDoF.SetFocusTransform(lookPoint);
        }
        #endregion
    }
}
