using System;
using System.Collections.Generic;
using System.IO;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Xunit;

// The engine stand-in, the IoC root and the app root are process-wide, as in a player.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test gets a fresh engine world and its own data folder; errors the engine logs are
	/// collected.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected const float Step = 0.05f;

		protected readonly string DataFolder;
		protected readonly List<string> Errors = new List<string>();

		protected EngineTest()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("CRICKET_DATA_DIR", DataFolder);
			PlayerLoop.Reset();
			Application.logMessageReceived += OnLog;
		}

		public virtual void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			PlayerLoop.Reset();
			Environment.SetEnvironmentVariable("CRICKET_DATA_DIR", null);
			if (Directory.Exists(DataFolder))
				Directory.Delete(DataFolder, true);
		}

		/// <summary>
		/// Runs fixed-step frames until the condition holds; fails the test when it never does.
		/// </summary>
		protected void RunUntil(Func<bool> condition, float seconds = 10f)
		{
			Assert.True(PlayerLoop.RunUntil(condition, seconds, Step), "condition not met within " + seconds + " s of game time");
		}

		protected void RunFrames(int count)
		{
			for (int i = 0; i < count; ++i)
				PlayerLoop.RunFrame(Step);
		}

		/// <summary>
		/// The scene object that the first scene holds: the app root and nothing else.
		/// </summary>
		protected static ProbeAppRoot StartAppRoot()
		{
			return new GameObject("AppRoot").AddComponent<ProbeAppRoot>();
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception)
				Errors.Add(condition);
		}
	}

	/// <summary>
	/// An application root as a game derives it, with its state manager in view.
	/// </summary>
	public class ProbeAppRoot : UnityAppRoot
	{
		public IAppStateManager StateManager { get { return _stateManager; } }

		public IDependencyContainer Container { get { return _dependencyContainer; } }
	}
}
