/*
 * Drives the game from its menu while the server object and its operator console change what the
 * server replies. Each test checks the popup the game opens in answer: maintenance, its countdown
 * warning, connection lost, a new achievement, and the share boxes for a level-up and a won
 * play-off.
 */
using CricketManager.Game;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The popups that the server's state and its operator's console lines open at the game menu.
	/// </summary>
	public class PopupJobTests : JobTest
	{
		private void Operator(string line)
		{
			// An answer that contains "usage" counts as a refused line and fails the test.
			Assert.DoesNotContain("usage", OperatorConsole.Execute(Server, line));
		}

		[Fact]
		public void MaintenanceReplyOpensThePopupOnceAndItsEndReturnsToTheLogIn()
		{
			StartAtGameMenu();

			// Any request now meets the 503 reply.
			Server.Maintenance = true;
			// Opening the settings sends a request, and that request meets the maintenance reply.
			View<GameMenuUIBehaviour>().OnSettingsButtonClicked();
			WaitUntil(() => View<MaintenancePopupBehaviour>() != null);
			RunFrames(40);
			// After 40 more frames there is still exactly one popup, so repeated maintenance
			// replies do not stack popups.
			Assert.Single(Object.FindObjectsOfType<MaintenancePopupBehaviour>());

			Operator("maintenance off");
			WaitUntil(() => View<LoginSceneBehaviour>() != null, 30f);
			Assert.False(Server.Maintenance);
		}

		[Fact]
		public void MaintenanceWarningCountsDownThenMaintenanceStarts()
		{
			StartAtGameMenu();
			// The search includes inactive children, because the wait below checks whether the
			// window's object is active.
			var window = View<AppRoot>().GetComponentInChildren<MaintenanceWarningWindow>(true);
			Operator("maintenance in 3");
			Text message = Field<Text>(window, "_messageText");
			WaitUntil(() => window.gameObject.activeSelf && message.text.Contains("maintenance in 0:0"));
			string first = message.text;
			// The changed text shows that the countdown is ticking.
			WaitUntil(() => message.text != first);

			// At its time the server is in maintenance and says so.
			WaitUntil(() => View<MaintenancePopupBehaviour>() != null);
			Assert.True(Server.Maintenance);
		}

		[Fact]
		public void ConnectionLostPopupRetriesUntilTheServerIsBack()
		{
			StartAtGameMenu();
			Server.Stop();
			WaitUntil(() => View<ConnectionLostPopupBehaviour>() != null, 30f);

			Server.Start();
			var popup = View<ConnectionLostPopupBehaviour>();
			// Each try presses Retry on the popup found first, unless Unity has destroyed it, then
			// runs ten frames; the loop ends when no connection-lost popup is left.
			WaitUntil(() => { if (popup != null) popup.OnRetry(); RunFrames(10); return View<ConnectionLostPopupBehaviour>() == null; }, 60f);
		}

		[Fact]
		public void NewAchievementPopupsYesOpensTheProfile()
		{
			StartAtGameMenu();
			Operator("push 1 achievement_completed");
			WaitUntil(() => View<NewAchievementBehaviour>() != null);
			Assert.Equal("Winner", Field<Text>(View<NewAchievementBehaviour>(), "_achievementText").text);

			View<NewAchievementBehaviour>().OnOk();
			WaitUntil(() => View<ProfileRootBehaviour>() != null, 30f);
		}

		[Fact]
		public void LevelUpAndPlayOffShareTheirNews()
		{
			StartAtGameMenu();
			IUserGameData data = View<GameMenuUIState>().UserGameDataController;

			// The level-up share popup waits 15 s after the event.
			Operator("push 1 user_level_new");
			WaitUntil(() => data.UserInfo.ProfileUserInfo.Level == 4);
			// Allows up to 20 s, which leaves room for that delay.
			RunUntil(() => View<ShareBoxFix>() != null, 20f);
			Object.Destroy(View<ShareBoxFix>().gameObject);
			// Two frames let the destroy take effect, so the wait below cannot match the old share
			// box.
			RunFrames(2);

			Operator("push 1 playoff_won");
			Operator("push 1 tournament_finished");
			WaitUntil(() => View<ShareBoxFix>() != null);
			// Finishing the tournament clears its statistics from the user data.
			Assert.Null(data.TournamentStatistics);
		}
	}
}
