/*
 * Two test classes run on the signed-in seeded user. TeamProfileJobTests calls the data controller
 * directly and checks the server's refusals: a frame that costs more than the balance, an empty or
 * unchanged name, and an unbought logo element. TeamProfileScreenTests types lines into the
 * running game from its menu. It buys and saves a logo and kit, browses players, changes avatar,
 * frame and name, collects an achievement reward, views another user from the career table and
 * saves the default strategy, then reads each result back from the user data or the server.
 */
using System;
using System.Linq;
using System.IO;
using CricketManager.Game;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the team, profile and achievement jobs rest on, through the data controller
	/// against the game-server stand-in, signed in as the seeded user.
	/// </summary>
	public class TeamProfileJobTests : SeedUserTest
	{
		/// <summary>
		/// Sends one request and waits for its success or failure callback; it returns the error
		/// through the out parameter and leaves every check to the test.
		/// </summary>
		private T Call<T>(Action<Action<T>, Action<RequestErrorData>> call, out RequestErrorData error) where T : class
		{
			T result = null;
			RequestErrorData failed = null;
			call(r => result = r, e => failed = e);
			WaitUntil(() => result != null || failed != null);
			error = failed;
			return result;
		}

		private ServerApiData.Balance Balance()
		{
			RequestErrorData error;
			// Any error is dropped; a failed read returns null.
			return Call<ServerApiData.Balance>((ok, fail) => Root.Data.Statistics.UpdateUserBalance(ok, fail), out error);
		}

		[Fact]
		public void PurchaseBeyondTheBalanceIsRefusedAndTakesNothing()
		{
			// Boosters hold the banknotes; they are read before the purchase to compare with
			// afterwards.
			int banknotes = Balance().UserBalance.Boosters;

			// The seeded user has 35 banknotes; the purple frame costs 60.
			RequestErrorData error;
			ServerApiData.GetAvailableFrames frames = Call<ServerApiData.GetAvailableFrames>((ok, fail) => Root.Data.User.GetAvailableFrames(ok, fail), out error);
			UserFrameInfo purple = Array.Find(frames.UserFrameInfos, f => f.FrameId == 4);
			// The frame is not owned yet: its BoughtId is -1.
			Assert.Equal(-1, purple.BoughtId);
			Call<ServerApiData.BuyFrame>((ok, fail) => Root.Data.User.BuyFrame(purple, ok, fail), out error);
			Assert.Equal("Not enough money", error.ErrorMessage);

			// The refused purchase left the banknotes as they were.
			Assert.Equal(banknotes, Balance().UserBalance.Boosters);
		}

		[Fact]
		public void RenameRefusesAnEmptyOrUnchangedName()
		{
			RequestErrorData error;
			Call<ServerApiData.GetUserInfo>((ok, fail) => Root.Data.User.UpdateUserInfo(-1, ok, fail), out error);
			// User info and profile info are loaded first, so ProfileUser holds the name checked
			// at the end.
			Call<ServerApiData.GetProfileInfo>((ok, fail) => Root.Data.User.UpdateProfileInfo(-1, ok, fail), out error);

			// A name of spaces only counts as empty.
			Call<ServerApiData.ChangeUserName>((ok, fail) => Root.Data.User.ChangeUserName("  ", ok, fail), out error);
			Assert.Equal("The name is empty", error.ErrorMessage);
			Call<ServerApiData.ChangeUserName>((ok, fail) => Root.Data.User.ChangeUserName("Player One", ok, fail), out error);
			Assert.Equal("The name is unchanged", error.ErrorMessage);
			// Both refusals left the stored name unchanged.
			Assert.Equal("Player One", Root.Data.ProfileUser.UserName);
		}

		[Fact]
		public void LogoElementMustBeBoughtBeforeItIsSaved()
		{
			RequestErrorData error;
			ServerApiData.LoadLogoConstructorInfo logo = Call<ServerApiData.LoadLogoConstructorInfo>((ok, fail) => Root.Data.Team.LoadLogoConstructorInfo(ok, fail), out error);
			LogoConstructorItemInfo star = Array.Find(logo.LogoConstructorInfo.Shapes, s => s.Title == "Star");
			// The star shape is offered but not owned.
			Assert.False(star.IsBought);
			var design = new UserLogoConstructorInfo { Shape = star, PrimaryColor = "white", PatternColor = "blue" };

			bool saved = false;
			// This success callback takes no reply, so Call does not fit and the wait is written
			// out here.
			Root.Data.Team.SaveLogoConstructorInfo(design, () => saved = true, e => error = e);
			WaitUntil(() => saved || error != null);
			// The refusal names the element by its id; the screen test reads the same star back as
			// shape 13.
			Assert.Equal("The logo element 13 is not bought", error.ErrorMessage);
		}
	}

	/// <summary>
	/// The team, profile and information jobs, driven by the Player's typed lines from the game
	/// menu against the game-server stand-in.
	/// </summary>
	public class TeamProfileScreenTests : MenuTest
	{
		private IUserGameData Data
		{
			// Resolved from the AppRoot's object on every read, so it follows whichever root the
			// game is running.
			get { return UnityDependencyResolver.Resolve<IUserGameData>(UnityEngine.Object.FindObjectOfType<AppRoot>().gameObject); }
		}

		/// <summary>A typed line, then the frame in which a tap takes effect.</summary>
		private void Type(string line)
		{
			Tap(line);
			PlayerLoop.RunFrame(Step);
		}

		/// <summary>
		/// Returns the first loaded object of the type, or null when there is none.
		/// </summary>
		private static T View<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		[Fact]
		public void TeamLogoAndKitAreBoughtSavedAndTheLogoUploaded()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnTeamButtonClicked");
			WaitUntil(() => View<TeamInfoBehaviour>() != null && Data.PlayerForms != null && Data.LogoConstructorInfo != null);
			// Forty frames let the screen settle before the balance is taken as the baseline.
			RunFrames(40);
			int banknotes = Data.UserBalance.Boosters;

			// The logo: the star shape and a red primary colour (10 + 2 banknotes).
			Type("click TeamInfoBehaviour EditTeamLogo true");
			RunFrames(20);
			Type("click TeamInfoBehaviour OnFilterToggleClicked 2");
			// The object named 2 must exist before it can be pressed.
			WaitUntil(() => GameObject.Find("2") != null);
			Type("press 2");
			Type("click TeamInfoBehaviour OnSelectLogoPrimaryColor 3");
			Type("click TeamInfoBehaviour OnBuyButtonClicked");
			// The logo is saved once the team's logo URL ends with the uploaded file's name.
			WaitUntil(() => Data.UserInfo.TeamInfo.LogoUrl.EndsWith("team-1-logo-1.png"));
			Assert.Equal(13, Data.LogoConstructorInfo.UserConstructorInfo.Shape.Id);
			// 10 for the shape plus 2 for the colour makes 12 fewer banknotes.
			WaitUntil(() => Data.UserBalance.Boosters == banknotes - 12);
			// The logo URL is fetched and its first two bytes are checked, so the upload is really
			// served.
			var served = new WWW(Data.UserInfo.TeamInfo.LogoUrl);
			WaitUntil(() => served.isDone);
			Assert.Equal(0x89, served.bytes[0]);
			Assert.Equal((byte)'P', served.bytes[1]);

			// The kit: the hoops pattern (20) with a green primary colour (2), saved as the team's.
			Type("click TeamInfoBehaviour EditTeamLogo false");
			RunFrames(20);
			Type("click TeamInfoBehaviour OnFilterToggleClicked 1");
			WaitUntil(() => GameObject.Find("2") != null);
			Type("press 2");
			Type("click TeamInfoBehaviour OnSelectFormPrimaryColor 4");
			Type("click TeamInfoBehaviour OnFormBuyClicked");
			// Banknotes are down by 34 in all: the logo's 12, then 20 for the pattern and 2 for
			// the colour.
			WaitUntil(() => Data.UserBalance.Boosters == banknotes - 34 && Data.PlayerForms.UserFormConstructorInfo.PlayerFormInfo.Id == 3);
			// Clearing the cached kit and loading it again shows what the server kept, not the
			// local copy.
			Data.PlayerForms = null;
			ServerApiData.GetPlayerForms forms = null;
			Data.Team.LoadFormConstructorInfo(f => forms = f);
			WaitUntil(() => forms != null);
			Assert.Equal(3, forms.PlayerForms.UserFormConstructorInfo.PlayerFormInfo.Id);
			Assert.Equal("green", forms.PlayerForms.UserFormConstructorInfo.PrimaryColor);
		}
	
		[Fact]
		public void TeamPlayersAreBrowsedWithTheirDetails()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnTeamButtonClicked");
			WaitFor<TeamInfoBehaviour>();
			PlayerLoop.RunUntil(() => false, 1f);
			// The players tab is opened, then the row at index 2 is clicked.
			Type("click TeamRootBehaviour OnToggleClicked true 1");
			PlayerLoop.RunUntil(() => false, 1f);

			// The third player of the list: his details, skills and finance figures.
			Type("click TeamPlayersBehaviour OnUiElementClicked 0 2");
			// The finance player is the very object at index 2 of the user's players.
			WaitUntil(() => Data.FinancePlayerInfo == Data.UserPlayers[2]);
			Assert.Equal(Data.UserPlayers[2].FullName, GameObject.Find("_playerNameText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Data.FinancePlayerInfo.Salary > 0);
		}

		[Fact]
		public void ProfileAvatarFrameNameAndLogOut()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnProfileButtonClicked");
			WaitUntil(() => View<ProfileUserBehaviour>() != null && Data.AvailableFrames != null);
			RunFrames(40);
			// The coin baseline for the avatar purchase.
			int coins = Data.UserBalance.Coins;

			// The avatar (1500 coins) and the blue frame (30 banknotes) are bought together.
			Type("click ProfileUserBehaviour OnChangeButtonClicked");
			WaitUntil(() => GameObject.Find("4") != null);
			// The owned avatar (3, 500 coins) is applied, not bought again.
			Type("press 3");
			// Selecting the owned avatar 3 shows the apply button and no buy button.
			Assert.NotNull(GameObject.Find("_applyButttonComponent"));
			Assert.Null(GameObject.Find("_buyButtonComponent"));
			Type("press 4");
			Type("click ProfileUserBehaviour OnFilterToggleClicked 1");
			WaitUntil(() => GameObject.Find("_referenceFrame(Clone)") != null);
			RunFrames(10);
			Type("press _referenceFrame(Clone)#3");
			Type("click ProfileUserBehaviour OnAvatarBuyClicked");
			// Avatar 4 costs 1500 coins, and frame 3 is applied with it.
			WaitUntil(() => Data.UserInfo.ProfileUserInfo.LogoUrl.EndsWith("avatar-4.png") && Data.UserBalance.Coins == coins - 1500);
			Assert.Equal(3, Data.UserInfo.ProfileUserInfo.FrameInfo.FrameId);
			// 5 banknotes remain: the seeded 35 less the frame's 30.
			Assert.Equal(5, Data.UserBalance.Boosters);

			// The owned gold frame is applied as the one shown (once the panel has closed and opened again).
			WaitUntil(() => GameObject.Find("_avatarEditPanel") == null);
			Type("click ProfileUserBehaviour OnChangeButtonClicked");
			WaitUntil(() => GameObject.Find("_avatarEditPanel") != null);
			RunFrames(10);
			Type("click ProfileUserBehaviour OnFilterToggleClicked 1");
			WaitUntil(() => GameObject.Find("_referenceFrame(Clone)") != null);
			RunFrames(10);
			Type("press _referenceFrame(Clone)#2");
			Type("click ProfileUserBehaviour OnAvatarBuyClicked");
			WaitUntil(() => Data.UserInfo.ProfileUserInfo.FrameInfo.FrameId == 2);
			RunFrames(40);
			// The frames are cleared and the user info is read again from the server, so the frame
			// id checked is the saved one.
			Data.AvailableFrames = null;
			ServerApiData.GetUserInfo user = null;
			Data.User.UpdateUserInfo(-1, u => user = u);
			WaitUntil(() => user != null);
			Assert.Equal(2, user.UserInfoData.ProfileUserInfo.FrameInfo.FrameId);

			// The name, typed and confirmed by the name field's ok button.
			Type("click ProfileUserBehaviour OnEditClick");
			Type("type ProfileUserBehaviour _userNameInput Captain Blue");
			Type("click ProfileUserBehaviour ExitNameEdit true");
			WaitUntil(() => Data.ProfileUser.UserName == "Captain Blue");
			// The new name shows both in the profile and as the display name.
			Assert.Equal("Captain Blue", Data.UserInfo.BaseInfo.DisplayName);

			// A registered user's account button logs out to the log-in screen.
			Type("click ProfileUserBehaviour OnLogoutClicked");
			WaitUntil(() => View<LoginSceneState>() != null);
		}
	
		[Fact]
		public void GuestAccountButtonOpensTheLogInPopup()
		{
			// The device-id file is written before the game starts, so the game opens on that
			// device's account; the assertion below shows it has no login method.
			Directory.CreateDirectory(DataFolder);
			File.WriteAllText(Path.Combine(DataFolder, "device-id"), "guest-device");
			StartGame();
			WaitForMenu(60f);
			Type("click GameMenuUIBehaviour OnProfileButtonClicked");
			WaitUntil(() => View<ProfileUserBehaviour>() != null && Data.AvailableFrames != null);
			PlayerLoop.RunUntil(() => false, 1f);
			Assert.Equal(ELoginMethod.Empty, Data.UserInfo.BaseInfo.LoginMethod);

			Type("click ProfileUserBehaviour OnAccountButtonClicked");
			// A guest's account button opens the login popup.
			WaitFor<LoginPopupBehaviour>();
		}

		[Fact]
		public void AchievementRewardIsCollectedOnceAndTrophiesShow()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnProfileButtonClicked");
			WaitUntil(() => View<ProfileUserBehaviour>() != null && Data.ProfileAchievements != null);
			RunFrames(40);
			int coins = Data.UserBalance.Coins;

			// The first achievement's reached level pays 500 coins once; a second collect is refused.
			Type("click ProfileRootBehaviour OnToggleClicked true 1");
			RunFrames(60);
			Type("click ProfileAchievementsBehaviour OnCollectButtonClicked 0");
			// Paid once: coins are up by 500, and the reward can no longer be collected.
			WaitUntil(() => Data.UserBalance.Coins == coins + 500 && !Data.ProfileAchievements[0].CanCollectReward);
			Assert.True(Data.ProfileAchievements[0].RewardCollected);
			Type("click ProfileAchievementsBehaviour OnCollectButtonClicked 0");
			// The second collect is answered with a message box, and the balance stays at coins +
			// 500.
			WaitUntil(() => View<MessageBoxBehaviour>() != null);
			Assert.Equal(coins + 500, Data.UserBalance.Coins);
			Type("click MessageBoxBehaviour OnOk");

			// The trophies shelf holds the catalogue's three cups, the won one completed.
			Type("click ProfileRootBehaviour OnToggleClicked true 2");
			// Three tooltip buttons, one per trophy, show that the shelf is built.
			WaitUntil(() => UnityEngine.Object.FindObjectsOfType<TooltipButton>().Length == 3);
			// Only the first trophy is completed.
			Assert.Equal(new[] { true, false, false }, Array.ConvertAll(Data.ProfileTrophies, t => t.IsCompleted));
		}
	
		[Fact]
		public void AnotherUsersInformationFromTheCareerTable()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnCareerButtonClicked");
			WaitFor<CareerScheduleBehaviour>();
			PlayerLoop.RunUntil(() => false, 2f);
			Type("click CareerSceneBehaviour OnToggleClicked 1");
			// Tab 1 loads the career groups and shows the table.
			WaitUntil(() => Data.CareerGroups != null && View<CareerGroupBehaviour>() != null);
			PlayerLoop.RunUntil(() => false, 1f);

			// The table's first team (Riverside Hawks, 10 points) opens its user's information.
			Type("click CareerGroupBehaviour OnUiElementClicked 0 0");
			WaitUntil(() => View<InformationUserBehaviour>() != null && Data.ProfileRivalUser != null);
			Assert.Equal("Hawks Bot", Data.ProfileRivalUser.UserName);
			Assert.Equal("Riverside Hawks", Data.RivalUserInfo.TeamInfo.TeamName);
			// 102 is the other user's stadium, held in UserFinance as the non-user stadium.
			Assert.Equal(102, Data.UserFinance.NonUserStadiumInfo.Id);

			Type("click InformationRootBehaviour OnToggleClicked 1");
			WaitUntil(() => Data.RivalTeamUserPlayers != null);
			// On the players tab, the other team has 15 players.
			Assert.Equal(15, Data.RivalTeamUserPlayers.Length);
			Type("click InformationRootBehaviour OnToggleClicked 2");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click InformationRootBehaviour OnToggleClicked 3");
			WaitUntil(() => Data.RivalUserProfileAchievements != null);
			// On the achievements tab, the Coach achievement is at level 2.
			Assert.Equal(2, Array.Find(Data.RivalUserProfileAchievements, a => a.Name == "Coach").Level);
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click InformationRootBehaviour OnToggleClicked 4");
			WaitUntil(() => Data.RivalUserProfileTrophies != null);
			// On the trophies tab, only the third trophy is completed.
			Assert.Equal(new[] { false, false, true }, Array.ConvertAll(Data.RivalUserProfileTrophies, t => t.IsCompleted));

			// Back returns to the career screen.
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click InformationRootBehaviour OnBackButtonClicked");
			WaitUntil(() => States.ActiveState is CareerSceneState);
		}
	
		[Fact]
		public void DefaultStrategyIsChangedSavedAndReadBack()
		{
			StartAtGameMenu();
			Type("click GameMenuUIBehaviour OnTeamButtonClicked");
			WaitFor<TeamInfoBehaviour>();
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click TeamRootBehaviour OnToggleClicked true 2");
			WaitUntil(() => Data.FieldingStrategies != null && Data.DefaultSettings.DefaultBatsmenOrder != null);
			PlayerLoop.RunUntil(() => false, 1f);
			// The batting order is kept before any change, to compare with what is saved.
			TacticsItem[] order = Data.DefaultSettings.DefaultBatsmenOrder;
			// The screen opens on the bowlers: the first player's row toggles him in; then the
			// opener moves down the batting order; then the second fielding strategy is chosen.
			Type("click TeamStrategyBehaviour OnClick _elementGo#1");
			Type("click TeamStrategyBehaviour OnFilterToggleClicked 0");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click TeamStrategyBehaviour OnArrowDownClicked _elementGo#1");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click TeamStrategyBehaviour OnFilterToggleClicked 2");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click TeamStrategyBehaviour OnClick _elementGo#2");
			Type("click TeamStrategyBehaviour OnSaveClicked");

			// Read back from the server after the saves: the saved choices.
			WaitUntil(() => Data.DefaultSettings.DefaultStrategy == 1 && Data.DefaultSettings.DefaultBatsmenOrder != null && Data.DefaultSettings.DefaultBowlers != null);
			// Moving the opener down swaps the first two: order [A, B, C] becomes [B, A, C].
			Assert.Equal(new[] { order[1].PlayerId, order[0].PlayerId, order[2].PlayerId },
				Array.ConvertAll(Data.DefaultSettings.DefaultBatsmenOrder, b => b.PlayerId).Take(3).ToArray());
			// The first player, toggled in at the start, is among the saved bowlers.
			Assert.Contains(Data.UserPlayers[0].PlayerId, Array.ConvertAll(Data.DefaultSettings.DefaultBowlers, b => b.PlayerId));
		}
	}
}
