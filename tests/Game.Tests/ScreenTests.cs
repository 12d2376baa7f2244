using System.IO;
using System.Linq;
using System.Threading;
using CricketManager.Game;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game started as the player starts it, from its first scene, against the game-server
	/// stand-in.
	/// </summary>
	public class ScreenTests : MenuTest
	{
		[Fact]
		public void NewDeviceLogsInAndIsAskedForItsTeam()
		{
			StartGame();
			var login = (LoginSceneState)States.ActiveState;
			WaitUntil(() => Object.FindObjectOfType<LoginScreenState>() != null, 30f);

			// The level was loaded by name with its view, and the sub-scenes its view lists.
			Assert.Equal("LoginScene", login.Name);
			Assert.NotNull(Object.FindObjectOfType<LoginSceneBehaviour>());
			Assert.NotNull(GameObject.Find("LoginScreen"));
			Assert.Equal(ERegistrationStatus.TeamRegistrationRequired,
				Object.FindObjectOfType<LoginScreenState>().RegistrationStatus);
			Assert.Null(Object.FindObjectOfType<StartMenuScreenState>());
		}

		[Fact]
		public void RegisteredDeviceGoesOnToTheStartMenu()
		{
			Directory.CreateDirectory(DataFolder);
			File.WriteAllText(Path.Combine(DataFolder, "device-id"), "registered-device");

			StartGame();
			WaitUntil(() => Object.FindObjectOfType<StartMenuScreenState>() != null, 30f);
			Assert.Null(Object.FindObjectOfType<LoginScreenState>());
		}

		[Fact]
		public void RegisteredPlayerReachesTheGameMenu()
		{
			Directory.CreateDirectory(DataFolder);
			File.WriteAllText(Path.Combine(DataFolder, "device-id"), "registered-device");

			// From the first scene through the log-in, the start menu and the loading screen.
			StartGame();
			WaitUntil(() => States.ActiveState is GameMenuState, 60f);
			WaitUntil(() => Object.FindObjectOfType<GameMenuUIState>() != null);
		}

		[Fact]
		public void TheLoadingScreenEndsOnlyOnceTheUserDataHasComeBack()
		{
			// The server answers the user's information late; the menu opens with it, not before.
			Server.Log = line => { if (line.Contains("<- ") && line.Contains("get-user-info")) Thread.Sleep(1500); };
			StartAtGameMenu();
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
		}

		[Fact]
		public void ExitPopupHandsBackTheButtonPressed()
		{
			StartGame();
			WaitUntil(() => Object.FindObjectOfType<LoginScreenBehaviour>() != null && Object.FindObjectOfType<LoginScreenState>() != null, 30f);

			// The login screen's exit button opens the exit popup as a state of its own.
			Object.FindObjectOfType<LoginScreenBehaviour>().OnExit();
			WaitUntil(() => Object.FindObjectOfType<ExitPopupBehaviour>() != null);
			Assert.IsType<CricketPopupState>(States.ActiveState);

			// Its Cancel closes it and the screen stays; the next exit opens it again.
			Object.FindObjectOfType<ExitPopupBehaviour>().OnCancel();
			WaitUntil(() => Object.FindObjectOfType<ExitPopupBehaviour>() == null && States.ActiveState is LoginSceneState);
			Object.FindObjectOfType<LoginScreenBehaviour>().OnExit();
			WaitUntil(() => Object.FindObjectOfType<ExitPopupBehaviour>() != null);
			Assert.Empty(Exceptions);

			// Its Ok is the yes that quits the game.
			Object.FindObjectOfType<ExitPopupBehaviour>().OnOk();
			WaitUntil(() => PlayerLoop.IsQuitting);
		}
	}
}
