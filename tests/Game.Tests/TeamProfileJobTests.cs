using System;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules the team, profile and achievement jobs rest on, through the data controller
	/// against the game-server stand-in, signed in as the seeded user.
	/// </summary>
	public class TeamProfileJobTests : ServerTest
	{
		private readonly DataAppRoot _root;

		public TeamProfileJobTests()
		{
			_root = new GameObject("AppRoot").AddComponent<DataAppRoot>();
			WaitUntil(() => _root.Activated);
			ServerApiData.AuthByDevice login = null;
			_root.Data.Authentication.AuthByDevice("registered-device", r => login = r);
			WaitUntil(() => login != null);
		}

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
			return Call<ServerApiData.Balance>((ok, fail) => _root.Data.Statistics.UpdateUserBalance(ok, fail), out error);
		}

		[Fact]
		public void PurchaseBeyondTheBalanceIsRefusedAndTakesNothing()
		{
			int banknotes = Balance().UserBalance.Boosters;

			// The seeded user has 35 banknotes; the blue frame costs 40.
			RequestErrorData error;
			ServerApiData.GetAvailableFrames frames = Call<ServerApiData.GetAvailableFrames>((ok, fail) => _root.Data.User.GetAvailableFrames(ok, fail), out error);
			UserFrameInfo blue = Array.Find(frames.UserFrameInfos, f => f.FrameId == 3);
			Assert.Equal(-1, blue.BoughtId);
			Call<ServerApiData.BuyFrame>((ok, fail) => _root.Data.User.BuyFrame(blue, ok, fail), out error);
			Assert.Equal("Not enough money", error.ErrorMessage);

			Assert.Equal(banknotes, Balance().UserBalance.Boosters);

			// A kit pattern (20) with two new colours (2 each) is within it.
			Call<ServerApiData.BuyPlayerForm>((ok, fail) => _root.Data.Team.BuyForm(3, "red", "green", ok, fail), out error);
			Assert.Null(error);
			Assert.Equal(banknotes - 24, Balance().UserBalance.Boosters);
		}

		[Fact]
		public void RenameRefusesAnEmptyOrUnchangedName()
		{
			RequestErrorData error;
			Call<ServerApiData.GetUserInfo>((ok, fail) => _root.Data.User.UpdateUserInfo(-1, ok, fail), out error);
			Call<ServerApiData.GetProfileInfo>((ok, fail) => _root.Data.User.UpdateProfileInfo(-1, ok, fail), out error);

			Call<ServerApiData.ChangeUserName>((ok, fail) => _root.Data.User.ChangeUserName("  ", ok, fail), out error);
			Assert.Equal("The name is empty", error.ErrorMessage);
			Call<ServerApiData.ChangeUserName>((ok, fail) => _root.Data.User.ChangeUserName("Player One", ok, fail), out error);
			Assert.Equal("The name is unchanged", error.ErrorMessage);
			Assert.Equal("Player One", _root.Data.ProfileUser.UserName);
		}

		[Fact]
		public void LogoElementMustBeBoughtBeforeItIsSaved()
		{
			RequestErrorData error;
			ServerApiData.LoadLogoConstructorInfo logo = Call<ServerApiData.LoadLogoConstructorInfo>((ok, fail) => _root.Data.Team.LoadLogoConstructorInfo(ok, fail), out error);
			LogoConstructorItemInfo star = Array.Find(logo.LogoConstructorInfo.Shapes, s => s.Title == "Star");
			Assert.False(star.IsBought);
			var design = new UserLogoConstructorInfo { Shape = star, PrimaryColor = "white", PatternColor = "blue" };

			bool saved = false;
			_root.Data.Team.SaveLogoConstructorInfo(design, () => saved = true, e => error = e);
			WaitUntil(() => saved || error != null);
			Assert.Equal("The logo element 13 is not bought", error.ErrorMessage);
		}
	}
}
