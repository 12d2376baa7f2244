/*
 * Tap recognizer settings object whose required touch count is fixed at 2 and whose offset and
 * duration limits are serialized fields, set in the inspector or through the properties.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal sealed class UnityDoubleTapGestureRecognizer : UnityGestureRecognizer, ITapGestureRecognizer
	{
		#region ITapGestureRecognizer

		public int NumberOfTouchesRequired { get { return 2; } }

		public float MaximumTouchOffset
		{
			get { return _maximumTouchOffset; }
			set { _maximumTouchOffset = value; }
		}

		public float MaximumTouchDuration
		{
			get { return _maximumTouchDuration; }
			set { _maximumTouchDuration = value; }
		}

		#endregion

		[SerializeField, Tooltip("Maximum time until touch end")]
		private float _maximumTouchDuration = 0.5f;
		[SerializeField, Tooltip("Maximum touch offset from initial position")]
		private float _maximumTouchOffset = 5f;
	}
}
