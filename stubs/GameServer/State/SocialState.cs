// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The mail and friends side of the state: the users' letters and the transfer offers between
    /// friends (mail.json), the Facebook accounts and their friends (facebook.json, the graph the
    /// stand-in's sign-in tokens open), the friends of each user and the progress of the day's
    /// quests made at start (users.json "friendIds", "questProgressToday") and the feedback sent.
    /// </summary>
    internal sealed partial class GameState
    {
        private readonly List<LetterRecord> _letters = new List<LetterRecord>();
        private readonly List<OfferRecord> _offers = new List<OfferRecord>();
        private readonly List<JsonObject> _facebookAccounts = new List<JsonObject>();
        private readonly List<string> _feedback = new List<string>();
        private int _nextLetterId = 1;
        private int _nextOfferId = 1;

        public List<LetterRecord> Letters { get { return _letters; } }

        public List<OfferRecord> Offers { get { return _offers; } }

        /// <summary>facebook.json "accounts": facebookId, accessToken, name, shortName, avatar, friends (Facebook ids).</summary>
        public IList<JsonObject> FacebookAccounts { get { return _facebookAccounts; } }

        /// <summary>The feedback texts received, as "userId: text".</summary>
        public IList<string> Feedback { get { return _feedback; } }

        /// <summary>A new letter to the user, unread, dated now.</summary>
        public LetterRecord AddLetter(int userId, string groupName, string type, string subject, string body, int senderUserId, JsonObject parameters)
        {
            UserRecord sender = FindUser(senderUserId);
            var letter = new LetterRecord
            {
                MessageId = _nextLetterId++,
                UserId = userId,
                GroupName = groupName,
                Type = type,
                Subject = subject ?? string.Empty,
                Body = body ?? string.Empty,
                SenderUserId = senderUserId,
                SenderName = sender != null ? sender.DisplayName : string.Empty,
                CreatedAt = DateTime.UtcNow,
                Params = parameters,
            };
            _letters.Add(letter);
            return letter;
        }

        /// <summary>A transfer offer between two users, waiting for the recipient's answer.</summary>
        public OfferRecord AddOffer(int senderUserId, int recipientUserId, PlayerRecord player, string type, int cost)
        {
            var offer = new OfferRecord
            {
                OfferId = _nextOfferId++,
                SenderUserId = senderUserId,
                RecipientUserId = recipientUserId,
                PlayerId = player.PlayerId,
                Type = type,
                Status = OfferStatuses.Waiting,
                Cost = cost,
            };
            _offers.Add(offer);
            return offer;
        }

        /// <summary>
        /// An Offers letter about the offer to userId from senderUserId, of that ELetterContentType,
        /// showing the offer as the ELetterType named; its params are made from the offer when read.
        /// </summary>
        public void AddOfferLetter(OfferRecord offer, int userId, int senderUserId, string type, string letterType, string subject)
        {
            PlayerRecord player = FindPlayer(offer.PlayerId);
            string body = (player == null ? string.Empty : player.FirstName + " " + player.LastName) + ": " + offer.Cost;
            LetterRecord letter = AddLetter(userId, "Offers", type, subject, body, senderUserId, null);
            letter.OfferId = offer.OfferId;
            letter.OfferLetterType = letterType;
        }

        /// <summary>A match report letter (Team category) to each user side of a finished match; its params are made from the match when read.</summary>
        public void AddMatchReports(MatchRecord match)
        {
            foreach (MatchSide side in new[] { match.Host, match.Guest })
            {
                if (side.IsBot || side.UserId <= 0)
                    continue;
                MatchSide rival = match.Other(side);
                string result = match.WinnerTeamId == 0 ? "drew with" : (match.WinnerTeamId == side.Team.TeamId ? "beat" : "lost to");
                LetterRecord letter = AddLetter(side.UserId, "Team", "ReceivingMatchReport", "Match report",
                    side.Team.Name + " " + result + " " + rival.Team.Name + ": " + side.Runs + "/" + side.Wickets + " against " + rival.Runs + "/" + rival.Wickets,
                    0, null);
                letter.MatchId = match.MatchId;
            }
        }

        /// <summary>The Facebook account that an access token opens, or null.</summary>
        public JsonObject FacebookAccountByToken(string accessToken)
        {
            return string.IsNullOrEmpty(accessToken) ? null : Catalog.Find(_facebookAccounts, "accessToken", accessToken);
        }

        public UserRecord FindUserByFacebookId(string facebookId)
        {
            return string.IsNullOrEmpty(facebookId) ? null : _users.Find(u => u.FacebookId == facebookId);
        }

        /// <summary>Loads mail.json (letters, and offers of a squad player of the sender's team), facebook.json and the friends and quest progress of users.json.</summary>
        private void LoadSocial(string dataFolder)
        {
            foreach (JsonObject item in Items(ReadFile(dataFolder, "users.json"), "users"))
            {
                UserRecord user = FindUser(Json.Int(item["userId"], 0));
                if (user == null)
                    continue;
                user.FriendIds.AddRange(Ints(item, "friendIds"));
                var progress = item["questProgressToday"] as JsonObject;
                if (progress == null)
                    continue;
                user.DailyQuestsDate = DateTime.UtcNow.Date;
                foreach (KeyValuePair<string, JsonNode> pair in progress)
                    user.QuestProgress[int.Parse(pair.Key)] = Json.Int(pair.Value, 0);
            }

            _facebookAccounts.AddRange(Items(ReadFile(dataFolder, "facebook.json"), "accounts"));

            JsonObject mail = ReadFile(dataFolder, "mail.json");
            foreach (JsonObject item in Items(mail, "letters"))
            {
                LetterRecord letter = AddLetter(Json.Int(item["userId"], 0), Json.Text(item["groupName"]), Json.Text(item["type"]),
                    Json.Text(item["subject"]), Json.Text(item["body"]), Json.Int(item["senderUserId"], 0),
                    Json.Clone(item["params"]) as JsonObject);
                letter.Image = Json.Text(item["image"]);
                // An auction letter's player: the one at squadIndex of the user's team.
                var lot = letter.Params == null ? null : letter.Params["auctionLotHistoryInfo"] as JsonObject;
                TeamRecord team = FindTeamOfUser(letter.UserId);
                if (lot != null && team != null && item["squadIndex"] != null)
                    lot["playerId"] = PlayersOfTeam(team.TeamId)[Json.Int(item["squadIndex"], 0)].PlayerId;
                letter.IsRead = Json.Bool(item["isRead"], false);
                letter.CreatedAt = DateTime.UtcNow.AddMinutes(-Json.Int(item["minutesAgo"], 0));
            }

            foreach (JsonObject item in Items(mail, "offers"))
            {
                int sender = Json.Int(item["senderUserId"], 0);
                string type = Json.Text(item["type"]) ?? OfferTypes.Sale;
                TeamRecord seller = FindTeamOfUser(type == OfferTypes.Sale ? sender : Json.Int(item["recipientUserId"], 0));
                List<PlayerRecord> squad = seller != null ? PlayersOfTeam(seller.TeamId) : new List<PlayerRecord>();
                int index = Json.Int(item["squadIndex"], 0);
                if (index < 0 || index >= squad.Count)
                    continue;
                OfferRecord offer = AddOffer(sender, Json.Int(item["recipientUserId"], 0), squad[index], type, Json.Int(item["cost"], 0));
                AddOfferLetter(offer, offer.RecipientUserId, sender, "PlayerTransferOfferReceived", type, "New transfer offer");
                AddOfferLetter(offer, sender, offer.RecipientUserId, "PlayerTransferOfferSent", type, "Transfer offer sent");
            }
        }
    }

    /// <summary>
    /// A letter: GroupName an ELetterCategory name (Offers, Team, Finance, Stadium, News), Type an
    /// ELetterContentType name, Params the letter's "params" object (or null).
    /// </summary>
    internal sealed class LetterRecord
    {
        public int MessageId;
        public int UserId;
        public string GroupName;
        public string Type;
        public string Subject;
        public string Body;
        /// <summary>Image file name under images/.</summary>
        public string Image;
        public int SenderUserId;
        public string SenderName;
        public DateTime CreatedAt;
        public bool IsRead;
        public JsonObject Params;
        /// <summary>The offer an Offers letter is about (0: none) and the ELetterType it shows.</summary>
        public int OfferId;
        public string OfferLetterType;
        /// <summary>The match a match report is about (0: none).</summary>
        public int MatchId;
    }

    /// <summary>
    /// A transfer offer: the sender offers to buy the recipient's player (Type Buy) or to sell
    /// the recipient his own (Sale) for Cost coins; Status an ETransferStatus name.
    /// </summary>
    internal sealed class OfferRecord
    {
        public int OfferId;
        public int SenderUserId;
        public int RecipientUserId;
        public int PlayerId;
        public string Type;
        public string Status;
        public int Cost;
    }

    /// <summary>ELetterType names of an offer.</summary>
    internal static class OfferTypes
    {
        public const string Buy = "Buy";
        public const string Sale = "Sale";
    }

    /// <summary>ETransferStatus names of an offer.</summary>
    internal static class OfferStatuses
    {
        public const string Waiting = "Waiting";
        public const string Accepted = "Accepted";
        public const string Refused = "Refused";
        public const string Canceled = "Canceled";
    }
}
