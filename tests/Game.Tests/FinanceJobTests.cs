using System.Linq;
using CricketManager.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The finance screens, tapped through the Player's typed lines from the game menu against the
	/// game-server stand-in.
	/// </summary>
	public class FinanceJobTests : MenuTest
	{
		private IUserGameData Data { get { return Object.FindObjectOfType<FinanceRootState>().UserGameDataController; } }

		/// <summary>Opens the finance screen (its reports first), then the tab of that index.</summary>
		private T OpenFinance<T>(int tab) where T : MonoBehaviour
		{
			StartAtGameMenu();
			Tap("click GameMenuUIBehaviour OnFinanceButtonClicked");
			WaitFor<FinanceReportBehaviour>();
			PlayerLoop.RunUntil(() => false, 1f);
			if (tab > 0)
				Tap("click FinanceRootBehaviour OnToggleClicked " + tab);
			T view = WaitFor<T>();
			PlayerLoop.RunUntil(() => false, 2f);
			return view;
		}

		[Fact]
		public void ReportShowsTheDayThenTheSeason()
		{
			var report = OpenFinance<FinanceReportBehaviour>(0);
			Text tickets = Field<Text>(report, "_incomeTickets");
			int day = Data.FinanceDailyReport.Income.Tickets;
			Assert.True(day > 0);
			WaitUntil(() => tickets.text == day.ToString());

			Tap("click FinanceReportBehaviour OnFilterToggleClicked 1");
			WaitUntil(() => tickets.text == (7 * day).ToString());
		}

		[Fact]
		public void SignedContractsShowTheirPopupAndClearTheBadge()
		{
			OpenFinance<FinanceContractsBehaviour>(3);
			GameObject badge = Field<Image>(Object.FindObjectOfType<FinanceRootBehaviour>(), "_contractsCounterImage").gameObject;
			Assert.True(badge.activeSelf);

			Tap("press _purchaseButton");
			WaitUntil(() => Data.UserFinance.ConfirmedContractSharePopupInfo != null);
			// Its share popup, from the bundle's share box, shows the reply's title; its close button closes it.
			ShareBoxFix box = WaitFor<ShareBoxFix>();
			WaitUntil(() => box.GetComponentsInChildren<Text>().Any(t => t.name == "TitleText" && t.text == "New sponsor"));
			Assert.True(Data.AvailableContracts[0].Purchased);
			Tap("press Close button");
			WaitUntil(() => Object.FindObjectOfType<ShareBoxFix>() == null);

			// The second contract signed, none is left to sign: update_mark_counters hides the badge.
			PlayerLoop.RunUntil(() => false, 2f);
			Tap("press _purchaseButton");
			WaitUntil(() => !badge.activeSelf);
		}

		[Fact]
		public void DeclinedContractsClearTheGameMenuBadge()
		{
			StartAtGameMenu();
			GameObject badge = Field<Image>(Object.FindObjectOfType<GameMenuUIBehaviour>(), "_financeCounterImage").gameObject;
			WaitUntil(() => badge.activeSelf);

			// No screen declines a contract: the data call, whose update_mark_counters reaches the menu.
			IUserGameData data = Object.FindObjectOfType<GameMenuUIState>().UserGameDataController;
			data.UserFinance.DeclineContract(1);
			data.UserFinance.DeclineContract(2);
			PlayerLoop.RunUntil(() => !badge.activeSelf, 10f);
			Assert.True(!badge.activeSelf, string.Join("\n", Exceptions));
		}

		[Fact]
		public void SalaryIsChangedWhenThePlayerPanelCloses()
		{
			OpenFinance<FinanceTeamBehaviour>(1);
			int playerId = Data.UserPlayers[0].PlayerId;
			Tap("press _referencePlayer(Clone)");
			PlayerLoop.RunUntil(() => false, 2f);

			// The slider dragged (the scene's range, which the code does not set, is the blank
			// slider's 0..1), then its onValueChanged handler as the scene wires it.
			Tap("slide _salarySlider 1");
			Tap("click FinanceTeamBehaviour OnSalaryChanged");
			Tap("click FinanceTeamBehaviour OnLockPanelClicked");

			PlayerInfo[] squad = null;
			WaitUntil(() =>
			{
				Data.Team.UpdateUserPlayers(-1, false, players => squad = players);
				PlayerLoop.RunUntil(() => squad != null, 5f);
				return squad.First(p => p.PlayerId == playerId).Salary == 1;
			});
		}

		[Fact]
		public void TicketPriceIsChangedWhenTheStadiumTabIsLeft()
		{
			OpenFinance<FinanceStadiumBehaviour>(2);
			// A drag past the maximum stops at it: the slider's range is the stadium's.
			int max = Data.FinanceStadiumData.MaxTicketPrice;
			Tap("slide _ticketPriceSlider " + (max + 100));
			Tap("click FinanceStadiumBehaviour OnTicketValueChanged");

			IUserGameData data = Data;
			Tap("click FinanceRootBehaviour OnBackButtonClicked");
			WaitUntil(() => data.FinanceStadiumData != null && data.FinanceStadiumData.TicketPrice == max);
		}
	}
}
