/*
 * Declares the touch input contract: an input manager creates tap, long-press, pan and pinch
 * recognizers for an owner object. Each recognizer reports its state and, through a callback that
 * receives the recognizer itself, the current gesture's touch data. Per-touch positions travel as
 * GestureTouchPosition values, the only type here with behaviour; the rest are enums and
 * interfaces.
 */
using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Position of one touch in screen coordinates, with the position it had in the frame before.
	/// </summary>
	public struct GestureTouchPosition
	{
		public float X;
		public float Y;
		public float LastX;
		public float LastY;

		/// <summary>
		/// Zeroes the current and previous coordinates together, so a reused value keeps no earlier
		/// position.
		/// </summary>
		public void Reset()
		{
			X = Y = LastX = LastY = 0f;
		}
	}

	public enum GestureRecognizerStateId
	{
		Possible,
		Started,
		Waiting,
		Ended,
		Cancelled,
		Failed,
		Recognized,
	}

	public enum GesturePhaseId
	{
		Began,
		Started,
		Changed,
		Ended,
		Finished,
	}

	public enum GestureInputSourceId
	{
		Touch,
		Mouse,
	}

	public interface IGestureInfo
	{
		/// <summary>
		/// GestureTouchPosition is a struct, so CenterPoint and GetTouch hand back copies, and
		/// calling Reset on them changes only the caller's copy.
		/// </summary>
		GestureTouchPosition CenterPoint { get; }
		GesturePhaseId Phase { get; }
		GestureInputSourceId InputSource { get; }
		float TimeSinceStarted { get; }
		bool IsContinuous { get; }
		int TouchCount { get; }
		GestureTouchPosition GetTouch(int touchId);
	}

	public interface IGestureRecognizer
	{
		bool Enabled { get; set; }
		GestureRecognizerStateId State { get; }
		Action<IGestureRecognizer> Delegate { get; set; }
		void RequireGestureRecognizerToFail(IGestureRecognizer other);
		IGestureInfo TouchInfo { get; }
		void Reset();
	}

	public interface ITapGestureRecognizer : IGestureRecognizer
	{
		/// <summary>
		/// Unlike the two limits below, this has no setter; the touch count is given as an argument
		/// to CreateTapRecognizer.
		/// </summary>
		int NumberOfTouchesRequired { get; }
		float MaximumTouchOffset { get; set; }
		float MaximumTouchDuration { get; set; }
	}

	public interface IPanGestureRecognizer : IGestureRecognizer
	{
		int MinimumNumberOfTouches { get; }
		int MaximumNumberOfTouches { get; }
		float MaximumTouchesDistance { get; set; }
	}

	public interface IPinchGestureRecognizer : IGestureRecognizer
	{
		float Scale { get; }
		float Velocity { get; }
		float Angle { get; }
	}

	public interface ILongPressGestureRecognizer : IGestureRecognizer
	{
	}

	public interface IInputManager
	{
		bool Enabled { get; set; }
		ITapGestureRecognizer CreateTapRecognizer(int numberOfTouchesRequired, object owner);
		ILongPressGestureRecognizer CreateLongPressRecognizer(object owner);
		IPanGestureRecognizer CreatePanRecognizer(int minimumNumberOfTouches, int maximumNumberOfTouches, object owner);
		IPinchGestureRecognizer CreatePinchRecognizer(object owner);
	}
}
