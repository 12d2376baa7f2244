/*
 * Checks the mail, shop and friend-offer rules through the signed-in data layer against the
 * in-process server. Each test makes a data call with a pair of success and error callbacks, then
 * runs frames through WaitUntil until one of them fires. Call demands the success reply and
 * Refused demands the error, so a test reads as a series of expected replies and refusal messages.
 * What one call leaves behind, such as the mail sections, a credited receipt or an answered offer,
 * is what the next call in the same test is checked against.
 */
using System.Collections.Generic;
using System.Linq;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The rules under the shop, mail and friends jobs for the signed-in seed user (user 1, friend
	/// of user 2), through the data layer as the game joins it, against the game-server stand-in.
	/// </summary>
	public class ShopMailJobTests : SeedUserTest
	{
		/// <summary>
		/// Hands the call a success and an error callback, runs frames until either fires, and
		/// fails the test with the server's message on an error, so the result returned is never
		/// null.
		/// </summary>
		private T Call<T>(System.Action<System.Action<T>, System.Action<RequestErrorData>> call) where T : class
		{
			T result = null;
			RequestErrorData error = null;
			call(r => result = r, e => error = e);
			WaitUntil(() => result != null || error != null);
			Assert.True(error == null, error == null ? string.Empty : error.ErrorMessage);
			return result;
		}

		/// <summary>
		/// The mirror of Call: the wait ends on either callback, but a success reply fails the
		/// test, so the error returned is the one that ended the wait.
		/// </summary>
		private RequestErrorData Refused<T>(System.Action<System.Action<T>, System.Action<RequestErrorData>> call) where T : class
		{
			T result = null;
			RequestErrorData error = null;
			call(r => result = r, e => error = e);
			WaitUntil(() => result != null || error != null);
			Assert.Null(result);
			return error;
		}

		/// <summary>
		/// Reads the coins from a balance reply through Call, so each use is one server round trip.
		/// </summary>
		private int Coins()
		{
			return Call<ServerApiData.Balance>((ok, err) => Data.Statistics.UpdateUserBalance(ok, err)).UserBalance.Coins;
		}

		[Fact]
		public void LettersComePageByPageIntoTheirCategory()
		{
			// Twelve COMMON letters at ten a page give two pages: this first page holds ten, page
			// two the remaining two.
			ServerApiData.GetMailMessages page = Call<ServerApiData.GetMailMessages>(
				(ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.COMMON }, 1, 10, false, ok, err));
			Assert.Equal(10, page.Letters.Length);
			Assert.Equal(12, page.MetaInfo.TotalCount);
			Assert.Equal(2, page.MetaInfo.PageCount);
			Assert.Equal(ELetterContentType.READY_TO_TRAIN, page.Letters[0].ContentType);

			// The next page is appended to the category; another category's page leaves it alone.
			Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.COMMON }, 2, 10, true, ok, err));
			Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.FINANCE }, 1, 10, true, ok, err));
			List<LetterData> team = Data.Mail.MailSectionInfos[ELetterCategory.Team].Messages;
			// Page one's ten plus page two's two make the twelve letters read back from the Team
			// section, and the distinct-id count shows page two added no repeats.
			Assert.Equal(12, team.Count);
			Assert.Equal(12, new HashSet<int>(team.ConvertAll(l => l.MessageId)).Count);
			Assert.Equal(2, Data.Mail.MailSectionInfos[ELetterCategory.Finance].Messages.Count);
			// No request named News, so that section's list is still null rather than empty.
			Assert.Null(Data.Mail.MailSectionInfos[ELetterCategory.News].Messages);

			// Two categories asked for before the first answer (quick tab switches): each answer is
			// sorted into the categories of its own request.
			ServerApiData.GetMailMessages common = null, finance = null;
			// Both requests go out before the wait, with no error callback, so their answers may
			// return in either order.
			Data.Mail.GetMailMessages(new[] { ELetterCategory.COMMON }, 1, 10, false, r => common = r);
			Data.Mail.GetMailMessages(new[] { ELetterCategory.FINANCE }, 1, 10, true, r => finance = r);
			WaitUntil(() => common != null && finance != null);
			// The test expects Team to hold page one's ten letters again after this false-flagged
			// request, and Finance its two, whatever the order of the replies.
			Assert.Equal(10, Data.Mail.MailSectionInfos[ELetterCategory.Team].Messages.Count);
			Assert.Equal(2, Data.Mail.MailSectionInfos[ELetterCategory.Finance].Messages.Count);
		}

		[Fact]
		public void CurrencyIsCreditedOncePerPaidReceipt()
		{
			// Coins are read first so the credit is checked as a difference, whatever the seed
			// balance is.
			int coins = Coins();
			Assert.Equal("The purchase has no valid receipt",
				Refused<ServerApiData.BuyCurrency>((ok, err) => Data.Shop.BuyCurrency(0, string.Empty, ok, err)).ErrorMessage);

			// The same receipt string is sent twice below; only the first use is credited.
			const string receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"t-1\",\"ProductId\":\"coins_small\"}";
			Call<ServerApiData.BuyCurrency>((ok, err) => Data.Shop.BuyCurrency(0, receipt, ok, err));
			Assert.Equal("The purchase is already credited",
				Refused<ServerApiData.BuyCurrency>((ok, err) => Data.Shop.BuyCurrency(0, receipt, ok, err)).ErrorMessage);
			// One credit of 5000 coins; had the repeated receipt also been credited, the rise
			// would be 10000.
			Assert.Equal(coins + 5000, Coins());
		}

		[Fact]
		public void OffersGoToFriendsAndAreAnsweredOnce()
		{
			// The seed user's first friend and first pending transfer offer must belong to the
			// same user.
			UserDetails friend = Call<ServerApiData.GetFriendsList>((ok, err) => Data.UpdateFriendsList(ok, err)).Friends[0];
			MailContactsItem offer = Call<ServerApiData.GetTransferOffers>((ok, err) => Data.Mail.GetTransferOffers(ok, err)).Offers[0];
			Assert.Equal(friend.UserInfo.BaseInfo.UserId, offer.UserId);

			// User 99 is not a friend, and the offered player is the friend's, so neither offer
			// may go out.
			Assert.Equal("Offers go to friends only", Refused<ServerApiData.SendTransferBuyOffer>(
				(ok, err) => Data.Mail.SendTransferBuyOffer(99, offer.PlayerId, 100, ok, err)).ErrorMessage);
			Assert.Equal("The player is not the seller's", Refused<ServerApiData.SendTransferSellOffer>(
				(ok, err) => Data.Mail.SendTransferSellOffer(offer.UserId, offer.PlayerId, 100, ok, err)).ErrorMessage);

			// A buy offer for the friend's player and a sell offer of the user's first are sent, each
			// with a letter to the user.
			Call<ServerApiData.AvailableSkills>((ok, err) => Data.Training.GetAvailableSkills(ok, err));
			// The same skills call as in the market rules' constructor comes just before the squad
			// is read; the squad callback has no error handler, so the wait is on players alone.
			PlayerInfo[] players = null;
			Data.Team.UpdateUserPlayers(-1, false, p => players = p);
			WaitUntil(() => players != null);
			Call<ServerApiData.SendTransferBuyOffer>((ok, err) => Data.Mail.SendTransferBuyOffer(offer.UserId, offer.PlayerId, 100, ok, err));
			Call<ServerApiData.SendTransferSellOffer>((ok, err) => Data.Mail.SendTransferSellOffer(offer.UserId, players[0].PlayerId, 200, ok, err));
			LetterData[] sent = Call<ServerApiData.GetMailMessages>((ok, err) => Data.Mail.GetMailMessages(new[] { ELetterCategory.Mail }, 1, 10, false, ok, err)).Letters;
			// The newest letter comes first: the sell letter, sent last, is expected ahead of the
			// buy letter.
			Assert.Equal(new[] { ELetterType.Sale, ELetterType.Buy }, sent.Take(2).Select(l => ((MailContactsItem)l.ContentParams[ELetterParamType.ItemData]).LetterType));

			// The first answer to an offer is taken; a later one, even with another status, is
			// refused, and the offer then leaves the pending list.
			Call<ServerApiData.SendOfferResponse>((ok, err) => Data.Mail.SendOfferResponse(offer.OfferId, ETransfersOfferStatus.Refused, ok, err));
			Assert.Equal("The offer is already answered", Refused<ServerApiData.SendOfferResponse>(
				(ok, err) => Data.Mail.SendOfferResponse(offer.OfferId, ETransfersOfferStatus.Accepted, ok, err)).ErrorMessage);
			Assert.Empty(Call<ServerApiData.GetTransferOffers>((ok, err) => Data.Mail.GetTransferOffers(ok, err)).Offers);
		}
	}
}
