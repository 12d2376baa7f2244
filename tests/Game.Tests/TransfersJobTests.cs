/*
 * Exercises the transfer market two ways. TransfersJobTests starts the game, reaches the transfer
 * screens and taps through them with typed lines, each naming a view, a method and its arguments,
 * then checks the outcome in the data layer held by the transfers state or in the views' private
 * fields. MarketRuleTests skips the screens: signed in as the seed user, it makes the same data
 * calls directly, listens on the websocket for the server's pushes and matches each refusal
 * message word for word. Both set Server.AuctionLotSeconds to make an open lot close within the
 * test.
 */
using System;
using System.Linq;
using System.Reflection;
using CricketManager.Game;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// The transfer screens, tapped through the Player's typed lines from the game menu against the
	/// game-server stand-in.
	/// </summary>
	public class TransfersJobTests : MenuTest
	{
		/// <summary>
		/// Looks the transfers state up on each read, so it works only while that state exists; a
		/// test that leaves the transfer screens keeps a reference taken earlier.
		/// </summary>
		private IUserGameData Data { get { return Object.FindObjectOfType<TransfersRootState>().UserGameDataController; } }

		/// <summary>
		/// The condition stores each lookup in view, so the view that ended the wait is returned;
		/// the type name labels the failure after 15 seconds.
		/// </summary>
		private T WaitForView<T>() where T : MonoBehaviour
		{
			T view = null;
			WaitUntil(() => (view = Object.FindObjectOfType<T>()) != null, 15f, typeof(T).Name);
			return view;
		}

		private void OpenTransfers(string selectorButton)
		{
			StartAtGameMenu();
			Tap("click GameMenuUIBehaviour OnTransfersButtonClicked");
			// The transfer window is open: the availability check chooses the buy selector.
			WaitFor<TransfersBuySelectorBehaviour>();
			// The condition never holds, so this just runs one second of frames before the next
			// tap; the false it returns is ignored.
			PlayerLoop.RunUntil(() => false, 1f);
			// A null button leaves the screen on whatever the availability check chose.
			if (selectorButton != null)
				Tap("click TransfersBuySelectorBehaviour " + selectorButton);
		}

		/// <summary>Taps the tutorial popup once its step waits for the tap.</summary>
		private void TapTutorial()
		{
			WaitFor<TutorialPopupBehaviour>();
			PlayerLoop.RunUntil(() => false, 2f);
			Tap("click TutorialPopupBehaviour OnTutorialTap");
		}

		/// <summary>
		/// Each round selects the first card of the first list and buys it with false, the flag
		/// this file's free-agent test uses for coins, then runs 0.2 s of frames before the next
		/// round.
		/// </summary>
		private void BuyTutorialPlayers(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Tap("click TransfersAgentsBehaviour OnUiElementClicked 0 0");
				Tap("click TransfersAgentsBehaviour OnFreeAgentButtonClicked false");
				PlayerLoop.RunUntil(() => false, 0.2f);
			}
		}

		[Fact]
		public void NewTeamBuysItsFirstPlayersFromTheCards()
		{
			// Starts from the login screen, so the user here is a new team rather than the seed
			// user.
			StartGame();
			WaitFor<LoginScreenState>(30f);
			Tap("type LoginScreenBehaviour teamNameInputField Lions");
			Tap("click LoginScreenBehaviour OnCountryToggleClicked 3");
			Tap("click LoginScreenBehaviour OnNextClicked");
			WaitForMenu(60f);
			TapTutorial();

			// A team whose first match is not won yet buys its players among the agents, as the
			// tutorial leads: seven bowlers, then eight batsmen.
			Tap("click GameMenuUIBehaviour OnTransfersButtonClicked");
			WaitFor<TransfersAgentsBehaviour>();
			TapTutorial();
			IUserGameData data = Data;
			// The squad size is taken before any purchase, so the end check counts fifteen new
			// players whatever the team starts with.
			int squadSize = data.UserPlayers.Length;
			BuyTutorialPlayers(7);
			TapTutorial();
			TapTutorial();
			// The second batch of purchases waits until no tutorial popup is left on screen.
			WaitUntil(() => Object.FindObjectOfType<TutorialPopupBehaviour>() == null);
			BuyTutorialPlayers(8);

			// The last step hands them to the cards.
			TapTutorial();
			WaitForView<TutorialScreenCardsBehaviour>();
			Tap("click TutorialScreenCardsBehaviour ShowCards");
			Tap("click TutorialScreenCardsBehaviour ProceedToTraining");
			// The transfers state is gone once the splash state is active, so the data reference
			// taken above is used from here on.
			WaitUntil(() => States.ActiveState is SplashScreenState);

			PlayerInfo[] squad = null;
			data.Team.UpdateUserPlayers(-1, false, players => squad = players);
			WaitUntil(() => squad != null);
			// Seven bowlers plus eight batsmen make fifteen: a squad of 11 would end at 26.
			Assert.Equal(squadSize + 15, squad.Length);
		}

		[Fact]
		public void BidOnALotWinsThePlayerWhenTheLotCloses()
		{
			OpenTransfers("OnAuctionButtonClicked");
			// A tap on the first lot's panel, then the bid button of its info: the bid goes out at
			// the lot's next price, lot_new_bid updates the lot.
			AuctionPlayersPanel panel = null;
			// Waits for the left auction panel to hold a lot that is not empty, so there is a lot
			// to bid on.
			WaitUntil(() => (panel = Object.FindObjectsOfType<AuctionPlayersPanel>().FirstOrDefault(p => p.name == "_leftPanel")) != null
				&& panel.Item != null && !panel.Item.IsEmpty);
			AuctionItem lot = panel.Item;
			// The price is read before the bid, since the test expects the lot's next price to
			// rise once the bid lands.
			int price = lot.NextPrice;
			try
			{
				Tap("click TransfersAuctionBehaviour OnClick _leftPanel");
			}
			catch (TargetInvocationException)
			{
				// The blank scene's bid-history rows have no child row (the engine stand-in's
				// gap): filling the info panel fails after the tapped panel is chosen.
			}
			Tap("click TransfersAuctionBehaviour OnInfoBetClicked");
			// One bet and a higher next price mark the bid as handled; the bet itself must equal
			// the price read before.
			WaitUntil(() => lot.Bets.Length == 1 && lot.NextPrice > price);
			Assert.Equal(price, lot.Bets[0].CurrencyAmount);

			// The lot closes at its time: lot_won shows its share popup, the player is in the team.
			Server.AuctionLotSeconds = 1;
			// The lot_won share popup shows that the lot closed; the squad is then fetched from
			// the server.
			WaitFor<ShareBoxFix>();
			PlayerInfo[] squad = null;
			Data.Team.UpdateUserPlayers(-1, false, players => squad = players);
			WaitUntil(() => squad != null);
			Assert.Contains(squad, p => p.PlayerId == lot.PlayerId);
		}

		[Fact]
		public void FreeAgentsAreBoughtForCoinsAndForBanknotes()
		{
			OpenTransfers("OnAgentsButtonClicked");
			PlayerLoop.RunUntil(() => false, 2f);
			UserBalance balance = Data.UserBalance;
			// Both balances are read before the taps; the test treats Boosters as the banknote
			// balance.
			int coins = balance.Coins, boosters = balance.Boosters;
			int squadSize = Data.UserPlayers.Length;

			// The first batsman costs more banknotes than the user has: the screen's own check.
			Tap("click TransfersAgentsBehaviour OnUiElementClicked 0 0");
			Tap("click TransfersAgentsBehaviour OnFreeAgentButtonClicked true");
			// Field reads the message box's private text component so its text can be polled until
			// the refusal wording appears.
			Text message = Field<Text>(WaitForView<MessageBoxBehaviour>(), "_messageText");
			WaitUntil(() => message.text.Contains("enough money"));
			// A refusal by the screen's own check leaves the banknotes untouched.
			Assert.Equal(boosters, Data.UserBalance.Boosters);

			// Bought for coins: the list is fetched again without him, then his share popup opens.
			var agentsView = Object.FindObjectOfType<TransfersAgentsBehaviour>();
			// The selected agent is read before the coin purchase, since the list is fetched again
			// without him.
			PlayerInfo bought = Field<PlayerInfo>(agentsView, "_selectedItem");
			Tap("click TransfersAgentsBehaviour OnFreeAgentButtonClicked false");
			WaitUntil(() => Data.UserBalance.Coins < coins);
			WaitFor<ShareBoxFix>();
			Assert.DoesNotContain(Field<PlayerInfo[]>(agentsView, "_allPlayers"), p => p.PlayerId == bought.PlayerId);
			// Any exception logged while the list refreshed and the popup opened fails the test,
			// with all of them in its message.
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
			// The first card now holds another agent, since the bought one left the list; this one
			// is bought with banknotes.
			Tap("click TransfersAgentsBehaviour OnUiElementClicked 0 0");
			Tap("click TransfersAgentsBehaviour OnFreeAgentButtonClicked true");
			WaitUntil(() => Data.UserBalance.Boosters < boosters);
			// One coin purchase plus one banknote purchase give two more players.
			Assert.Equal(squadSize + 2, Data.UserPlayers.Length);
		}

		[Fact]
		public void PlayerIsPutUpForAuctionThenSoldToTheAgents()
		{
			OpenTransfers(null);
			Tap("click TransfersRootBehaviour OnToggleClicked true 1");
			PlayerLoop.RunUntil(() => false, 2f);
			// The id is kept rather than the PlayerInfo, since each check looks the player up
			// again in the current squad.
			int playerId = Data.UserPlayers[0].PlayerId;

			Tap("click TransfersSellBehaviour OnUiElementClicked 0 0");
			// The same auction button puts the selected player up and, tapped again, takes him
			// off.
			Tap("click TransfersSellBehaviour OnAuctionButtonClicked");
			WaitUntil(() => Data.UserPlayers.First(p => p.PlayerId == playerId).IsOnAuction);
			Tap("click TransfersSellBehaviour OnAuctionButtonClicked");
			WaitUntil(() => !Data.UserPlayers.First(p => p.PlayerId == playerId).IsOnAuction);

			// Sold to the agents: he leaves the team, the coins rise.
			int coins = Data.UserBalance.Coins;
			Tap("click TransfersSellBehaviour OnFreeAgentButtonClicked");
			WaitUntil(() => Data.UserBalance.Coins > coins);
			Assert.DoesNotContain(Data.UserPlayers, p => p.PlayerId == playerId);
		}
	}

	/// <summary>
	/// The transfer market's and the finances' data calls as the screens make them, against the
	/// game-server stand-in: the rules and refusals the jobs rest on.
	/// </summary>
	public class MarketRuleTests : SeedUserTest
	{
		/// <summary>
		/// Every test starts after one skills call, the same call the offers test makes before
		/// reading the squad.
		/// </summary>
		public MarketRuleTests()
		{
			Call<ServerApiData.AvailableSkills>((ok, failed) => Root.Data.Training.GetAvailableSkills(ok, failed));
		}

		/// <summary>Makes a data call and waits for its reply; fails on an error reply.</summary>
		private T Call<T>(Action<Action<T>, Action<RequestErrorData>> call) where T : class
		{
			T reply = null;
			RequestErrorData error = null;
			call(r => reply = r, e => error = e);
			WaitUntil(() => reply != null || error != null);
			Assert.True(error == null, error == null ? null : error.ErrorMessage);
			return reply;
		}

		/// <summary>Makes a data call that the server must refuse; its message.</summary>
		private string Refused<T>(Action<Action<T>, Action<RequestErrorData>> call) where T : class
		{
			RequestErrorData error = null;
			// A success reply fails the test at once, so the wait only has to watch for the error.
			call(r => Assert.Fail("not refused"), e => error = e);
			WaitUntil(() => error != null);
			return error.ErrorMessage;
		}

		private PlayerInfo[] Squad()
		{
			return Call<PlayerInfo[]>((ok, failed) => Data.Team.UpdateUserPlayers(-1, false, ok, failed));
		}

		private UserBalance Balance()
		{
			return Call<ServerApiData.Balance>((ok, failed) => Data.Statistics.UpdateUserBalance(ok, failed)).UserBalance;
		}

		[Fact]
		public void HighestBidWinsTheLotWhenItCloses()
		{
			JSONNode newBid = null, won = null;
			// Both pushes are subscribed before the lot list is read, so neither can arrive
			// unheard.
			Root.WebSocket.SubscribeProcessor("auction.*", "lot_new_bid", n => newBid = n);
			Root.WebSocket.SubscribeProcessor("auction.*", "lot_won", n => won = n);
			AuctionItem lot = Call<ServerApiData.GetAuctionLots>((ok, failed) => Data.Transfers.GetAuctionLots(ok, failed)).Lots[0];
			int coins = Balance().Coins;

			// The minimum is the lot's next price: with a next price of 120, a bid of 119 is
			// refused with "The bid must be at least 120".
			Assert.Equal("The bid must be at least " + lot.NextPrice,
				Refused<ServerApiData.CreateBid>((ok, failed) => Data.Transfers.CreateBid(lot.AuctionId, lot.NextPrice - 1, ok, failed)));
			// A bid of one coin more than the balance is refused on funds.
			Assert.Equal("Not enough coins",
				Refused<ServerApiData.CreateBid>((ok, failed) => Data.Transfers.CreateBid(lot.AuctionId, coins + 1, ok, failed)));

			Call<ServerApiData.CreateBid>((ok, failed) => Data.Transfers.CreateBid(lot.AuctionId, lot.NextPrice, ok, failed));
			WaitUntil(() => newBid != null);
			// The push carries the lot's bet list; its first bet must carry the amount bid.
			Assert.Equal(lot.NextPrice, newBid["bets"][0]["currencyAmount"].AsInt);

			// The lot closes at its time: the bidder wins the player and pays the bid.
			Server.AuctionLotSeconds = 1;
			WaitUntil(() => won != null);
			// The share popup's title is read from the lot_won push itself.
			Assert.Equal("Lot won", JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(won, "sharePopupInfo").Title);
			Assert.Contains(Squad(), p => p.PlayerId == lot.PlayerId);
			// The winner pays the bid: a balance of 1000 and a bid of 120 would leave 880.
			Assert.Equal(coins - lot.NextPrice, Balance().Coins);
			Assert.DoesNotContain(Call<ServerApiData.GetAuctionLots>((ok, failed) => Data.Transfers.GetAuctionLots(ok, failed)).Lots,
				l => l.AuctionId == lot.AuctionId);
		}

		[Fact]
		public void PlayerPutUpForAuctionIsOnItUntilTheLotIsCancelled()
		{
			PlayerInfo player = Squad()[0];
			// Putting the player up for auction shows on him in the squad read afterwards.
			Call<ServerApiData.SellPlayerToAuction>((ok, failed) => Data.Transfers.SellPlayerToAuction(player.PlayerId, ok, failed));
			PlayerInfo onAuction = Squad().First(p => p.PlayerId == player.PlayerId);
			Assert.True(onAuction.IsOnAuction);

			// Neither a second lot, a bid on one's own lot, nor a sale to the agents while it is on.
			Assert.Equal("The player is already on auction",
				Refused<ServerApiData.SellPlayerToAuction>((ok, failed) => Data.Transfers.SellPlayerToAuction(player.PlayerId, ok, failed)));
			Assert.Equal("You cannot bid on your own lot",
				Refused<ServerApiData.CreateBid>((ok, failed) => Data.Transfers.CreateBid(onAuction.AuctionLotId, 100000, ok, failed)));
			Assert.Equal("The player is on auction",
				Refused<ServerApiData.SellFreeAgent>((ok, failed) => Data.Transfers.SellFreeAgent(player.PlayerId, ok, failed)));

			// The first listed lot is expected to be another seller's, so cancelling it is
			// refused.
			AuctionItem other = Call<ServerApiData.GetAuctionLots>((ok, failed) => Data.Transfers.GetAuctionLots(ok, failed)).Lots[0];
			Assert.Equal("Not your lot", Refused<ServerApiData.CancelLot>((ok, failed) => Data.Transfers.CancelLot(other.AuctionId, ok, failed)));
			// Cancelling by the squad's own AuctionLotId takes the player off auction.
			Call<ServerApiData.CancelLot>((ok, failed) => Data.Transfers.CancelLot(onAuction.AuctionLotId, ok, failed));
			Assert.False(Squad().First(p => p.PlayerId == player.PlayerId).IsOnAuction);
		}

		[Fact]
		public void FreeAgentsAreBoughtWithEitherCurrencyAndSoldBack()
		{
			PlayerInfo[] agents = Call<ServerApiData.GetFreeAgents>((ok, failed) => Data.Transfers.GetFreeAgents(ok, failed)).Agents;
			UserBalance before = Balance();
			int coins = before.Coins, boosters = before.Boosters;
			// First throws unless some agent costs more banknotes than the user has; that agent is
			// set apart for the refusal below.
			PlayerInfo dear = agents.First(a => a.TransfersPriceHard > boosters);
			agents = agents.Where(a => a != dear).ToArray();

			// agents[0] is bought with coins, agents[1] with banknotes.
			ServerApiData.BuyFreeAgent bought = Call<ServerApiData.BuyFreeAgent>((ok, failed) => Data.Transfers.BuyFreeAgent(agents[0].PlayerId, false, ok, failed));
			Assert.Contains(agents[0].LastName, bought.SharePopupInfo.Description);
			Call<ServerApiData.BuyFreeAgent>((ok, failed) => Data.Transfers.BuyFreeAgent(agents[1].PlayerId, true, ok, failed));
			UserBalance after = Balance();
			// Each balance drops by its agent's price in that currency alone.
			Assert.Equal(coins - agents[0].TransfersPriceSoft, after.Coins);
			Assert.Equal(boosters - agents[1].TransfersPriceHard, after.Boosters);
			Assert.Equal(2, Squad().Count(p => p.PlayerId == agents[0].PlayerId || p.PlayerId == agents[1].PlayerId));

			// An agent dearer than the banknotes left is refused.
			Assert.Equal("Not enough banknotes", Refused<ServerApiData.BuyFreeAgent>((ok, failed) => Data.Transfers.BuyFreeAgent(dear.PlayerId, true, ok, failed)));

			// Selling back refunds the coin price paid: 1000 coins and a 300-coin agent go to 700,
			// then back to 1000.
			Call<ServerApiData.SellFreeAgent>((ok, failed) => Data.Transfers.SellFreeAgent(agents[0].PlayerId, ok, failed));
			Assert.Equal(after.Coins + agents[0].TransfersPriceSoft, Balance().Coins);
			Assert.DoesNotContain(Squad(), p => p.PlayerId == agents[0].PlayerId);
		}

		[Fact]
		public void ContractsAreSignedOrDeclinedAndTheMarksFollow()
		{
			JSONNode marks = null;
			Root.WebSocket.SubscribeProcessor("notifications.*", "update_mark_counters", n => marks = n);
			// The marks push is subscribed first, since the signing below is expected to send it.
			FinanceContractItem[] contracts = Call<ServerApiData.GetContracts>((ok, failed) => Data.UserFinance.GetFinanceContracts(ok, failed)).Contracts;
			Assert.Equal(3, contracts.Length);
			// First throws unless one of the three contracts is locked.
			FinanceContractItem locked = contracts.First(c => c.IsLocked);
			Assert.Equal("The stadium's level is too low for this contract",
				Refused<ServerApiData.ConfirmContract>((ok, failed) => Data.UserFinance.ConfirmContract(locked.Id, ok, failed)));

			Call<ServerApiData.ConfirmContract>((ok, failed) => Data.UserFinance.ConfirmContract(contracts[0].Id, ok, failed));
			// The confirmed contract's share popup is kept on the finance controller.
			Assert.Equal("New sponsor", Data.UserFinance.ConfirmedContractSharePopupInfo.Title);
			WaitUntil(() => marks != null);
			// One signed contract shows as a finance mark of 1.
			Assert.Equal(1, marks["finance"].AsInt);

			Call<ServerApiData.DeclineContract>((ok, failed) => Data.UserFinance.DeclineContract(contracts[1].Id, ok, failed));
			Assert.Equal("The contract is not offered",
				Refused<ServerApiData.DeclineContract>((ok, failed) => Data.UserFinance.DeclineContract(contracts[0].Id, ok, failed)));
			// After one signing and one decline the list holds two contracts, signed then
			// unsigned.
			contracts = Call<ServerApiData.GetContracts>((ok, failed) => Data.UserFinance.GetFinanceContracts(ok, failed)).Contracts;
			Assert.Equal(new[] { true, false }, contracts.Select(c => c.IsSigned));
			// A fresh counters request reports the finance mark back at zero once the contracts
			// have been read again.
			Assert.Equal(0, Call<ServerApiData.UpdateMarkCounters>((ok, failed) => Data.User.UpdateMarkCounters(ok, failed)).MarkCountersInfo.FinanceCounter);
		}

		[Fact]
		public void SalaryAndTicketPriceChangeWithinTheirLimits()
		{
			PlayerInfo player = Squad()[0];
			// 555 is accepted and 0 refused: the salary must be above zero.
			Call<ServerApiData.ChangePlayerSalary>((ok, failed) => Data.UserFinance.ChangePlayerSalary(player.PlayerId, 555, ok, failed));
			Assert.Equal("The salary must be above 0",
				Refused<ServerApiData.ChangePlayerSalary>((ok, failed) => Data.UserFinance.ChangePlayerSalary(player.PlayerId, 0, ok, failed)));
			player.IsUpdateRequired = true;
			Assert.Equal(555, Call<ServerApiData.GetFinancePlayerInfo>((ok, failed) => Data.UserFinance.GetFinancePlayerInfo(player.PlayerId, ok, failed)).FinancePlayerInfo.Salary);

			FinanceStadiumData stadium = Call<ServerApiData.GetFinanceStadiumInfo>((ok, failed) => Data.UserFinance.GetStadiumInfo(-1, ok, failed)).StadiumData;
			// One above the maximum is refused with a message naming both limits.
			Assert.Equal("The ticket price must be between " + stadium.MinTicketPrice + " and " + stadium.MaxTicketPrice,
				Refused<ServerApiData.ChangeTicketPrice>((ok, failed) => Data.UserFinance.ChangeStadiumTicketPrice(stadium.MaxTicketPrice + 1, ok, failed)));
			// The minimum itself is accepted, so that end of the range is inclusive.
			Call<ServerApiData.ChangeTicketPrice>((ok, failed) => Data.UserFinance.ChangeStadiumTicketPrice(stadium.MinTicketPrice, ok, failed));
			// The controller's own stadium data is awaited, then must show the minimum price.
			WaitUntil(() => Data.FinanceStadiumData != null);
			Assert.Equal(stadium.MinTicketPrice, Data.FinanceStadiumData.TicketPrice);
		}
	}
}
