#region using

using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace CricketManager.Game
{
	/// <summary>
	/// Contains the functionality for animating GUI elements (scaling, fading, etc.).
	/// </summary>
	public class UiAnimationController : UnityServiceManager, IUiAnimation
	{
	#region Constants

		/// <summary>
		/// Screen-relative positions run from 0 to 1 across the canvas, while local positions are
		/// measured from its centre. This half-screen shift maps one onto the other.
		/// </summary>
		private const float cScreenOffset = 0.5f;
		/// <summary>
		/// Full screen width or height in screen-relative units. MoveObjectOutOfScreen adds the
		/// object's size to this to place it past the right or top edge.
		/// </summary>
		private const float cScreenSize = 1f;
		/// <summary>
		/// Scales the accelerating move so its progress counter runs from 0 to 1. See
		/// ProcessMoveObject.
		/// </summary>
		private const float cMoveCompensationFactor = 2f;
		/// <summary>
		/// Default pause between rotation steps in StartRotation. The rotation is applied once per
		/// step, not scaled by elapsed time.
		/// </summary>
		private const float cRotationTime = 0.02f;

	#endregion

	#region Fields

		/// <summary>
		/// Default time for scaling/fading animation.
		/// </summary>
		private float _defaultAnimationTime;

		/// <summary>
		/// Default time before showing next element.
		/// </summary>
		private float _defaultDelay;

		/// <summary>
		/// Router for gameobject rotation process.
		/// </summary>
		private IEnumerator _rotationEnumerator;

	#endregion

	#region Methods: public

		/// <summary>
		/// Sets default values for scaling/fading animation.
		/// </summary>
		/// <param name="animationTime">Default time for animation (in seconds).</param>
		/// <param name="animationDelay">Default delay between animations (in seconds).</param>
		public void SetDefaultTimers(float animationTime, float animationDelay)
		{
			// These defaults are used only by the ScaleAndFadeObjects overload that takes no time.
			// Until this is called, both are 0.
			_defaultAnimationTime = animationTime;
			_defaultDelay = animationDelay;
		}

		/// <summary>
		/// Does nothing for now.
		/// </summary>
		public void Initialize(ISoundsController soundsController)
		{
		}

		/// <summary>
		/// Fades given ui element with given speed to the given value.
		/// </summary>
		/// <param name="uiElement">Ui element to fade.</param>
		/// <param name="time">Time of animation.</param>
		/// <param name="targetAlphaLevel">Target alpha level.</param>
		/// <param name="callback">Callback.</param>
		public void FadeUiElement(CanvasGroup uiElement, float time, float targetAlphaLevel,
								Action callback = null)
		{
			StartCoroutine(ProcessUiElementFade(uiElement, time, targetAlphaLevel, callback));
		}

		/// <summary>
		/// Fades given screen in.
		/// </summary>
		/// <param name="obj">Screen (window).</param>
		/// <param name="time">Time for animation.</param>
		/// <param name="originParents">Parents to return objects to after fading out.</param>
		public void FadeScreenIn(GameObject obj, float time, Transform[] originParents = null)
		{
			// Fades alpha to 0, then puts the mask objects back under their old parents and sends
			// the screen to the back. This undoes FadeScreenOut.
			FadeObject(obj, time, 0, () => ReturnOriginParents(obj, originParents));
		}

		/// <summary>
		/// Fades given screen in with callback at the end.
		/// </summary>
		/// <param name="obj">Screen (window).</param>
		/// <param name="time">Time for animation.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="originParents">Parents to return objects to after fading out.</param>
		public void FadeScreenIn(GameObject obj, float time, Action callback, Transform[] originParents = null)
		{
			FadeObject(obj, time, 0, () => ReturnOriginParents(obj, originParents, callback));
		}

		/// <summary>
		/// Fades given screen out.
		/// </summary>
		/// <param name="obj">Screen (window).</param>
		/// <param name="time">Time for animation.</param>
		/// <param name="mask">Mask of objects.</param>
		/// <returns>Returns master old parents of mask objects.</returns>
		public Transform[] FadeScreenOut(GameObject obj, float time, params GameObject[] mask)
		{
			// With no callback, nothing runs when the fade ends. The returned parents must be kept
			// and passed to FadeScreenIn.
			return FadeScreenOut(obj, time, null, mask);
		}

		/// <summary>
		/// Fades given screen out with callback at the end.
		/// </summary>
		/// <param name="obj">Screen (window).</param>
		/// <param name="time">Time for animation.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="mask">Mask of objects.</param>
		/// <returns>Returns master old parents of mask objects.</returns>
		public Transform[] FadeScreenOut(GameObject obj, float time, Action callback, params GameObject[] mask)
		{
			// Moves the screen last among its siblings so it draws on top of them while its alpha
			// rises to 1.
			obj.transform.SetAsLastSibling();          
			// One entry per mask object, in the same order as the mask. ReturnOriginParents
			// depends on this order.
			Transform[] originParents = new Transform[mask.Length];

			for (int i = 0; i < mask.Length; i++)
			{
				originParents[i] = mask[i].transform.parent;
				// Mask objects become children of the screen, so they draw above it and stay
				// visible while it covers everything else. They are appended in mask order.
				mask[i].transform.SetParent(obj.transform);
			}

			// Target alpha 1. The screen becomes opaque over the rest of the UI.
			FadeObject(obj, time, 1, callback);
			return originParents;
		}

		/// <summary>
		/// Fades object by given delta with given speed.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="alpha">Target alphalevel (from 0 to 1).</param>
		/// <param name="callback">Callback.</param>
		public void FadeObject(GameObject obj, float time, float alpha, Action callback = null)
		{
			StartCoroutine(ProcessFadeObject(obj, time, alpha, callback));
		}

		/// <summary>
		/// Fades group of objects.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="alpha">Target alpha level.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to animate.</param>
		public void FadeObjectGroup(float time, float delay, float alpha, Action callback, params GameObject[] objs)
		{
			StartCoroutine(ProcessFadeObjectGroup(objs, time, delay, alpha, callback));
		}

		/// <summary>
		/// Fades group of objects without callback.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="alpha">Target alpha level.</param>
		/// <param name="objs">Objects to animate.</param>
		public void FadeObjectGroup(float time, float delay, float alpha, params GameObject[] objs)
		{
			StartCoroutine(ProcessFadeObjectGroup(objs, time, delay, alpha, null));
		}

		/// <summary>
		/// Scales object with given animation curve.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="animCurve">Animation curve.</param>
		/// <param name="callback">Callback.</param>
		public void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve, Action callback = null)
		{
			StartCoroutine(ProcessCurvedScaleObject(obj, time, animCurve, callback));
		}

		/// <summary>
		/// Scales object with given animation curve.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="animCurve">Animation curve.</param>
		/// <param name="middleCallbackPosition">Position of animation where middle callback will be invoked.</param>
		/// <param name="middleCallback">Callback to invoke in the middle of animation.</param>
		/// <param name="callback">Callback.</param>
		public void ScaleObjectByCurve(GameObject obj, float time, AnimationCurve animCurve,
			float middleCallbackPosition, Action middleCallback, Action callback = null)
		{
			StartCoroutine(ProcessCurvedScaleObject(obj, time, animCurve, callback,
				middleCallbackPosition, middleCallback));
		}

		/// <summary>
		/// Scales group of objects with callback.
		/// </summary>
		/// <param name="time">Time for animation.</param>
		/// <param name="delay">Delay of next animation start.</param>
		/// <param name="animCurve">Animation curve.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects array.</param>
		public void ScaleObjectGroupByCurve(float time, float delay, AnimationCurve animCurve, Action callback,
			params GameObject[] objs)
		{
			StartCoroutine(ProcessCurvedObjectGroupScale(time, delay, animCurve, callback, objs));
		}

		/// <summary>
		/// Scales object with provided scale coefficient.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="isShowObject">Whether the animation will increase scale (screen'll get larger).</param>
		/// <param name="isPlaySound">Whether to play sound during the animation.</param>
		/// <param name="callback">Callback.</param>
		public void ScaleObject(GameObject obj, float time, bool isShowObject = true, bool isPlaySound = false,
			Action callback = null)
		{
			// ~ Target scale coefficient.
			Vector3 targetScale = isShowObject ? Vector3.one : Vector3.zero;
			StartCoroutine(ProcessScaleObject(obj, time, targetScale, callback));
		}

		/// <summary>
		/// Scales group of objects.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="isShowObject">Whether animate the object appearance or disappearance.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to animate.</param>
		public void ScaleObjectGroup(float time, float delay, bool isShowObject, Action callback, params GameObject[] objs)
		{
			StartCoroutine(ProcessScaleObjectGroup(objs, time, delay, isShowObject, callback));
		}

		/// <summary>
		/// Scales group of objects without callback.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="isShowObject">Whether animate the object appearance or disappearance.</param>
		/// <param name="objs">Objects to animate.</param>
		public void ScaleObjectGroup(float time, float delay, bool isShowObject, params GameObject[] objs)
		{
			StartCoroutine(ProcessScaleObjectGroup(objs, time, delay, isShowObject, null));
		}

		/// <summary>
		/// Rotates object by 2D angle.
		/// </summary>
		/// <param name="obj">Object to rotate.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="angle">2D rotation angle.</param>
		/// <param name="callback">Callback.</param>
		public void RotateObject(GameObject obj, float time, Vector3 angle, Action callback = null)
		{
			StartCoroutine(ProcessRotateObject(obj, time, angle, callback));
		}

		/// <summary>
		/// Rotates group of objects.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="angle">2D rotation angle.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to rotate.</param>
		public void RotateObjectGroup(float time, float delay, Vector3 angle, Action callback, params GameObject[] objs)
		{
			StartCoroutine(ProcessRotateObjectGroup(objs, time, delay, angle, callback));
		}

		/// <summary>
		/// Rotates group of objects without callback.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="angle">2D rotation angle.</param>
		/// <param name="objs">Objects to rotate.</param>
		public void RotateObjectGroup(float time, float delay, Vector3 angle, params GameObject[] objs)
		{
			StartCoroutine(ProcessRotateObjectGroup(objs, time, delay, angle, null));
		}

		/// <summary>
		/// Moves object to specified viewport position.
		/// </summary>
		/// <param name="obj">Object to move.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="x">X viewport position.</param>
		/// <param name="y">Y viewport position.</param>
		/// <param name="callback">Callback.</param>
		public void MoveObject(GameObject obj, float time, float x, float y, Action callback = null)
		{
			StartCoroutine(ProcessMoveObject(obj, time, x, y, callback));
		}

		public void MoveObject(GameObject obj, float time, float x, float y, bool isShowObject,
		                       bool isPlaySound, Action callback = null)
		{
			StartCoroutine(ProcessMoveObject(obj, time, x, y, callback));
		}

		/// <summary>
		/// Moves object out of screen.
		/// </summary>
		/// <param name="obj">Object to move.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="direction">Direction.</param>
		/// <param name="callback">Callback.</param>
		public void MoveObjectOutOfScreen(GameObject obj, float time, EMoveDirection direction, Action callback = null)
		{
			switch (direction)
			{
			    case EMoveDirection.Left:
			    {
			        // A screen-relative x equal to minus the object's width puts its pivot one
			        // full width left of the left edge. For example, a width of 0.25 gives x =
			        // -0.25. The y position is kept.
			        MoveObject(obj, time, -GetObjectSize(obj).x, GetObjectPosition(obj).y, callback);
			        break;
			    }
				
			    case EMoveDirection.Right:
			    {
			        // One plus the width puts the pivot one width past the right edge. For
			        // example, a width of 0.25 gives x = 1.25.
			        MoveObject(obj, time, cScreenSize + GetObjectSize(obj).x, GetObjectPosition(obj).y, callback);
			        break;
			    }

			    case EMoveDirection.Up:
			    {
			        // Mirrors Right along y. The pivot ends one height above the top edge.
			        MoveObject(obj, time, GetObjectPosition(obj).x, cScreenSize + GetObjectSize(obj).y, callback);
			        break;
			    }

			    case EMoveDirection.Down:
			    {
			        MoveObject(obj, time, GetObjectPosition(obj).x, -GetObjectSize(obj).y, callback);
			        break;
			    }
			}
		}

		/// <summary>
		/// Moves group of objects to specified viewport position.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="direction">Direction of object offset.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, EMoveDirection direction, params GameObject[] objs)
		{
			// The axis argument is ignored for OutOfBoundaries. Only the direction matters.
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.OutOfBoundaries,
				EMoveAxis.Horizontal, direction));
		}

		/// <summary>
		/// Moves group of objects to specified viewport position with callback.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="direction">Direction of object offset.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, EMoveDirection direction, Action callback,
									params GameObject[] objs)
		{
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.OutOfBoundaries,
				EMoveAxis.Horizontal, direction, 0, 0, callback));
		}

		/// <summary>
		/// Moves group of objects by given offset.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="xOffset">X offset.</param>
		/// <param name="yOffset">Y offset.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, float xOffset, float yOffset,
									params GameObject[] objs)
		{
			// The direction argument is ignored for Offset. The offsets are added to each object's
			// current position when its turn starts.
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.Offset,
				EMoveAxis.Horizontal, EMoveDirection.Up, xOffset, yOffset));
		}

		/// <summary>
		/// Moves group of objects by given offset.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="xOffset">X offset.</param>
		/// <param name="yOffset">Y offset.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, float xOffset, float yOffset, Action callback,
									params GameObject[] objs)
		{
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.Offset,
				EMoveAxis.Horizontal, EMoveDirection.Up, xOffset, yOffset, callback));
		}

		/// <summary>
		/// Moves group of objects to specified axis.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="axis">Axis to move along.</param>
		/// <param name="position">Target position.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, EMoveAxis axis, float position, params GameObject[] objs)
		{
			// The same value is passed as both x and y. MoveDelayedObject uses only the one that
			// matches the axis and keeps the other coordinate.
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.AlongAxis,
				axis, EMoveDirection.Up, position, position));
		}

		/// <summary>
		/// Moves group of objects to specified axis with callback.
		/// </summary>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="axis">Axis to move along.</param>
		/// <param name="position">Target position.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to move.</param>
		public void MoveObjectGroup(float time, float delay, EMoveAxis axis, float position, Action callback,
									params GameObject[] objs)
		{
			StartCoroutine(ProcessMoveObjectGroup(objs, time, delay, EMoveType.AlongAxis,
				axis, EMoveDirection.Up, position, position, callback));
		}

		/// <summary>
		/// Scales and fades object group.
		/// </summary>
		/// <param name="time">Time for animation.</param>
		/// <param name="delay">Delay of animation start.</param>
		/// <param name="alpha">Alpha value.</param>
		/// <param name="isShowObject">If true the objects will appear.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to animate.</param>
		public void ScaleAndFadeObjects(float time, float delay, float alpha, bool isShowObject,
			Action callback,  params GameObject[] objs)
		{
			// Both groups use the same time and delay, so scale and fade run in step for each
			// object. Only the fade carries the callback, which fires once after the last fade.
			ScaleObjectGroup(time, delay, isShowObject, objs);
			FadeObjectGroup(time, delay, alpha, callback, objs);
		}

		/// <summary>
		/// Scales and fades object group.
		/// </summary>
		/// <param name="objs">Objects to animate.</param>
		/// <param name="time">Time for animation.</param>
		/// <param name="delay">Delay of animation start.</param>
		/// <param name="alpha">Alpha value.</param>
		/// <param name="isShowObject">If true the objects will appear.</param>
		/// <param name="callback">Callback.</param>
		public void ScaleAndFadeObjects(GameObject[] objs, float time, float delay, float alpha, bool isShowObject,
			Action callback)
		{
			ScaleAndFadeObjects(time, delay, alpha, isShowObject, callback, objs);
		}

		/// <summary>
		/// Scales and fades object group.
		/// </summary>
		/// <param name="isShow">Whether objects should be shown or hiden.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects to animate.</param>
		public void ScaleAndFadeObjects(bool isShow, Action callback, params GameObject[] objs)
		{
			// ~ Setting default values.
			var alpha = isShow ? 1f : 0f;

			// Alpha is fixed to fully shown (1) or fully hidden (0) to match the scale direction.
			ScaleAndFadeObjects(_defaultAnimationTime, _defaultDelay, alpha, isShow, callback, objs);
		}

		/// <summary>
		/// Scales and fades object group.
		/// </summary>
		/// <param name="objs">Objects to animate.</param>
		/// <param name="show">If true the objects will appear.</param>
		/// <param name="callback">Callback.</param>
		public void ScaleAndFadeObjects(GameObject[] objs, bool show, Action callback)
		{
			ScaleAndFadeObjects(show, callback, objs);
		}

		/// <summary>
		/// Rotates object during the game cycle.
		/// </summary>
		/// <param name="gameObjectToRotate">Gameobject to rotate.</param>
		/// <param name="rotationAxis">Rotation axis.</param>
		/// <param name="frameTime">Frame time.</param>
		public void StartRotation(GameObject gameObjectToRotate, Vector3 rotationAxis, float frameTime = cRotationTime)
		{
			// Only the latest rotation is tracked. A second StartRotation replaces the field, and
			// StopRotation then stops only the newest one.
			_rotationEnumerator = ProcessRotation(gameObjectToRotate, rotationAxis, frameTime);
			StartCoroutine(_rotationEnumerator);
		}

		/// <summary>
		/// Stops current object rotation.
		/// </summary>
		public void StopRotation()
		{
			if (_rotationEnumerator != null)
			{
				// StopCoroutine needs the same enumerator instance that was started. That is why
				// it is kept in a field.
				StopCoroutine(_rotationEnumerator);
				_rotationEnumerator = null;
			}
		}

		/// <summary>
		/// Returns size of provided object.
		/// </summary>
		/// <param name="obj">Ui object to get size from.</param>
		/// <returns>Size.</returns>
		public Vector2 GetObjectSize(GameObject obj)
		{
			// ~ Retrieving gameobject rect to get its size.
			var rect = obj.GetComponent<RectTransform>();

			// ~ Retrieving gameobject canvas scaler to get current scale factor.
			var canvasScaler = obj.GetComponentInParent<CanvasScaler>();

			// ~ If no RectTransform.
			if (rect == null)
			{
				// A RectTransform is required, because size is read from its rect.
				throw new ArgumentException();
			}

			// ~ Retrieving origin object size.
			var originSize = rect.rect.size;

			// ~ Retrieving current object scale.
			var currentObjScale = obj.transform.localScale;

			// ~ Retrieving canvas.
			var canvas = obj.GetComponentInParent<Canvas>();

			// ~ Retrieving screen size.
			var screenSize = (canvas != null) ? canvas.pixelRect.size : new Vector2(Screen.width, Screen.height);

			// ~ Calculating viewport size based on scale factor.
			var viewportSize = screenSize / canvasScaler.scaleFactor;

			#region Calculating actual object size

			// ~ Multiplying coefficients on creation size
			// for scaling purpose.
			var width = (originSize.x * currentObjScale.x) / viewportSize.x;
			// Size is returned as a fraction of the canvas. For example, a 480-wide rect at scale
			// 1 on a 1920-pixel canvas with scale factor 2 (viewport 960) gives 0.5.
			var height = (originSize.y * currentObjScale.y) / viewportSize.y;
			var currentSize = new Vector2(width, height);
			return currentSize;

			#endregion
		}

		/// <summary>
		/// Sets objects position in viewport.
		/// </summary>
		/// <param name="obj">Ui object to set position to.</param>
		/// <param name="x">Position x.</param>
		/// <param name="y">Position Y.</param>
		public void SetObjectViewportPos(GameObject obj, float x, float y)
		{
			// ~ If no args.
			if (obj == null)
			{
				// A null object is ignored silently. Moves continue to call this every frame.
				return;
			}

			// ~ Getting canvas and scaler.
			var canvas = obj.GetComponentInParent<Canvas>();
			// Both the Canvas and the CanvasScaler are needed. If either is missing, the position
			// is left unchanged.
			var canvasScaler = obj.GetComponentInParent<CanvasScaler>();

			// ~ Checking if canvas and scaler exist.
			if (canvas != null && canvasScaler != null)
			{
				// ~ Retrieving game area size.
				var screenSize = canvas.pixelRect.size;

				// ~ Calculating game pixel size.
				var viewportSize = screenSize / canvasScaler.scaleFactor;

				// ~ Calculating and setting position in screen pixel px where point { 0,0 } is located
				// on the center of the screen.
				var posx = viewportSize.x * (x - cScreenOffset);
				// Worked example: with viewport 960×540, x = 0.75 gives 960 × 0.25 = 240 to the
				// right of centre. A value of 0.5 puts the object at the centre.
				var posY = viewportSize.y * (y - cScreenOffset);

				var pos = new Vector3(posx, posY);
				// This sets localPosition, so the result is relative to the parent. It matches the
				// canvas only when the parent is centred on it.
				obj.transform.localPosition = pos;
			}
		}

		/// <summary>
		/// Returns object's viewport position.
		/// </summary>
		/// <param name="obj">Ui object to get size from.</param>
		/// <returns>Position.</returns>
		public Vector2 GetObjectPosition(GameObject obj)
		{
			var canvas = obj.GetComponentInParent<Canvas>();
			var canvasScaler = obj.GetComponentInParent<CanvasScaler>();

			// ~ If no canvas provided.
			if (canvas == null)
			{
				// Without a canvas, (1, 1) is returned as the position.
				return Vector2.one;
			}

			var screenSize = canvas.pixelRect.size;
			var viewportSize = screenSize / canvasScaler.scaleFactor;
			var objPosition = obj.transform.localPosition;

			// This is the inverse of SetObjectViewportPos. For example, a local x of 240 with
			// viewport 960 gives 240/960 + 0.5 = 0.75.
			var posX = objPosition.x / viewportSize.x + cScreenOffset;
			var posY = objPosition.y / viewportSize.y + cScreenOffset;
			var pos = new Vector2(posX, posY);

			return pos;
		}

	#endregion

	#region Methods: private

		/// <summary>
		/// Fades group of objects.
		/// </summary>
		/// <param name="objs">Objects to animate.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="alpha">Target alpha level.</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator ProcessFadeObjectGroup(IList<GameObject> objs, float time, float delay, float alpha,
		                                           Action callback)
		{
			foreach (var obj in objs)
			{
				// The fade is started without waiting for it, so fades overlap when delay is
				// shorter than time.
				FadeObject(obj, time, alpha, null);
				// The delay is waited after every object, including the last one.
				yield return StartCoroutine(WaitForTime(delay));
			}
			if (callback != null)
			{
				// The callback waits one more animation time after the last delay, so it fires
				// about when the last fade ends. It is timed and is not tied to the fade
				// coroutine.
				yield return StartCoroutine(WaitForTime(time));
				callback();
			}
		}

		/// <summary>
		/// Fades object by given delta with given speed.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="alpha">Target alphalevel (from 0 to 1).</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator ProcessFadeObject(GameObject obj, float time, float alpha, Action callback)
		{
			var elapsedTime = 0f;

			// The MaskableGraphic must be on the object itself. Only that graphic's alpha changes,
			// not its children's.
			var maskableGraphic = obj.GetComponent<MaskableGraphic>();
			var color = maskableGraphic.color;
			// The step per second is taken from the alpha at start. For example, going from 1 to 0
			// over 0.5 s gives -2 per second.
			var fadeStep = (alpha - color.a) / time;

			while (elapsedTime < time)
			{
				// Unscaled time is used, so fades still run while the game's time scale is 0.
				color.a += fadeStep * Time.unscaledDeltaTime;
				maskableGraphic.color = color;

				elapsedTime += Time.unscaledDeltaTime;
				yield return null;
			}

			// The alpha is snapped to the exact target to remove drift from frame steps. With time
			// 0 the loop is skipped and the alpha jumps straight to the target.
			if (elapsedTime >= time)
			{
				color.a = alpha;
				maskableGraphic.color = color;
				InvokeProcessingCallback(callback);
			}
		}

		/// <summary>
		/// Returns origin parents to objects and detahces.
		/// </summary>
		/// <param name="obj">Parent object.</param>
		/// <param name="originParents">Old parents to return objects to.</param>
		/// <param name="callback">Callback.</param>
		private static void ReturnOriginParents(GameObject obj,
		                                        IList<Transform> originParents, Action callback = null)
		{
			// ~ If parents exist.
			if (originParents != null && originParents.Count == obj.transform.childCount)
			{
				// Each pass takes child 0. Children were appended in mask order, so the first
				// child matches the first stored parent.
				foreach (var t in originParents)
				{
					// The check above requires the child count to equal the parent count. This
					// means the screen must hold only the mask objects; otherwise none are moved
					// back.
					obj.transform.GetChild(0).SetParent(t);
				}
			}

			// The screen is sent behind its siblings after the fade-in so it no longer covers
			// them.
			obj.transform.SetAsFirstSibling();
			InvokeProcessingCallback(callback);
		}

		/// <summary>
		/// Scales group of objects.
		/// </summary>
		/// <param name="objs">Objects to animate.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="isShowObject">Whether animate the object appearance or disappearance.</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator ProcessScaleObjectGroup(IList<GameObject> objs, float time, float delay, bool isShowObject,
		                                            Action callback)
		{
			foreach (var obj in objs)
			{
				// The sound flag is passed as false, and ScaleObject does not use it.
				ScaleObject(obj, time, isShowObject, false);
				yield return StartCoroutine(WaitForTime(delay));
			}

			if (callback != null)
			{
				// The callback fires about when the last scale ends, measured in time rather than
				// by waiting on that coroutine.
				yield return StartCoroutine(WaitForTime(time));
				callback();
			}
		}

		/// <summary>
		/// Scales object with given animation curve.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="animCurve">Animation curve.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="middleCallbackPosition">Position of animation where middle callback will be invoked.</param>
		/// <param name="middleCallback">Callback to invoke in the middle of animation.</param>
		private IEnumerator ProcessCurvedScaleObject(GameObject obj, float time, AnimationCurve animCurve,
			Action callback = null,	float middleCallbackPosition = 0f, Action middleCallback = null)
		{
			if (obj == null)
			{
				// For a null object, the end callback is still invoked so the caller's chain
				// continues. The middle callback is skipped.
				InvokeProcessingCallback(callback);
				yield break;
			}

			var objTransform = obj.transform;
			var timer = 0f;
			var middleShown = false;
			// The timer is normalised to 0–1, so the curve is evaluated over that range whatever
			// the duration. For example, with time 0.5 each second adds 2.
			while (timer <= 1f)
			{
				var scale = animCurve.Evaluate(timer);
				objTransform.localScale = Vector3.one * scale;
				timer += Time.unscaledDeltaTime / time;

				// Fires once, on the first frame the normalised timer reaches the position. With
				// the default 0, it fires at the end of the first frame.
				if (!middleShown && timer >= middleCallbackPosition)
				{
					InvokeProcessingCallback(middleCallback);
					middleShown = true;
				}
				yield return null;
			}

			// The scale is set to the curve's value at 1, because the last loop frame can stop
			// short of 1.
			var targetScale = animCurve.Evaluate(1f);
			objTransform.transform.localScale = Vector3.one * targetScale;

			InvokeProcessingCallback(callback);
		}

		/// <summary>
		/// Scales object to the given scale.
		/// </summary>
		/// <param name="obj">Object's transform.</param>
		/// <param name="time">Time for animation (in seconds).</param>
		/// <param name="scale">Target scale.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator ProcessScaleObject(GameObject obj, float time, Vector3 scale, Action callback)
		{
			// ~ If requested obj is none.
			if (obj == null)
			{
				InvokeProcessingCallback(callback);
				yield break;
			}

			var timer = 0f;
			// The start scale is read once. Lerping from it avoids drift that repeated small
			// additions would cause.
			var originScale = obj.transform.localScale;
			var scaleStep = (scale - originScale) / time;
			while (timer < time)
			{
				obj.transform.localScale = (originScale + scaleStep * timer);
				timer += Time.unscaledDeltaTime;

				yield return null;
			}

			if (timer >= time)
			{
				// With time 0 the loop is skipped and the object jumps straight to the target
				// scale.
				obj.transform.localScale = scale;
				InvokeProcessingCallback(callback);
			}
		}

		/// <summary>
		/// Scales group of object with curved animation.
		/// </summary>
		/// <param name="time">Time for animation.</param>
		/// <param name="delay">Delay of next animation start.</param>
		/// <param name="animCurve">Animation curve.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="objs">Objects array.</param>
		private IEnumerator ProcessCurvedObjectGroupScale(float time, float delay, AnimationCurve animCurve,
			Action callback, params GameObject[] objs)
		{
			// An empty or null group still invokes the callback immediately.
			if (objs == null || objs.Length == 0)
			{
				InvokeProcessingCallback(callback);
				yield break;
			}

			// This delay uses WaitForSeconds, which follows scaled time. The other group methods
			// use unscaled WaitForTime.
			var waitTime = new WaitForSeconds(delay);
			for (var i = 0; i < objs.Length - 1; i++)
			{
				ScaleObjectByCurve(objs[i], time, animCurve);
				yield return waitTime;
			}

			// Only the last object carries the callback, so it fires when that object's curve
			// finishes. No delay is added after it.
			ScaleObjectByCurve(objs[objs.Length - 1], time, animCurve, callback);
		}

		/// <summary>
		/// Rotates group of objects.
		/// </summary>
		/// <param name="objs">Objects to rotate.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="angle">2D rotation angle.</param>
		/// <param name="callback">Callback.</param>
		private IEnumerator ProcessRotateObjectGroup(IList<GameObject> objs, float time,
				float delay, Vector3 angle, Action callback)
		{
			foreach (var obj in objs)
			{
				// Rotations started here stack on the object's rotation at the moment each one
				// starts.
				RotateObject(obj, time, angle);
				yield return StartCoroutine(WaitForTime(delay));
			}
			if (callback != null)
			{
				yield return StartCoroutine(WaitForTime(time));
				callback();
			}
		}

		/// <summary>
		/// Rotates provided object.
		/// </summary>
		/// <param name="obj">Object to rotate.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="angle">2D rotation angle.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator ProcessRotateObject(GameObject obj, float time, Vector3 angle, Action callback)
		{
			var timer = 0f;
			var angleStep = angle / time;
			// The rotation is applied after the start rotation, so the angle is relative to the
			// object's own axes.
			var originRotation = obj.transform.rotation;
			while (timer < time)
			{
				obj.transform.rotation = originRotation * Quaternion.Euler(angleStep * timer);
				timer += Time.unscaledDeltaTime;

				yield return null;
			}

			if (timer >= time)
			{
				// The final rotation is set to the start rotation plus the full angle, to remove
				// frame-step drift.
				obj.transform.rotation = originRotation * Quaternion.Euler(angle);
				InvokeProcessingCallback(callback);
			}
		}

		/// <summary>
		/// Moves group of objects to specified viewport position.
		/// </summary>
		/// <param name="objs">Objects to move.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="delay">Delay of each animation start.</param>
		/// <param name="moveType">Type of the move operation.</param>
		/// <param name="axis">Type of the axis for object to move along on.</param>
		/// <param name="direction">Direction of object offset.</param> 
		/// <param name="x">X viewport position.</param>
		/// <param name="y">Y viewport position.</param>
		/// <param name="callback">Callback.</param>       
		private IEnumerator ProcessMoveObjectGroup(IList<GameObject> objs, float time, float delay,
			EMoveType moveType, EMoveAxis axis = EMoveAxis.Horizontal, EMoveDirection direction = EMoveDirection.Up,
		    float x = 0, float y = 0, Action callback = null)
		{
			foreach (var obj in objs)
			{
				// A null object is skipped inside, but the delay is still awaited.
				MoveDelayedObject(obj, time, moveType, axis, direction, x, y);
				yield return StartCoroutine(WaitForTime(delay));
			}
			if (callback != null)
			{
				yield return StartCoroutine(WaitForTime(time));
				callback();
			}
		}

		/// <summary>
		/// Moves object to specified position with acceleration.
		/// </summary>
		/// <param name="obj">Object to move.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="x">X viewport position.</param>
		/// <param name="y">Y viewport position.</param>
		/// <param name="callback">Callback.</param>      
		private IEnumerator ProcessMoveObject(GameObject obj, float time, float x, float y, Action callback)
		{
			var timer = 0f;

			// Distances are read once at the start, so the path is a straight line from the start
			// position to the target.
			var xDistance = x - GetObjectPosition(obj).x;
			var yDistance = y - GetObjectPosition(obj).y;
			var speed = 0f;

			var originPosition = GetObjectPosition(obj);
			// With time 0 or less the loop does not run, and the timer never reaches 1.
			while (timer <= 1f && time > 0f)
			{
				var newPosX = originPosition.x + xDistance * timer;
				var newPosY = originPosition.y + yDistance * timer;

				SetObjectViewportPos(obj, newPosX, newPosY);

				// ~ Changing speed to imitate acceleration.
				if (timer > 0.5f)
				{
					// During the second half the speed drops, so the move slows down as it nears
					// the target.
					speed -= Time.unscaledDeltaTime;
				}
				else
				{
					speed += Time.unscaledDeltaTime;
				}
				// The absolute value keeps progress moving forward if speed passes below zero.
				// Progress over the first half grows with the square of elapsed time. For example,
				// with time 1 the halfway point comes after about 0.71 s, so the whole move takes
				// longer than time.
				var accelerationFactor = Mathf.Abs(speed) * (cMoveCompensationFactor / time);
				timer += Time.unscaledDeltaTime * accelerationFactor;
				yield return null;
			}

			// The object is snapped to the exact target and the callback fires when progress
			// reached 1, or at once when time is 0 or less.
			if (timer >= 1f || time <= 0f)
			{
				SetObjectViewportPos(obj, x, y);
				InvokeProcessingCallback(callback);
			}
		}

		/// <summary>
		/// Moves object with provided move states.
		/// </summary>
		/// <param name="obj">Object to move.</param>
		/// <param name="time">Animation time.</param>
		/// <param name="moveType">Type of the move operation.</param>
		/// <param name="axis">Type of the axis for object to move along on.</param>
		/// <param name="direction">Direction of object offset.</param>
		/// <param name="x">X viewport position.</param>
		/// <param name="y">Y viewport position.</param>
		private void MoveDelayedObject(GameObject obj, float time,
                                        EMoveType moveType, EMoveAxis axis, EMoveDirection direction, float x, float y)
		{
			if (obj == null)
			{
				return;
			}

			switch (moveType)
			{
				case EMoveType.AlongAxis:
					switch (axis)
					{
						case EMoveAxis.Horizontal:
							// Horizontal changes only x to the given position and keeps the
							// current y.
							MoveObject(obj, time, x, GetObjectPosition(obj).y);
							break;

						case EMoveAxis.Vertical:
							MoveObject(obj, time, GetObjectPosition(obj).x, y);
							break;
					}
					break;

				case EMoveType.Offset:
					// The offset is added to the current screen-relative position. For example, x
					// 0.1 moves the object a tenth of the canvas width to the right.
					var posX = x + GetObjectPosition(obj).x;
					var posY = y + GetObjectPosition(obj).y;
					MoveObject(obj, time, posX, posY);
					break;

				case EMoveType.OutOfBoundaries:
					MoveObjectOutOfScreen(obj, time, direction);
					break;

			}
		}

		/// <summary>
		/// Calls action if it's provided.
		/// </summary>
		/// <param name="callback">Callback.</param>
		private static void InvokeProcessingCallback(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Provides wait for some time.
		/// </summary>
		/// <param name="time">Time to wait.</param>
		private IEnumerator WaitForTime(float time)
		{
			var elapsedTime = 0f;

			// ~ Wait in some seconds.
			while (elapsedTime < time)
			{
				elapsedTime += Time.unscaledDeltaTime;
				// Yielding once per frame lets waits count unscaled time, so they continue while
				// the time scale is 0.
				yield return 0;
			}
		}

		/// <summary>
		/// Fades given ui element with given speed to the given value.
		/// </summary>
		/// <param name="uiElement">Ui element to fade.</param>
		/// <param name="time">Time of animation.</param>
		/// <param name="targetAlphaLevel">Target alpha level.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator ProcessUiElementFade(CanvasGroup uiElement, float time, float targetAlphaLevel,
		                                         		Action callback)
		{
			var timer = 0f;

			// The step is computed from the group alpha at start. With time 0 the loop is skipped
			// and the alpha is set straight to the target.
			var alphaStep = (targetAlphaLevel - uiElement.alpha) / time;

			var alphaLevel = uiElement.alpha;
			while (timer < time)
			{
				alphaLevel += alphaStep * Time.unscaledDeltaTime;
				uiElement.alpha = alphaLevel;

				timer += Time.unscaledDeltaTime;
				yield return null;
			}

			if (timer >= time)
			{
				uiElement.alpha = targetAlphaLevel;

				if (callback != null)
				{
					callback();
				}
			}
		}

		/// <summary>
		/// Rotates object when invoked once, until rotation is stopped.
		/// </summary>
		/// <param name="gameObjectToRotate">Gameobject to rotate.</param>
		/// <param name="rotationAxis">Rotation axis.</param>
		/// <param name="frameTime">Frame time.</param>
		/// <returns>Iterator router.</returns>
		private IEnumerator ProcessRotation(GameObject gameObjectToRotate, Vector3 rotationAxis, float frameTime)
		{
			// The angle given is applied once per step. For example, (0, 0, 5) every 0.02 s is
			// about 250 degrees per second.
			var rotationStep = Quaternion.Euler(rotationAxis);
			// WaitForSeconds follows scaled time, so this rotation stops while the time scale is
			// 0.
			var waitTime = new WaitForSeconds(frameTime);

			// Runs until StopRotation stops this enumerator or the component's coroutines are
			// stopped.
			while (true)
			{
				var transform = gameObjectToRotate.transform;
				transform.rotation *= rotationStep;
				yield return waitTime;
			}
		}

	#endregion

	#region Nested classes

		/// <summary>
		/// Type of the axis, object has to move along on.
		/// </summary>
		public enum EMoveAxis
		{
			Vertical,
			Horizontal
		}

		/// <summary>
		/// Type of the move operation to be executed on object.
		/// </summary>
		public enum EMoveType
		{
			OutOfBoundaries,
			Offset,
			AlongAxis
		}

		/// <summary>
		/// Object animation direction.
		/// </summary>
		public enum EMoveDirection
		{
			Up,
			Left,
			Down,
			Right,

			// The directions under the names some screens use
			Top = Up,
			MoveLeft = Left,
			DOWN = Down,
			Bottom = Down,
			RIGHT = Right
		}

	#endregion
	}
}
