/*
 * Lets other threads hand work to Unity's main thread. RunOnMainThread adds actions to a locked
 * queue, and Update, which Unity calls each frame, drains that queue in first-in, first-out order.
 */
using System;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class MainThreadOperationController : UnityServiceManager, IMainThreadOperationController
	{

		#region Variables
		private readonly Queue<Action> _mainThreadExecutionQueue = new Queue<Action>();
		#endregion

		#region Methods
		public void RunOnMainThread(Action action)
		{
			// Actions come from other threads, so the queue is locked while it changes.
			lock (_mainThreadExecutionQueue) _mainThreadExecutionQueue.Enqueue(action);
		}

		private void Update()
		{
			while (true)
			{
				Action successor;
				lock (_mainThreadExecutionQueue)
				{
					if (_mainThreadExecutionQueue.Count == 0)
						break;
					successor = _mainThreadExecutionQueue.Dequeue();
				}
				// This runs after the lock is released, so other threads are not blocked while it
				// executes. Actions added meanwhile are run in the same frame. If an action
				// throws, the rest wait for the next frame.
				successor();
				successor = null;
			}
		}
		#endregion

	}
}
