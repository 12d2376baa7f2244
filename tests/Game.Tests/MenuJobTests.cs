using System.Collections.Generic;
using System.Linq;
using CricketManager.Game;
using Facebook.Unity;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The jobs reached from the game menu (daily bonus and quests, shop, mail, friends), the game
	/// started as the player starts it for the seed user and driven by the Player's typed lines,
	/// against the game-server stand-in.
	/// </summary>
	public class MenuJobTests : MenuTest
	{
		private readonly List<string> _frames = new List<string>();
		private readonly List<string> _log = new List<string>();

		public MenuJobTests()
		{
			Server.Log = line => { lock (_frames) _frames.Add(line); };
			Application.logMessageReceived += OnLog;
			StartAtGameMenu();
		}

		public override void Dispose()
		{
			Application.logMessageReceived -= OnLog;
			FB.StandInReset();
			UnityPurchasing.StandInReset();
			Advertisement.StandInReset();
			base.Dispose();
		}

		private IUserGameData Data
		{
			get { return UnityDependencyResolver.Resolve<IUserGameData>(Object.FindObjectOfType<UnityAppStateManager>().gameObject); }
		}

		private void OnLog(string condition, string stackTrace, LogType type)
		{
			lock (_log) _log.Add(condition + (type == LogType.Exception ? stackTrace : ""));
		}

		private bool Sent(string url, int times = 1)
		{
			lock (_frames) return _frames.Count(f => f.StartsWith("#") && f.Contains("\"url\":\"" + url + "\"")) >= times;
		}

		private bool Logged(string text)
		{
			lock (_log) return _log.Any(l => l.Contains(text));
		}

		/// <summary>Typed lines, one after another, each after the frames its taps start.</summary>
		private void Type(params string[] lines)
		{
			foreach (string line in lines)
			{
				Tap(line);
				RunFrames(3);
			}
		}

		[Fact]
		public void DailyBonusOpensByItselfAndIsCollectedOnce()
		{
			WaitUntil(() => Data.User.IsBonusWarningShown && Data.User.DailyBonusesInfo != null);
			DailyBonusItem today = Data.User.DailyBonusesInfo.DailyBonusItems[0];
			int coins = Data.UserBalance.Coins;

			// The balance shown before holds neither the day's log-in bonus nor this one.
			Type("click DailyBonusItemPanel OnBonusClicked");
			WaitUntil(() => today.IsCollected && Data.UserBalance.Coins >= coins + today.BonusAmount);
			coins = Data.UserBalance.Coins;

			Type("click DailyBonusItemPanel OnBonusClicked");
			WaitUntil(() => Logged("Text='The daily bonus is already collected today'"));
			Assert.Equal(coins, Data.UserBalance.Coins);
		}

		[Fact]
		public void DailyQuestRewardsAndTheInvitesProgressEvent()
		{
			FB.StandInSetAccount("fb-1", "fb-token-1", true);
			Type("click GameMenuUIBehaviour OnDailyQuestButtonClicked");
			WaitUntil(() => Data.User.DailyQuestInfo != null);
			DailyQuestInfo quests = Data.User.DailyQuestInfo;
			Assert.Equal(new[] { true, true, true, false }, quests.DailyQuests.Select(q => q.CanCollectReward));

			// The finished quests' rewards; the main one is not ready while the invite quest is open.
			Type("click DailyQuestItemPanel#1 OnButtonClicked", "click DailyQuestItemPanel#2 OnButtonClicked", "click DailyQuestItemPanel#3 OnButtonClicked");
			WaitUntil(() => quests.DailyQuests.Take(3).All(q => q.IsCollected));
			Type("click DailyQuestInfoPanel OnTakeMainRewardClicked");
			WaitUntil(() => Logged("Text='The main quest cannot be collected'"));

			// Inviting the Facebook friends who do not play moves the invite quest on.
			Type("click GameMenuUIBehaviour OnDailyQuestButtonClicked", "click GameMenuUIBehaviour OnFriendsButtonClicked");
			WaitUntil(() => Logged("LogScreen: Friend_list_screen"));
			Type("click FriendsListBehaviour OnBottomInviteClicked");
			WaitUntil(() => Logged("LogScreen: Friend_invite_window"));
			Type("click FriendsListBehaviour OnSendButtonClicked");
			WaitUntil(() => Data.User.DailyQuestInfo != quests && Data.User.DailyQuestInfo.DailyQuests[3].CanCollectReward);

			Type("click FriendsRootBehaviour OnBackButtonClicked");
			WaitUntil(() => States.ActiveState is GameMenuState && Object.FindObjectOfType<GameMenuUIState>() != null, 30f);
			int coins = Data.UserBalance.Coins;
			Type("click GameMenuUIBehaviour OnDailyQuestButtonClicked", "click DailyQuestItemPanel#4 OnButtonClicked");
			WaitUntil(() => Data.User.DailyQuestInfo.DailyQuests[3].IsCollected);
			Type("click DailyQuestInfoPanel OnTakeMainRewardClicked");
			WaitUntil(() => Data.User.DailyQuestInfo.IsCollected && Data.UserBalance.Coins == coins + 300);
		}

		/// <summary>The shop from the money panel's "+", its three lists loaded.</summary>
		private ShopState OpenShop(string section)
		{
			Type("click GameMenuUIBehaviour OnAddCurrencyClicked " + section);
			WaitUntil(() => States.ActiveState is ShopState && Object.FindObjectOfType<ShopBehaviour>() != null
				&& Data.SoftCurrencyItems != null && Data.HardCurrencyItems != null && Data.BoosterItems != null, 30f);
			RunFrames(20);
			return (ShopState)States.ActiveState;
		}

		/// <summary>A tap on a button the code wired itself (as "press" does), found by its owner.</summary>
		private void Tap(UnityEngine.UI.Button button)
		{
			button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			RunFrames(3);
		}

		[Fact]
		public void ShopSellsBoostersAndItsUnpaidAndAdOffersGiveNothing()
		{
			OpenShop("SoftCurrency");
			Assert.Equal(new[] { 3, 3, 4 }, new[] { Data.SoftCurrencyItems.Length, Data.HardCurrencyItems.Length, Data.BoosterItems.Length });

			// The billing stand-in answers unpaid: the code's own failure, nothing sent or credited.
			Type("press _buyButton");
			WaitUntil(() => Logged("Text='Purchase not completed'"));
			// No ad is ready: the commercial started is not shown and the code says so.
			Type("click ShopBehaviour OnGetFreeClicked");
			WaitUntil(() => Logged("Advertisement is not ready"));
			Assert.True(Sent("start-commercial"));

			int banknotes = Data.UserBalance.Boosters;
			Type("click ShopBehaviour OnToggleClicked True 2");
			WaitUntil(() => Object.FindObjectsOfType<ShopBoosterSlot>().Any(b => b.BoosterData != null));
			Tap(Object.FindObjectsOfType<ShopBoosterSlot>().First(b => b.BoosterData != null && b.BoosterData.BoosterId == 1).BuyButton);
			WaitUntil(() => Data.BoosterItems[0].IsBought && Data.UserBalance.Boosters == banknotes - Data.BoosterItems[0].Price);

			Type("click ShopBehaviour OnBackButtonClicked");
			WaitUntil(() => States.ActiveState is GameMenuState, 30f);
			Assert.False(Sent("buy-currency") || Sent("reward-commercial"));
		}

		[Fact]
		public void PaidCurrencyIsCreditedAndConfirmedADeclinedOneIsNot()
		{
			// A test's own call gives the billing stand-in a store that declines, then one that pays.
			UnityPurchasing.StandInBillingAvailable = true;
			ShopState shop = OpenShop("SoftCurrency");
			Type("press _buyButton");
			WaitUntil(() => Logged("Text='Purchase not completed'"));
			Assert.False(Sent("buy-currency"));

			UnityPurchasing.StandInPurchasesSucceed = true;
			int coins = Data.UserBalance.Coins;
			Type("press _buyButton");
			WaitUntil(() => Sent("buy-currency") && Data.UserBalance.Coins > coins);
			object controller = typeof(ShopState).GetField("_inAppPurchaseController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shop);
			var store = (IStoreController)typeof(InAppPurchaseController).GetField("_storeController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(controller);
			Product product = store.products.WithID(Data.SoftCurrencyItems[0].ProductId);
			WaitUntil(() => !product.hasReceipt);
		}

		[Fact]
		public void ReadyAdIsShownButItsClaimStopsWithoutAKey()
		{
			// A test's own call makes an ad ready: the shop shows it when the free coins are asked for.
			Advertisement.StandInSetReady(true);
			OpenShop("SoftCurrency");
			int coins = Data.UserBalance.Coins;
			Type("click ShopBehaviour OnGetFreeClicked");
			WaitUntil(() => Logged("[SHOP] OnVideoPlayed: rsaCrypto == null"));
			RunFrames(20);
			Assert.True(Sent("start-commercial"));
			Assert.False(Sent("reward-commercial"));
			Assert.Equal(coins, Data.UserBalance.Coins);
		}

		private List<LetterData> Letters(ELetterCategory category)
		{
			return Data.Mail.MailSectionInfos[category].Messages;
		}

		[Fact]
		public void MailLetterReadDeletedAndLinkedToTheHospital()
		{
			Type("click GameMenuUIBehaviour OnMailButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<MailTeamBehaviour>() != null && Letters(ELetterCategory.Team) != null, 30f);
			RunFrames(20);
			Assert.Equal(10, Letters(ELetterCategory.Team).Count);

			// Read the first letter, delete the second.
			Type("click MailTeamBehaviour OnUiElementClicked 0 0", "click MailTeamBehaviour OnDelete 1");
			WaitUntil(() => Sent("set-message-read") && Sent("delete-message"));
			Assert.True(Letters(ELetterCategory.Team)[0].IsRead);
			Assert.Equal(9, Letters(ELetterCategory.Team).Count);

			// The hospital letter leads to the hospital's insurance beds.
			int hospital = Letters(ELetterCategory.Team).FindIndex(l => l.ContentType == ELetterContentType.HOSPITAL_READY);
			Type("click MailTeamBehaviour OnInitUiElementContent " + hospital, "press _buttonElement(Clone)");
			WaitUntil(() => Object.FindObjectOfType<HospitalSlotsState>() != null, 30f);
			Assert.Contains(EHealingType.Insurance, Object.FindObjectOfType<HospitalSlotsState>().StateArguments.OfType<EHealingType>());
		}

		[Fact]
		public void MailGiftAcceptedOfferAndClear()
		{
			Type("click GameMenuUIBehaviour OnMailButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<MailTeamBehaviour>() != null && Letters(ELetterCategory.Team) != null, 30f);
			RunFrames(20);

			// The news tab's promo letter gives its gift once.
			Type("click MailRootBehaviour OnToggleClicked True 1");
			WaitUntil(() => Object.FindObjectOfType<MailNewsBehaviour>() != null && Letters(ELetterCategory.News) != null, 30f);
			RunFrames(40);
			int coins = Data.UserBalance.Coins;
			int banknotes = Data.UserBalance.Boosters;
			Type("click MailNewsBehaviour OnInitUiElementContent 0", "click MailNewsBehaviour OnTakeGiftClicked");
			WaitUntil(() => Data.UserBalance.Coins >= coins + 1000 && Data.UserBalance.Boosters == banknotes + 5);
			Type("click MailNewsBehaviour OnTakeGiftClicked");
			WaitUntil(() => Logged("The gift can no longer be taken"));

			// The contacts tab: the friend's offer of a player, accepted at its price.
			Type("click MailRootBehaviour OnToggleClicked True 2");
			WaitUntil(() => Object.FindObjectOfType<MailContactsBehaviour>() != null && Letters(ELetterCategory.Offers) != null && Data.Friends != null, 30f);
			RunFrames(40);
			var offer = (MailContactsItem)Letters(ELetterCategory.Offers)[0].ContentParams[ELetterParamType.ItemData];
			Type("click MailContactsBehaviour OnInitUiElementContent 0", "click MailContactsBehaviour OnProposalClicked");
			WaitUntil(() => Sent("send-offer-response") && Data.UserPlayers != null && Data.UserPlayers.Any(p => p.PlayerId == offer.PlayerId));
			// Its share popup shows the reply's title.
			ShareBoxFix box = WaitFor<ShareBoxFix>();
			WaitUntil(() => box.GetComponentsInChildren<Text>().Any(t => t.name == "TitleText" && t.text == "Transfer"));
			Tap("press Close button");

			// Clear all empties the open tab's category.
			Type("click MailRootBehaviour OnClearAllMailClicked");
			WaitUntil(() => Sent("clear-messages") && Letters(ELetterCategory.Offers) == null);
		}

		/// <summary>The proposal's price raised while its "+" is held, in steps of 10 each quarter second.</summary>
		private void HoldPricePlus(float seconds)
		{
			Type("click MailContactsBehaviour OnProposalPriceDown True");
			PlayerLoop.RunUntil(() => false, seconds);
			Type("click MailContactsBehaviour OnProposalPriceUp");
		}

		private IEnumerable<MailContactsItem> Offers()
		{
			return Letters(ELetterCategory.Offers).Select(l => (MailContactsItem)l.ContentParams[ELetterParamType.ItemData]);
		}

		[Fact]
		public void OffersToAFriendGoOutFromTheMailContacts()
		{
			// The tab is tapped once the first tab has opened with its letters (a tap while it opens is dropped).
			Type("click GameMenuUIBehaviour OnMailButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<MailTeamBehaviour>() != null && Letters(ELetterCategory.Team) != null, 30f);
			PlayerLoop.RunUntil(() => false, 2f);
			Type("click MailRootBehaviour OnToggleClicked True 2");
			WaitUntil(() => Object.FindObjectOfType<MailContactsBehaviour>() != null && Data.Friends != null, 30f);
			RunFrames(40);
			Type("click MailContactsBehaviour OnFilterToggleClicked 1");
			PlayerLoop.RunUntil(() => false, 2f);
			int[] known = Offers().Select(o => o.OfferId).ToArray();
			System.Func<ELetterType, MailContactsItem> sent = type => Offers().FirstOrDefault(o => o.LetterType == type && !known.Contains(o.OfferId));

			// A friend's buy button lists his players; one is chosen. At the price of 0 the server refuses.
			Type("click MailContactsBehaviour OnBuyButtonClicked _buyButton");
			WaitUntil(() => Data.Friends[0].Players != null && Object.FindObjectsOfType<Button>().Any(b => b.name == "_referencePlayer(Clone)"));
			PlayerLoop.RunUntil(() => false, 1f);
			Type("press _referencePlayer(Clone)");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("click MailContactsBehaviour OnProposalClicked");
			WaitUntil(() => Logged("The price must be above zero"));

			// With the price raised, the offer goes out and shows among the letters.
			HoldPricePlus(0.6f);
			Type("click MailContactsBehaviour OnProposalClicked");
			WaitUntil(() => Sent("send-transfer-buy-offer", 2) && sent(ELetterType.Buy) != null, 30f);
			Assert.Equal(Data.Friends[0].Players[0].PlayerId, sent(ELetterType.Buy).PlayerId);
			Assert.True(sent(ELetterType.Buy).Price > 0);

			// The sell button lists the user's own players: one is offered to the friend.
			PlayerLoop.RunUntil(() => false, 2f);
			Type("click MailContactsBehaviour OnSellButtonClicked _sellButton");
			PlayerLoop.RunUntil(() => false, 1f);
			Type("press _referencePlayer(Clone)");
			PlayerLoop.RunUntil(() => false, 1f);
			HoldPricePlus(0.6f);
			Type("click MailContactsBehaviour OnProposalClicked");
			WaitUntil(() => sent(ELetterType.Sale) != null, 30f);
			Assert.Contains(Data.UserPlayers, p => p.PlayerId == sent(ELetterType.Sale).PlayerId);
			Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
		}

		[Fact]
		public void FriendsNeedFacebookAndOpenAFriendsInformation()
		{
			// Signed out: the code's own branch, the invite asks for a log-in that the stand-in cancels.
			Type("click GameMenuUIBehaviour OnFriendsButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<FriendsListBehaviour>() != null && Logged("LogScreen: Friend_list_screen"), 30f);
			Type("click FriendsListBehaviour OnGreenInviteClicked");
			WaitUntil(() => Logged("Facebook login failed"));
			Assert.False(Sent("get-facebook-friends"));

			// A test's own call signs an account in: the log-in goes through and the friends come.
			FB.StandInSetAccount("fb-1", "fb-token-1", false);
			Type("click FriendsListBehaviour OnGreenInviteClicked");
			System.Reflection.FieldInfo list = typeof(FriendsListBehaviour).GetField("_friendsInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			WaitUntil(() => Sent("get-facebook-friends") && ((FriendInfo[])list.GetValue(Object.FindObjectOfType<FriendsListBehaviour>())).Length == 1);
			RunFrames(20);

			// The one friend who plays opens his information, his team's players included.
			Type("click FriendsListBehaviour OnUiElementClicked 0 0");
			WaitUntil(() => States.ActiveState is InformationRootState, 30f);
			WaitUntil(() => { lock (_frames) return _frames.Any(f => f.Contains("\"url\":\"get-user-info\"") && f.Contains("\"userId\":\"2\"")); });
		}

		[Fact]
		public void FeedbackIsSentThenCoolsDown()
		{
			Type("click GameMenuUIBehaviour OnSettingsButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<SettingsBehaviour>() != null && Object.FindObjectOfType<SettingsState>() != null, 30f);
			RunFrames(20);
			Type("click SettingsBehaviour OnFeedbackButtonClick", "type SettingsBehaviour _feedbackText Great game", "click SettingsBehaviour OnSendFeedbackClicked");
			var settings = UnityDependencyResolver.Resolve<IUserSettings>(Object.FindObjectOfType<UnityAppStateManager>().gameObject);
			string nextFeedbackTime;
			WaitUntil(() => settings.GetValue("nextFeedbackTime", out nextFeedbackTime));
			RunFrames(20);

			// The code's cool-down: a second feedback is refused on the client, nothing is sent.
			Type("click SettingsBehaviour OnFeedbackButtonClick");
			var lockText = (UnityEngine.UI.Text)typeof(SettingsBehaviour).GetField("_feedbackLockText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.GetValue(Object.FindObjectOfType<SettingsBehaviour>());
			Assert.StartsWith("You can't Send the Feedback message", lockText.text);
			Assert.False(Sent("send-feedback", 2));
		}

		[Fact]
		public void MatchReportLetterOpensTheMatchStatistics()
		{
			// A friendly against a bot, played out by the server while the menu is up.
			Server.MatchStepDelayMs = 0;
			Server.MatchTimerSeconds = 1;
			var socket = UnityDependencyResolver.Resolve<Cricket.Messaging.IWebSocketRequests>(Object.FindObjectOfType<UnityAppStateManager>().gameObject);
			// The menu stays up: the toss screen that the bot's acceptance opens is not wanted here.
			socket.UnsubscribeProcessor(socket[Cricket.Messaging.EWebSocketEventType.OnMessage], "match_friendly_invite_accepted");
			socket.SendMatchInvite(101);
			WaitUntil(() => Data.Match.CurrentMatchData != null && Data.Match.CurrentMatchData.IsMatchFinished, 60f);
			int matchId = Data.Match.CurrentMatchData.MatchId;

			Type("click GameMenuUIBehaviour OnMailButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<MailTeamBehaviour>() != null && Letters(ELetterCategory.Team) != null, 30f);
			RunFrames(20);
			Assert.Equal(ELetterContentType.MATCH_RESULT, Letters(ELetterCategory.Team)[0].ContentType);
			Type("click MailTeamBehaviour OnInitUiElementContent 0", "press _buttonElement(Clone)");
			WaitUntil(() => States.ActiveState is GameStatisticsRootState, 30f);
			lock (_frames) Assert.Contains(_frames, f => f.Contains("\"url\":\"get-match-statistics\"") && f.Contains("\"matchId\":\"" + matchId + "\""));
		}

		[Fact]
		public void MailTeamTabFiltersLoadFinanceAndStadiumLetters()
		{
			Type("click GameMenuUIBehaviour OnMailButtonClicked");
			WaitUntil(() => Object.FindObjectOfType<MailTeamBehaviour>() != null && Letters(ELetterCategory.Team) != null, 30f);
			RunFrames(20);
			Type("click MailTeamBehaviour OnFilterToggleClicked 1");
			WaitUntil(() => Letters(ELetterCategory.Finance) != null && Letters(ELetterCategory.Finance).Count == 2);
			Type("click MailTeamBehaviour OnFilterToggleClicked 2");
			WaitUntil(() => Letters(ELetterCategory.Stadium) != null && Letters(ELetterCategory.Stadium).Count == 1);
		}
	}
}
