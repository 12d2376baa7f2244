using System.Collections.Generic;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The daily bonus and quests, the shop, the mail and the friends of the signed-in seed user
	/// (user 1, friend of user 2), through the data layer as the game joins it, against the
	/// game-server stand-in.
	/// </summary>
	public class ShopMailJobTests : ServerTest
	{
		private readonly List<string> _frames = new List<string>();
		private readonly DataAppRoot _root;

		public ShopMailJobTests()
		{
			Server.Log = line => { lock (_frames) _frames.Add(line); };
			_root = new GameObject("AppRoot").AddComponent<DataAppRoot>();
			WaitUntil(() => _root.Activated);
			ServerApiData.AuthByDevice login = null;
			_root.Data.Authentication.AuthByDevice("registered-device", r => login = r);
			WaitUntil(() => login != null);
		}

		private IUserGameData Data { get { return _root.Data; } }

		private T Call<T>(System.Action<System.Action<T>, System.Action<RequestErrorData>> call) where T : class
		{
			T result = null;
			RequestErrorData error = null;
			call(r => result = r, e => error = e);
			WaitUntil(() => result != null || error != null);
			Assert.True(error == null, error == null ? string.Empty : error.ErrorMessage);
			return result;
		}

		private RequestErrorData Refused<T>(System.Action<System.Action<T>, System.Action<RequestErrorData>> call) where T : class
		{
			T result = null;
			RequestErrorData error = null;
			call(r => result = r, e => error = e);
			WaitUntil(() => result != null || error != null);
			Assert.Null(result);
			return error;
		}

		[Fact]
		public void Smoke()
		{
			var bonuses = Call<ServerApiData.GetDailyBonusesInfo>((ok, err) => Data.User.GetDailyBonusesInfo(ok, err));
			Assert.False(bonuses.DailyBonuses.IsCollectedToday);
			Call<ServerApiData.CollectDailyBonus>((ok, err) => Data.User.CollectDailyBonus(ok, err));
			Assert.Equal("The daily bonus is already collected today",
				Refused<ServerApiData.CollectDailyBonus>((ok, err) => Data.User.CollectDailyBonus(ok, err)).ErrorMessage);

			var page = Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.COMMON }, 1, 10, false, ok, err));
			Assert.Equal(10, page.Letters.Length);
			Assert.Equal(2, page.MetaInfo.PageCount);
			Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.COMMON }, 2, 10, true, ok, err));
			Assert.Equal(12, Data.Mail.MailSectionInfos[ELetterCategory.Team].Messages.Count);

			var all = Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.Offers, ELetterCategory.Finance, ELetterCategory.Stadium, ELetterCategory.News }, 1, 50, false, ok, err));
			Assert.Equal(6, all.Letters.Length);

			var friends = Call<ServerApiData.GetFriendsList>((ok, err) => Data.UpdateFriendsList(ok, err));
			Assert.Single(friends.Friends);
			Facebook.Unity.FB.StandInSetAccount("fb-1", "fb-token-1", true);
			var fb = Call<ServerApiData.GetFacebookFriends>((ok, err) => Data.User.GetFacebookFriends("fb-token-1", ok, err));
			Assert.Equal(3, fb.Friends.Length);
			Call<ServerApiData.SendFriendIds>((ok, err) => Data.SendFriendIds(new[] { "fb-3" }, ok, err));
			var quests = Call<ServerApiData.GetDailyQuestInfo>((ok, err) => Data.User.GetDailyQuestInfo(ok, err));
			Assert.True(quests.QuestsInfo.DailyQuests[3].CanCollectReward);

			var offers = Call<ServerApiData.GetTransferOffers>((ok, err) => Data.Mail.GetTransferOffers(ok, err));
			Assert.Single(offers.Offers);
			Call<ServerApiData.SendOfferResponse>((ok, err) => Data.Mail.SendOfferResponse(offers.Offers[0].OfferId, ETransfersOfferStatus.Accepted, ok, err));
			Call<ServerApiData.BuyBooster>((ok, err) => Data.Shop.BuyBooster(1, ok, err));
			Call<ServerApiData.StartCommercial>((ok, err) => Data.Shop.CommercialStart(ok, err));
			Call<ServerApiData.ReceiveGift>((ok, err) => Data.Shop.ReceiveGiftByPromo(1, ok, err));
			Call<ServerApiData.SendFeedback>((ok, err) => Data.Mail.SendFeedback("hello", ok, err));
			Call<ServerApiData.ClearMessages>((ok, err) => Data.Mail.ClearMessages(ELetterCategory.News, ok, err));
			Assert.Empty(Errors);
		}
	}
}
