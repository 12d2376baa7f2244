// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The mailbox (letters by category, read page by page), the feedback, and the transfer
    /// offers between friends, which travel as letters of the Offers category.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>The ELetterCategory names and the other names the client gives the same members.</summary>
        private static readonly Dictionary<string, string> sLetterCategories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Offers", "Offers" }, { "Mail", "Offers" }, { "Team", "Team" }, { "Common", "Team" },
            { "Finance", "Finance" }, { "Stadium", "Stadium" }, { "News", "News" },
        };

        /// <summary>
        /// get-mail-messages {page, limit, groupNames [ELetterCategory...], token}: {"messages":
        /// [letter...], "_meta":{totalCount, pageCount, currentPage, perPage}}: the user's letters
        /// of those categories, newest first, one page of limit letters.
        /// </summary>
        private JsonObject GetMailMessages(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var groups = new List<string>();
            foreach (JsonNode name in context.ParamJson("groupNames") as JsonArray ?? new JsonArray())
                groups.Add(LetterCategory(Json.Text(name)));

            List<LetterRecord> letters = context.State.Letters.FindAll(l => l.UserId == user.UserId && groups.Contains(l.GroupName));
            letters.Sort((a, b) => b.CreatedAt != a.CreatedAt ? b.CreatedAt.CompareTo(a.CreatedAt) : b.MessageId.CompareTo(a.MessageId));
            int limit = Math.Max(1, context.ParamInt("limit", 10));
            int page = Math.Max(1, context.ParamInt("page", 1));
            var messages = new JsonArray();
            for (int i = (page - 1) * limit; i < Math.Min(letters.Count, page * limit); i++)
                messages.Add(Letter(context, letters[i]));

            return new JsonObject
            {
                ["messages"] = messages,
                ["_meta"] = new JsonObject
                {
                    ["totalCount"] = letters.Count,
                    ["pageCount"] = (letters.Count + limit - 1) / limit,
                    ["currentPage"] = page,
                    ["perPage"] = limit,
                },
            };
        }

        /// <summary>set-message-read {messageId, token}: the user's letter is read.</summary>
        private JsonObject SetMessageRead(RpcContext context)
        {
            OwnLetter(context).IsRead = true;
            return new JsonObject();
        }

        /// <summary>delete-message {messageId, token}: the user's letter is deleted.</summary>
        private JsonObject DeleteMessage(RpcContext context)
        {
            context.State.Letters.Remove(OwnLetter(context));
            return new JsonObject();
        }

        /// <summary>clear-messages {groupName (lower-case ELetterCategory name), token}: every letter of the user in that category is deleted.</summary>
        private JsonObject ClearMessages(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string group = LetterCategory(context.Param("groupName"));
            context.State.Letters.RemoveAll(l => l.UserId == user.UserId && l.GroupName == group);
            return new JsonObject();
        }

        /// <summary>send-feedback {text, token}: the text is kept (and logged); an empty text is refused.</summary>
        private JsonObject SendFeedback(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string text = context.Param("text");
            if (string.IsNullOrWhiteSpace(text))
                throw new RpcException("The feedback is empty");
            context.State.Feedback.Add(user.UserId + ": " + text);
            context.Server.WriteLog("feedback from user " + user.UserId + ": " + text);
            return new JsonObject();
        }

        /// <summary>send-transfer-buy-offer {userId (a friend), playerId (the friend's), cost, token}: an offer to buy the friend's player.</summary>
        private JsonObject SendTransferBuyOffer(RpcContext context)
        {
            return SendOffer(context, OfferTypes.Buy);
        }

        /// <summary>send-transfer-sell-offer {userId (a friend), playerId (the user's own), cost, token}: an offer to sell the friend a player.</summary>
        private JsonObject SendTransferSellOffer(RpcContext context)
        {
            return SendOffer(context, OfferTypes.Sale);
        }

        /// <summary>
        /// get-transfer-offers {status (lower-case ETransfersOfferStatus name), offerSendDirection
        /// (to: received, from: sent), token}: {"playerTransferOffers":[offer...]}.
        /// </summary>
        private JsonObject GetTransferOffers(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            string status = context.Param("status");
            bool received = !string.Equals(context.Param("offerSendDirection"), "from", StringComparison.OrdinalIgnoreCase);
            var offers = new JsonArray();
            foreach (OfferRecord offer in context.State.Offers)
            {
                if ((received ? offer.RecipientUserId : offer.SenderUserId) == user.UserId
                    && (string.IsNullOrEmpty(status) || string.Equals(offer.Status, status, StringComparison.OrdinalIgnoreCase)))
                    offers.Add(Offer(offer));
            }

            return new JsonObject { ["playerTransferOffers"] = offers };
        }

        /// <summary>get-transfer-offer-delails {playerTransferOfferId, token}: the offer, to its sender or recipient.</summary>
        private JsonObject GetTransferOfferDelails(RpcContext context)
        {
            return Offer(OwnOffer(context, context.RequireUser()));
        }

        /// <summary>
        /// send-offer-response {playerTransferOfferId, status (accepted, refused, canceled), token}:
        /// the recipient accepts or refuses a waiting offer, the sender may cancel it. Accepted:
        /// the player moves to the buyer and the cost to the seller (refused when the buyer has
        /// too little), letters to both, player_transfer_offer_accepted and balance_changed to
        /// both; {"sharePopupInfo"}.
        /// </summary>
        private JsonObject SendOfferResponse(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            OfferRecord offer = OwnOffer(context, user);
            string status = context.Param("status") ?? string.Empty;
            if (offer.Status != OfferStatuses.Waiting)
                throw new RpcException("The offer is already answered");
            bool canceled = string.Equals(status, OfferStatuses.Canceled, StringComparison.OrdinalIgnoreCase);
            if ((offer.SenderUserId == user.UserId) != canceled)
                throw new RpcException("The offer cannot be answered so");

            UserRecord other = context.State.FindUser(offer.SenderUserId == user.UserId ? offer.RecipientUserId : offer.SenderUserId);
            PlayerRecord player = context.State.FindPlayer(offer.PlayerId);
            if (string.Equals(status, OfferStatuses.Accepted, StringComparison.OrdinalIgnoreCase))
            {
                UserRecord buyer = offer.Type == OfferTypes.Buy ? other : user;
                UserRecord seller = offer.Type == OfferTypes.Buy ? user : other;
                TeamRecord buyerTeam = context.State.FindTeamOfUser(buyer.UserId);
                if (buyerTeam == null || player == null || player.TeamId != context.State.FindTeamOfUser(seller.UserId).TeamId)
                    throw new RpcException("The player cannot be transferred");
                if (buyer.Coins < offer.Cost)
                    throw new RpcException("Not enough money");

                buyer.Coins -= offer.Cost;
                seller.Coins += offer.Cost;
                player.TeamId = buyerTeam.TeamId;
                offer.Status = OfferStatuses.Accepted;
                context.State.AddOfferLetter(offer, seller.UserId, buyer.UserId, "PlayerTransferOfferReceived", "Income", "Player sold");
                context.State.AddOfferLetter(offer, buyer.UserId, seller.UserId, "PlayerTransferOfferReceived", "PlayerIncome", "Player bought");
                foreach (UserRecord side in new[] { user, other })
                {
                    context.Server.PushEvent(side.UserId.ToString(CultureInfo.InvariantCulture), NotificationsChannel,
                        "player_transfer_offer_accepted", Offer(offer));
                    PushBalance(context, side);
                }

                return new JsonObject
                {
                    ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "Transfer", buyer.DisplayName + " bought " + player.FirstName + " " + player.LastName, player.Avatar),
                };
            }

            if (!canceled && !string.Equals(status, OfferStatuses.Refused, StringComparison.OrdinalIgnoreCase))
                throw new RpcException("Unknown offer status");
            offer.Status = canceled ? OfferStatuses.Canceled : OfferStatuses.Refused;
            context.State.AddOfferLetter(offer, other.UserId, user.UserId, "PlayerTransferOfferCanceled",
                "Refused", canceled ? "Offer canceled" : "Offer refused");
            return new JsonObject();
        }

        /// <summary>The offer of the call's type, from the user to a friend, with a letter to each of them.</summary>
        private static JsonObject SendOffer(RpcContext context, string type)
        {
            UserRecord user = context.RequireUser();
            UserRecord friend = context.State.FindUser(context.ParamInt("userId", 0));
            if (friend == null || !user.FriendIds.Contains(friend.UserId))
                throw new RpcException("Offers go to friends only");
            TeamRecord seller = context.State.FindTeamOfUser(type == OfferTypes.Buy ? friend.UserId : user.UserId);
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (seller == null || player == null || player.TeamId != seller.TeamId)
                throw new RpcException("The player is not the seller's");
            int cost = context.ParamInt("cost", 0);
            if (cost <= 0)
                throw new RpcException("The price must be above zero");
            if (type == OfferTypes.Buy && user.Coins < cost)
                throw new RpcException("Not enough money");

            OfferRecord offer = context.State.AddOffer(user.UserId, friend.UserId, player, type, cost);
            context.State.AddOfferLetter(offer, friend.UserId, user.UserId, "PlayerTransferOfferReceived", type, "New transfer offer");
            context.State.AddOfferLetter(offer, user.UserId, friend.UserId, "PlayerTransferOfferSent", type, "Transfer offer sent");
            return new JsonObject();
        }

        /// <summary>An offer as the client reads it: playerTransferOfferId, senderUserId, recipientUserId, playerId, type (ELetterType), status (ETransferStatus), cost.</summary>
        private static JsonObject Offer(OfferRecord offer)
        {
            return new JsonObject
            {
                ["playerTransferOfferId"] = offer.OfferId,
                ["senderUserId"] = offer.SenderUserId,
                ["recipientUserId"] = offer.RecipientUserId,
                ["playerId"] = offer.PlayerId,
                ["type"] = offer.Type,
                ["status"] = offer.Status,
                ["cost"] = offer.Cost,
            };
        }

        /// <summary>
        /// A letter as the client reads it: messageId, groupName, type, subject, body, image (url),
        /// senderUserId, senderName, recipientUserId, createdAt, isRead, params.
        /// </summary>
        private static JsonObject Letter(RpcContext context, LetterRecord letter)
        {
            return new JsonObject
            {
                ["messageId"] = letter.MessageId,
                ["groupName"] = letter.GroupName,
                ["type"] = letter.Type,
                ["subject"] = letter.Subject,
                ["body"] = letter.Body,
                ["image"] = ReplyShapes.ImageUrl(context, letter.Image),
                ["senderUserId"] = letter.SenderUserId,
                ["senderName"] = letter.SenderName ?? string.Empty,
                ["recipientUserId"] = letter.UserId,
                ["createdAt"] = Json.Date(letter.CreatedAt),
                ["isRead"] = letter.IsRead,
                ["params"] = letter.OfferId != 0 ? OfferParams(context, letter) : (letter.MatchId != 0 ? MatchReportParams(context, letter)
                    : Json.Clone(letter.Params) ?? new JsonObject()),
            };
        }

        /// <summary>A match report's params: {"hostInfo","guestInfo" (MatchTeamInfo), "commonInfo" (MatchCommonInfo)} of the finished match.</summary>
        private static JsonObject MatchReportParams(RpcContext context, LetterRecord letter)
        {
            MatchRecord match = context.State.FindMatch(letter.MatchId);
            return new JsonObject
            {
                ["hostInfo"] = ReplyShapes.MatchTeamInfo(context, match.Host),
                ["guestInfo"] = ReplyShapes.MatchTeamInfo(context, match.Guest),
                ["commonInfo"] = ReplyShapes.MatchCommonInfo(match, match.Over, match.Inning, true, true),
            };
        }

        /// <summary>An offer letter's params: {"playerTransferOfferInfo" (the offer, type the letter's ELetterType), "playerInfo":{"players":[PlayerInfo]}}.</summary>
        private static JsonObject OfferParams(RpcContext context, LetterRecord letter)
        {
            OfferRecord offer = context.State.Offers.Find(o => o.OfferId == letter.OfferId);
            PlayerRecord player = offer == null ? null : context.State.FindPlayer(offer.PlayerId);
            if (player == null)
                return new JsonObject();
            JsonObject info = Offer(offer);
            info["type"] = letter.OfferLetterType;
            return new JsonObject
            {
                ["playerTransferOfferInfo"] = info,
                ["playerInfo"] = new JsonObject { ["players"] = new JsonArray { ReplyShapes.Player(context, player) } },
            };
        }

        /// <summary>The user's letter named by the messageId parameter; refuses any other.</summary>
        private static LetterRecord OwnLetter(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int id = context.ParamInt("messageId", 0);
            foreach (LetterRecord letter in context.State.Letters)
            {
                if (letter.MessageId == id && letter.UserId == user.UserId)
                    return letter;
            }

            throw new RpcException("Unknown letter");
        }

        /// <summary>The offer of the playerTransferOfferId parameter that the user sent or received; refuses any other.</summary>
        private static OfferRecord OwnOffer(RpcContext context, UserRecord user)
        {
            int id = context.ParamInt("playerTransferOfferId", 0);
            foreach (OfferRecord offer in context.State.Offers)
            {
                if (offer.OfferId == id && (offer.SenderUserId == user.UserId || offer.RecipientUserId == user.UserId))
                    return offer;
            }

            throw new RpcException("Unknown offer");
        }

        /// <summary>The ELetterCategory member name of a category name the client sends (any case, either name).</summary>
        private static string LetterCategory(string name)
        {
            string category;
            return name != null && sLetterCategories.TryGetValue(name, out category) ? category : name;
        }

        /// <summary>The user's unread letters of a category, for the mailbox mark counters.</summary>
        internal static int UnreadLetters(GameState state, int userId, string category)
        {
            return state.Letters.FindAll(l => l.UserId == userId && l.GroupName == category && !l.IsRead).Count;
        }
    }
}
