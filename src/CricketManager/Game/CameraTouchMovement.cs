/*
 * Turns mouse input (in the editor only) and touch input into a target position, rotation and
 * field of view for the camera. Every frame these targets go to the interpolator, which moves the
 * real camera toward them. One finger orbits the camera on a sphere around the pivot that
 * SetCameraPivot stores. Two fingers or the scroll wheel change the field of view. The
 * MoveCameraToSelectedPoint coroutines turn input off while they animate the targets, then turn it
 * back on.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
	public class CameraTouchMovement : CameraMovement
	{
		private const float cMouseScrollWheelSensitivity = 75.0f;
		private const float cMouseMoveSensitivity = 200.0f;
		private const float cTouchMoveSensitivity = 7000.0f;
		private const float cPerspectiveZoomSpeed = 400.0f;
		private const float cMinDeltaToApplyZoom = 0.01f;
		private const float cMinFoVtoZoom = 25.0f;
		private const float cAnimationMultiplier = 2.0f;
		private const float cCameraLerpSpeed2 = 2.0f;
		private const float cAngle180 = 180.0f;
		private const string cMouseScrollWheel = "Mouse ScrollWheel";
		private const string cAxisMouseY = "Mouse Y";
		private const string cAxisMouseX = "Mouse X";
		private const float cTranslationCoefficient = 0.01f;
		private const int cIndexMouseRightBtn = 1;
		/// <summary>
		/// These defaults hold only for the bounds constructor; the orbit constructor overwrites
		/// both.
		/// </summary>
		private readonly float _minFieldOfView = 20.0f;
		private readonly float _maxFieldOfView = 60.0f;
		private readonly Vector3 _minPosition;
		private readonly Vector3 _maxPosition;
		private readonly Camera _mainCamera;
		private readonly float _rotationSpeed;
		private readonly float _rotationLimitX;
		private readonly float _rotationLimitY;
		private Vector3 _camPos;
		private Quaternion _camRot;
		private float _camFov;
		private Vector3 _cameraRotationPoint;
		private float _currentAngleX;
		private float _currentAngleY;
		private float _sphereRadius;
		private float _leftLimit;
		private float _rightLimit;
		private float _topLimit;
		private float _bottomLimit;

		public CameraTouchMovement(CameraInterpolator interpolator, Vector3 minPos, Vector3 maxPos, Camera cam) : base(
			interpolator)
		{
			_minPosition = minPos;
			_maxPosition = maxPos;
			Interpolator = interpolator;
			_mainCamera = cam;
			CanControlCamera = true;
			_camPos = _mainCamera.transform.position;
			_camRot = _mainCamera.transform.rotation;
			_camFov = _mainCamera.fieldOfView;
		}

		/// <summary>
		/// Position bounds stay zero here; the orbit only works after SetCameraPivot has set the
		/// radius and angle limits.
		/// </summary>
		public CameraTouchMovement(CameraInterpolator interpolator, Camera cam, float maxAngleY, float maxAngleX,
			float rotationSpeed, float minFov, float maxFov) : base(interpolator)
		{
			_mainCamera = cam;
			_rotationLimitX = maxAngleX;
			_rotationLimitY = maxAngleY;
			_rotationSpeed = rotationSpeed;
			Interpolator = interpolator;
			CanControlCamera = true;
			_camPos = _mainCamera.transform.position;
			_camRot = _mainCamera.transform.rotation;
			_camFov = _mainCamera.fieldOfView;
			_minFieldOfView = minFov;
			_maxFieldOfView = maxFov;
		}

		public bool CanControlCamera { get; set; }

		/// <summary>
		/// Input changes _camPos and _camFov first, then the rotation is rebuilt to face the pivot,
		/// and only then is the interpolator updated.
		/// </summary>
		public override void Update()
		{
			if (CanControlCamera)
			{
				if (Application.isEditor)
				{
					if (Input.GetAxis(cMouseScrollWheel) != 0)
					{
						float scroll = cMouseScrollWheelSensitivity * Input.GetAxis(cMouseScrollWheel);
						Zoom(-scroll);
					}

					if (Input.GetMouseButton(cIndexMouseRightBtn))
					{
						RotateCameraWithMouse();
					}
				}

				switch (Input.touches.Length)
				{
					case 1:
						RotateCamera();
						break;

					case 2:
						ZoomCamera();
						break;
				}
			}

			LookAtPosition(_cameraRotationPoint);
			// Eases the FOV instead of jumping to it; at 60 fps t is about 0.033, so each frame
			// closes roughly 3% of the gap.
			float fovZoom = Mathf.Lerp(_mainCamera.fieldOfView, _camFov, Time.deltaTime * cCameraLerpSpeed2);
			Interpolator.UpdateCamera(_camPos, _camRot, fovZoom);
			base.Update();
		}

		public IEnumerator MoveCameraToSelectedPoint(Vector3 point)
		{
			// Returns at once if another move is running, so two of these coroutines never
			// overlap.
			if (!CanControlCamera)
			{
				yield break;
			}

			CanControlCamera = false;

			// Keeps the camera height and pulls back along world -Z by height / tan(pitch); for a
			// 10 unit drop at 45 degrees that is 10 units.
			float camHeight = _mainCamera.transform.position.y - point.y;
			point.y = _mainCamera.transform.position.y;

			float radians = _mainCamera.transform.localEulerAngles.x * Mathf.Deg2Rad;
			float extension = camHeight / Mathf.Tan(radians);

			Vector3 pointToMove = point - Vector3.forward * extension;

			Vector3 currPos = _mainCamera.transform.position;
			float lerpDelta = 0;
			float startTime = Time.time;

			// Each loop lasts half a second because the rate is 2; Vector3.Lerp clamps the final t
			// above 1 to exactly 1.
			while (lerpDelta <= 1)
			{
				lerpDelta = (Time.time - startTime) * cCameraLerpSpeed2;
				_camPos = Vector3.Lerp(currPos, pointToMove, lerpDelta);
				yield return null;
			}

			startTime = Time.time;

			// Zooms toward the minimum FOV until the interpolated FOV drops to 25 or below, or to
			// just above the minimum when the minimum is higher than 25.
			while (Interpolator.Fov > Mathf.Max(cMinFoVtoZoom, _minFieldOfView + cMinDeltaToApplyZoom))
			{
				lerpDelta = (Time.time - startTime) * cCameraLerpSpeed2;

				if (lerpDelta >= 1)
				{
					lerpDelta = 1;
				}

				// Starts from the camera's current FOV on every frame, so the value creeps toward
				// the minimum and does not run a fixed curve.
				_camFov = Mathf.Lerp(_mainCamera.fieldOfView, _minFieldOfView, lerpDelta);
				yield return null;
			}

			CanControlCamera = true;
		}

		/// <summary>
		/// Does not check CanControlCamera, so it can start while another move is running. It
		/// reaches the transform's pose and the maximum FOV in half a second.
		/// </summary>
		public IEnumerator MoveCameraToSelectedPoint(Transform point)
		{
			CanControlCamera = false;
			Vector3 currPos = _mainCamera.transform.position;
			Quaternion currQuaternion = _mainCamera.transform.rotation;
			float currFov = _mainCamera.fieldOfView;
			float lerpDelta = 0;
			float startTime = Time.time;

			while (lerpDelta <= 1)
			{
				lerpDelta = (Time.time - startTime) * cCameraLerpSpeed2;
				_camPos = Vector3.Lerp(currPos, point.position, lerpDelta);
				_camRot = Quaternion.Lerp(currQuaternion, point.rotation, lerpDelta);
				_camFov = Mathf.Lerp(currFov, _maxFieldOfView, lerpDelta);
				yield return null;
			}

			CanControlCamera = true;
		}

		public void SetCameraPivot(Vector3 pivot)
		{
			_cameraRotationPoint = pivot;

			// Radius and starting angles come from where the camera is now, so the first Rotate
			// call does not make it jump.
			_camPos = _mainCamera.transform.position;
			_camRot = _mainCamera.transform.rotation;
			_sphereRadius = Vector3.Distance(_camPos, _cameraRotationPoint);

			Vector3 direction = ((_mainCamera.transform.position - _cameraRotationPoint));
			// Both angles are in radians and measured from world right and world up; the limits
			// let each move the configured degrees either way, so maxAngleX 30 gives ±0.524 rad.
			_currentAngleX = Vector3.Angle(direction, Vector3.right) * Mathf.Deg2Rad;
			_currentAngleY = Vector3.Angle(direction, Vector3.up) * Mathf.Deg2Rad;

			float radianX = _rotationLimitX * Mathf.Deg2Rad;
			float radianY = _rotationLimitY * Mathf.Deg2Rad;

			_leftLimit = _currentAngleX - radianX;
			_rightLimit = _currentAngleX + radianX;
			_topLimit = _currentAngleY + radianY;
			_bottomLimit = _currentAngleY - radianY;
		}

		private void ZoomCamera()
		{
			Touch firstT = Input.GetTouch(0);
			Touch secondT = Input.GetTouch(1);

			Vector2 firstTouchDelta = FixTouchDelta(firstT);
			Vector2 secondTouchDelta = FixTouchDelta(secondT);

			Vector2 firstTouchPosition = FixTouchPosition(firstT);
			Vector2 secondTouchPosition = FixTouchPosition(secondT);

			// Subtracting this frame's delta gives each finger's previous position, in screen
			// fractions.
			Vector2 firstTouchPos = firstTouchPosition - firstTouchDelta;
			Vector2 secondTouchPos = secondTouchPosition - secondTouchDelta;

			float distanceDelta = (firstTouchPos - secondTouchPos).magnitude;
			float touchDelta = (firstTouchPosition - secondTouchPosition).magnitude;
			// Positive when the fingers pinch together. For example, a gap that shrinks from 0.5
			// to 0.4 gives 0.1, which Zoom multiplies by 400 to add 40 degrees before clamping, so
			// the view widens.
			float deltaMagnitudeDiff = distanceDelta - touchDelta;

			if (Mathf.Abs(deltaMagnitudeDiff) > cMinDeltaToApplyZoom)
			{
				Zoom(deltaMagnitudeDiff);
			}
		}

		private void MoveCamera()
		{
			Touch firstT = Input.GetTouch(0);
			Vector2 fixed1 = FixTouchDelta(firstT);
			Move(fixed1.x, fixed1.y, false);
		}

		private void RotateCamera()
		{
			Touch firstT = Input.GetTouch(0);

			Vector2 fixed1 = FixTouchDelta(firstT);

			// The horizontal delta is negated so that the orbit moves opposite to the drag.
			Rotate(-fixed1.x, fixed1.y);
		}

		private void RotateCameraWithMouse()
		{
			float moveY = Input.GetAxis(cAxisMouseY);
			float moveX = Input.GetAxis(cAxisMouseX);

			Rotate(-moveX, moveY);
		}

		/// <summary>
		/// Uses spherical coordinates: Y is the polar angle from world up and X is the azimuth in
		/// the XZ plane. Both are scaled by deltaTime and clamped to the limits SetCameraPivot set.
		/// </summary>
		private void Rotate(float x, float y)
		{
			_currentAngleX += x * _rotationSpeed * Time.deltaTime;
			_currentAngleX = Mathf.Clamp(_currentAngleX, _leftLimit, _rightLimit);

			_currentAngleY += y * _rotationSpeed * Time.deltaTime;
			_currentAngleY = Mathf.Clamp(_currentAngleY, _bottomLimit, _topLimit);

			Vector3 pos;
			pos.x = _sphereRadius * Mathf.Sin(_currentAngleY) * Mathf.Cos(_currentAngleX);
			pos.z = _sphereRadius * Mathf.Sin(_currentAngleY) * Mathf.Sin(_currentAngleX);
			pos.y = _sphereRadius * Mathf.Cos(_currentAngleY);

			_camPos = pos + _cameraRotationPoint;
		}

		/// <summary>
		/// The scroll path sends the negated wheel value times 75. A wheel value of 0.1 becomes
		/// -7.5 × 400 = -3000, which clamps straight to the minimum FOV.
		/// </summary>
		private void Zoom(float zoom)
		{
			_camFov += zoom * cPerspectiveZoomSpeed;
			_camFov = Mathf.Clamp(_camFov, _minFieldOfView, _maxFieldOfView);
		}

		private void Move(float x, float y, bool isMouse)
		{
			// Moves against the interpolated forward and right axes, so the camera pans opposite
			// to the drag.
			Vector3 offset = -Forward * y * cTranslationCoefficient - Right * x * cTranslationCoefficient;

			float sensitivity;

			if (isMouse)
			{
				// Sensitivity scales with _camFov / max: at FOV 30 of 60, touch sensitivity is
				// 3500, so panning slows down when zoomed in.
				sensitivity = cMouseMoveSensitivity / (_maxFieldOfView / _camFov);
			}
			else
			{
				sensitivity = cTouchMoveSensitivity / (_maxFieldOfView / _camFov);
			}

			offset *= sensitivity;
			_camPos += offset;
		}

		private void MoveCameraWithMouse()
		{
			float moveY = Input.GetAxis(cAxisMouseY);
			float moveX = Input.GetAxis(cAxisMouseX);

			Move(moveX, moveY, true);
		}

		/// <summary>
		/// Clamps each axis separately to the bounds given to the first constructor.
		/// </summary>
		private void ClampPosition()
		{
			Vector3 newPos = _camPos;
			newPos.x = Mathf.Clamp(_camPos.x, _minPosition.x, _maxPosition.x);
			newPos.y = Mathf.Clamp(_camPos.y, _minPosition.y, _maxPosition.y);
			newPos.z = Mathf.Clamp(_camPos.z, _minPosition.z, _maxPosition.z);
			_camPos = newPos;
		}

		private void LookAtPosition(Vector3 lookPoint)
		{
			Vector3 dir = lookPoint - _camPos;
			_camRot = Quaternion.LookRotation(dir.normalized);
		}

		private Vector2 FixTouchDelta(Touch aT)
		{
			// Scales the touch delta to this frame's length; if the touch deltaTime is zero, the
			// ratio is NaN or infinite and falls back to 1.
			float fix = Time.deltaTime / aT.deltaTime;
			if (float.IsNaN(fix) || float.IsInfinity(fix))
				fix = 1f;
			Vector2 fixedTouch = aT.deltaPosition;
			fixedTouch.x /= Screen.width;
			fixedTouch.y /= Screen.height;
			return fixedTouch * fix;
		}

		private Vector2 FixTouchPosition(Touch aT)
		{
			Vector2 fixedTouch = aT.position;
			fixedTouch.x /= Screen.width;
			fixedTouch.y /= Screen.height;
			return fixedTouch;
		}

		/// <summary>
		/// Taken from the interpolated rotation, not the target _camRot, so panning follows what is
		/// shown on screen.
		/// </summary>
		private Vector3 Forward
		{
			get { return Interpolator.Rotation * Vector3.forward; }
		}

		private Vector3 Right
		{
			get { return Interpolator.Rotation * Vector3.right; }
		}
	}
}
