/*
 * Thread service that queues actions from any thread and runs them on Unity's main thread in
 * Update. It can also start an action on a new thread, and it owns a child collection of timed
 * operations. Initialize must run before use, since it resolves the console used for error logging
 * and creates the TimedOperations child. Once the application starts quitting, new queued or async
 * actions are dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal sealed class UnityThreadManager : UnityServiceManager, IThreadManager
	{
		public override void Initialize()
		{
			base.Initialize();

			// Cache service(s)
			_console = ResolveDependency<IConsole>();

			// Create timed operation collection
			_timedOperations = gameObject.CreateChild("TimedOperations").AddComponent<UnityTimedOperationCollection>();
		}

		private void Update()
		{
			if (Application.isPlaying)
			{
				// Process dispatched actions
				lock (_actions)
				{
					// Only the actions present when the pass starts are run, and RemoveRange
					// removes exactly those. Actions queued by them during the pass are appended
					// after them and wait for the next frame.
					int count = _actions.Count;
					for (int i = 0; i < count; i++)
					{
						ExecuteAction(_actions[i]);
					}

					_actions.RemoveRange(0, count);
				}
			}
			else
			{
				// Workaround for Editor when scripts are reloaded
				Reset();
			}
		}

		private void OnApplicationQuit()
		{
			_isQuitting = true;
			_actions.Clear();
		}

		#region IThreadManager

		public ITimedOperationCollection TimedOperations { get { return _timedOperations; } }
		
		public void RunOnMainThread(Action action)
		{
			if (_isQuitting)
				return;

			lock (_actions)
			{
				_actions.Add(action);	
			}
		}

		public void RunAsync(Action action)
		{
			if (!_isQuitting)
			{
				Thread thread = new Thread(RunAction);
				thread.Start(action);
			}
		}

		public void Reset()
		{
			lock (_actions)
			{
				_actions.Clear();
			}

			_timedOperations.Clear();
		}

		#endregion
		#region IServiceManager

		public override string Name { get { return "ThreadManager"; } }
		
		#endregion
		#region Privates

		private readonly List<Action> _actions = new List<Action>();
		private IConsole _console;
		private UnityTimedOperationCollection _timedOperations;
		private bool _isQuitting = false;

		private void ExecuteAction(Action action)
		{
			try
			{
				// Run action
				action();
			}
			catch (Exception e)
			{
				// An action that throws is logged so the remaining queued actions in the same pass
				// still run.
				_console.LogException(e);
			}
		}

		private static void RunAction(object action)
		{
			((Action)action)();
		}

		#endregion
	}
}
