using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CricketManager.Game;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// The game started as the player starts it, from its first scene, against the game-server
	/// stand-in, and driven by the Player's typed lines.
	/// </summary>
	public abstract class MenuTest : ServerTest
	{
		private const BindingFlags cFields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		protected readonly StringWriter Output = new StringWriter();
		protected readonly List<string> Exceptions = new List<string>();
		protected readonly Player.TouchInput Touch;

		protected MenuTest()
		{
			Touch = new Player.TouchInput(TextReader.Null, Output);
			Application.logMessageReceived += OnException;
		}

		/// <summary>A view's field, by its name.</summary>
		protected static T Field<T>(object view, string name)
		{
			return (T)view.GetType().GetField(name, cFields).GetValue(view);
		}

		public override void Dispose()
		{
			Application.logMessageReceived -= OnException;
			base.Dispose();
		}

		protected IAppStateManager States
		{
			get
			{
				var manager = Object.FindObjectOfType<UnityAppStateManager>();
				return manager != null ? UnityDependencyResolver.Resolve<IAppStateManager>(manager.gameObject) : null;
			}
		}

		protected void StartGame()
		{
			Player.FirstScene.Load();
			WaitUntil(() => States != null && States.ActiveState is LoginSceneState, 30f);
		}

		/// <summary>
		/// The seeded registered device logs in and goes on to the game menu, its panels filled.
		/// </summary>
		protected void StartAtGameMenu()
		{
			Directory.CreateDirectory(DataFolder);
			File.WriteAllText(Path.Combine(DataFolder, "device-id"), "registered-device");
			StartGame();
			WaitForMenu(60f);
		}

		protected void WaitForMenu(float seconds = 30f)
		{
			WaitUntil(() => States.ActiveState is GameMenuState && Object.FindObjectOfType<GameMenuUIState>() != null
				&& Object.FindObjectOfType<GameMenuUIBehaviour>() != null, seconds, "the game menu");
			// The menu's panels fill in the frames after its state is set.
			PlayerLoop.RunUntil(() => false, 1f);
		}

		/// <summary>
		/// A typed line of the Player, as a tap.
		/// </summary>
		protected void Tap(string line)
		{
			Touch.Execute(line);
		}

		protected T WaitFor<T>(float seconds = 30f) where T : Object
		{
			T found = null;
			WaitUntil(() => (found = Object.FindObjectOfType<T>()) != null, seconds);
			return found;
		}

		/// <summary>Where the game stands: its state, its scenes and its last log lines.</summary>
		protected override string Describe()
		{
			string scenes = string.Join(", ", Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)
				.Select(g => g.name + (g.activeSelf ? "" : " (inactive)")));
			lock (_log)
				return ": " + (States != null ? States.ActiveState : null) + "; " + scenes + "\n"
					+ string.Join("\n", _log.Skip(System.Math.Max(0, _log.Count - 80)).Select(Shorten));
		}

		protected static string Shorten(string line)
		{
			return line.Length > 700 ? line.Substring(0, 700) + "..." : line;
		}

		private readonly List<string> _log = new List<string>();

		private void OnException(string condition, string stackTrace, LogType type)
		{
			lock (_log) _log.Add(System.DateTime.Now.ToString("mm:ss.fff ") + condition
				+ (type == LogType.Exception ? "\n" + string.Join("\n", stackTrace.Split('\n').Take(4)) : ""));
			if (type == LogType.Exception)
				Exceptions.Add(condition + "\n" + stackTrace);
		}
	}
}
