/*
 * Per-frame timer that starts an operation through its delegate once enough time has passed, then
 * waits for the returned result to complete before timing again. While a result is pending, no
 * time builds up, and on completion the delegate receives the same result object. Dispose destroys
 * the hosting GameObject.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityTimedOperation : UnityDisposableBehaviour, ITimedOperation
	{
		internal void Initialize(int repeatTimeout, int minRepeatTimeout, ITimedOperationDelegate op, TimedOperationFlags flags)
		{
			_operation = op;
			_minRepeatTimeout = minRepeatTimeout;
			_repeatTimeout = repeatTimeout;

			if ((flags & TimedOperationFlags.ScheduleAtStart) != 0)
				_time = repeatTimeout; // Simulate the first update
		}

		private void Update()
		{
			if (_asyncResult != null)
			{
				// Got executed operation
				bool isCompleted = false;

				if (_asyncResult is IAsyncOperation)
					isCompleted = (_asyncResult as IAsyncOperation).IsCompleted;
				else if (_asyncResult is IAsyncResult)
					isCompleted = (_asyncResult as IAsyncResult).IsCompleted;

				if (isCompleted)
				{
					_operation.OnOperationCompleted(_asyncResult);
					_asyncResult = null;
				}
			}
			else
			{
				// Update elapsed time
				_time += Time.deltaTime;

				// Got timeout, check if we need to execute
				if (_time > _minRepeatTimeout && (_needUpdate || (_time >= _repeatTimeout)))
				{
					float deltaTime = _time;

					// First increment process counter and restore time
					_time = 0;
					_needUpdate = false;

					// Then call the method
					_asyncResult = _operation.OnOperationStarted(deltaTime);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (this != null)
				Destroy(gameObject);
		}

		#region ITimedOperation

		public int RepeatTimeout { get { return _repeatTimeout; } }
		public int MinRepeatTimeout { get { return _minRepeatTimeout; } }

		public void Run() { _needUpdate = true; }
		public void Reset() { _time = 0; }

		#endregion
		#region Private members

		[SerializeField, ReadOnlyField]
		private int _minRepeatTimeout;
		[SerializeField, ReadOnlyField]
		private int _repeatTimeout;
		[SerializeField, ReadOnlyField]
		private float _time;

		private ITimedOperationDelegate _operation;
		private object _asyncResult;
		private bool _needUpdate;

		#endregion
	}
}
