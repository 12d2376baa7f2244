/*
 * Starts the game at its menu and, for each menu button, taps it, waits for the screen's state,
 * and confirms that the screen's view is listed. It then lets the screen run for three seconds,
 * taps that screen's back button and waits for the menu again. Each step fails on any exception
 * collected up to that point.
 */
using System;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game menu hub, tapped through the Player's typed lines from the program's start.
	/// </summary>
	public class GameMenuTests : MenuTest
	{
		[Fact]
		public void EachMenuButtonOpensItsScreenAndBackReturnsToTheMenu()
		{
			StartAtGameMenu();
			Assert.Empty(Exceptions);

			// Each entry holds the typed line that opens a screen, the state type it brings up,
			// and the typed line of that screen's back button. The shop opens by pressing the
			// _addSoftCurrency object instead of through a menu method.
			var screens = new[]
			{
				Tuple.Create("click GameMenuUIBehaviour OnTeamButtonClicked", typeof(TeamRootState), "click TeamRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnTrainingButtonClicked", typeof(TrainingRootState), "click TrainingSlotsBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnHealthButtonClicked", typeof(HospitalRootState), "click HospitalRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnTransfersButtonClicked", typeof(TransfersRootState), "click TransfersRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnStadiumButtonClicked", typeof(StadiumRootState), "click StadiumUiBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnFinanceButtonClicked", typeof(FinanceRootState), "click FinanceRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnCareerButtonClicked", typeof(CareerSceneState), "click CareerSceneBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnFriendsButtonClicked", typeof(FriendsRootState), "click FriendsRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnMailButtonClicked", typeof(MailRootState), "click MailRootBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnProfileButtonClicked", typeof(ProfileRootState), "click ProfileRootBehaviour OnBackButtonClicked"),
				Tuple.Create("press _addSoftCurrency", typeof(ShopState), "click ShopBehaviour OnBackButtonClicked"),
				Tuple.Create("click GameMenuUIBehaviour OnSettingsButtonClicked", typeof(SettingsState), "click SettingsBehaviour OnBackButtonClicked"),
			};

			foreach (var screen in screens)
			{
				Tap(screen.Item1);
				// A root screen replaces the menu's state; the settings are a sub-state of the menu.
				WaitUntil(() => screen.Item2.IsInstanceOfType(States.ActiveState) || UnityEngine.Object.FindObjectOfType(screen.Item2) != null, 30f, screen.Item1);
				// The view's name is the second word of the back line; for example, "click
				// TeamRootBehaviour OnBackButtonClicked" gives TeamRootBehaviour.
				string view = screen.Item3.Split(' ')[1];
				// Types views and looks for that name in the listing; the output is emptied after
				// every try, so an older listing cannot satisfy a later check.
				WaitUntil(() => { try { Tap("views"); return Output.ToString().Contains("> " + view + ":"); } finally { Output.GetStringBuilder().Clear(); } }, 30f, view);
				// The screen's views are shown, and filled, before the player taps back.
				PlayerLoop.RunUntil(() => false, 3f);
				Assert.True(Exceptions.Count == 0, screen.Item1 + ": " + string.Join("\n", Exceptions));

				Tap(screen.Item3);
				// Back has finished when the menu state is active and its UI view exists again.
				WaitUntil(() => States.ActiveState is GameMenuState && UnityEngine.Object.FindObjectOfType<GameMenuUIBehaviour>() != null, 30f, screen.Item3);
				PlayerLoop.RunUntil(() => false, 1f);
				Assert.True(Exceptions.Count == 0, screen.Item3 + ": " + string.Join("\n", Exceptions));
			}
		}
	}
}
