/*
 * Recognizer base for one pointer, the mouse or the first touch, whose current and previous
 * position is its only touch info.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	abstract class UnitySingleTouchGestureRecognizer : UnityGestureRecognizer
	{
		protected GestureTouchPosition _touchInfo;
		protected Vector2 _startPosition;

		/// <summary>
		/// On the first call, Last equals the new position and the start is recorded. Later calls
		/// shift X and Y into Last first, so a move from (10,20) to (15,20) gives Last (10,20) and
		/// X 15.
		/// </summary>
		protected override void OnGestureUpdateTouchPosition(GestureInputSourceId inputSource, bool initialPosition)
		{
			Vector2 position = Vector2.zero;
			if (inputSource == GestureInputSourceId.Mouse) {
				position = Input.mousePosition;
			} else if (inputSource == GestureInputSourceId.Touch) {
				position = Input.GetTouch (0).position;
			}
			if (initialPosition) {
				_touchInfo.LastX = position.x;
				_touchInfo.LastY = position.y;
				_startPosition = position;
			} else {
				_touchInfo.LastX = _touchInfo.X;
				_touchInfo.LastY = _touchInfo.Y;
			}
			_touchInfo.X = position.x;
			_touchInfo.Y = position.y;
		}

		public override void Reset()
		{
			base.Reset ();
			_touchInfo.Reset ();
		}

		public override GestureTouchPosition CenterPoint
		{
			get { return _touchInfo; }
		}

		public override int TouchCount
		{
			get { return 1; }
		}

		public override GestureTouchPosition GetTouch(int touchId)
		{
			if (touchId == 0) {
				return _touchInfo;
			} else {
				throw new IndexOutOfRangeException ();
			}
		}
	}
}
