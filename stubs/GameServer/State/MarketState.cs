// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The transfer auction and the sponsor contracts, seeded from auction.json (lotSeconds,
    /// bidStep, lots[]: sellerTeamId, squadIndex, initialPrice, seconds) and contracts.json
    /// (contracts[]: id, name, logo, description, duration in days, stadiumLevel). Read and
    /// written under the state's lock.
    /// </summary>
    internal sealed class MarketState
    {
        private readonly List<LotRecord> _lots = new List<LotRecord>();
        private int _nextLotId = 1;
        private int _nextBidId = 1;

        private MarketState()
        {
            Contracts = new List<JsonObject>();
            SignedContracts = new Dictionary<int, Dictionary<int, DateTime>>();
            DeclinedContracts = new Dictionary<int, List<int>>();
        }

        /// <summary>How long a lot put up by a user stays open (s), and what a bid must add to the last one.</summary>
        public int LotSeconds { get; set; }
        public int BidStep { get; private set; }

        /// <summary>contracts.json's offers.</summary>
        public List<JsonObject> Contracts { get; private set; }

        /// <summary>By user id: the contract ids signed, with the time each was signed (UTC).</summary>
        public Dictionary<int, Dictionary<int, DateTime>> SignedContracts { get; private set; }

        /// <summary>By user id: the contract ids declined.</summary>
        public Dictionary<int, List<int>> DeclinedContracts { get; private set; }

        /// <summary>Reads the seed files; the seeded lots open now, each for its own seconds.</summary>
        public static MarketState Load(GameState state)
        {
            var market = new MarketState();
            JsonObject auction = GameState.ReadFile(state.DataFolder, "auction.json");
            market.LotSeconds = Math.Max(1, Json.Int(auction["lotSeconds"], 300));
            market.BidStep = Math.Max(1, Json.Int(auction["bidStep"], 100));
            foreach (JsonObject item in GameState.Items(auction, "lots"))
            {
                TeamRecord seller = state.FindTeam(Json.Int(item["sellerTeamId"], 0));
                List<PlayerRecord> squad = seller == null ? new List<PlayerRecord>() : state.PlayersOfTeam(seller.TeamId);
                int index = Json.Int(item["squadIndex"], 0);
                if (index < 0 || index >= squad.Count)
                    continue;

                market.OpenLot(seller, squad[index], Json.Int(item["initialPrice"], squad[index].CostSoft),
                    Math.Max(1, Json.Int(item["seconds"], market.LotSeconds)));
            }

            foreach (JsonObject item in GameState.Items(GameState.ReadFile(state.DataFolder, "contracts.json"), "contracts"))
                market.Contracts.Add(item);
            return market;
        }

        /// <summary>The lots not closed yet.</summary>
        public List<LotRecord> OpenLots()
        {
            return _lots.FindAll(l => !l.IsFinished);
        }

        public LotRecord FindOpenLot(int lotId)
        {
            return _lots.Find(l => l.LotId == lotId && !l.IsFinished);
        }

        public LotRecord OpenLotOfPlayer(int playerId)
        {
            return _lots.Find(l => l.Player.PlayerId == playerId && !l.IsFinished);
        }

        /// <summary>A new lot of a team's player at that price, open for that many seconds.</summary>
        public LotRecord OpenLot(TeamRecord seller, PlayerRecord player, int initialPrice, int seconds)
        {
            DateTime now = DateTime.UtcNow;
            var lot = new LotRecord
            {
                LotId = _nextLotId++,
                Seller = seller,
                Player = player,
                InitialPrice = initialPrice,
                NextPrice = initialPrice,
                OpenedAt = now,
                EndTime = now.AddSeconds(seconds),
            };
            _lots.Add(lot);
            return lot;
        }

        /// <summary>A bid of that user on the lot; the next bid must add BidStep to it.</summary>
        public void AddBid(LotRecord lot, UserRecord user, int amount)
        {
            lot.Bids.Insert(0, new BidRecord { BidId = _nextBidId++, User = user, Amount = amount });
            lot.NextPrice = amount + BidStep;
        }
    }

    /// <summary>A player up for auction: his team's lot until it closes at EndTime, won by the highest bid.</summary>
    internal sealed class LotRecord
    {
        public int LotId;
        public TeamRecord Seller;
        public PlayerRecord Player;
        public int InitialPrice;
        public int NextPrice;
        public DateTime OpenedAt;
        public DateTime EndTime;
        public bool IsFinished;
        /// <summary>The bids, the highest (the last) first.</summary>
        public List<BidRecord> Bids = new List<BidRecord>();
        /// <summary>Closes the lot at its end time; kept here so that it is not collected.</summary>
        public Timer Timer;
    }

    /// <summary>One bid on a lot.</summary>
    internal sealed class BidRecord
    {
        public int BidId;
        public UserRecord User;
        public int Amount;
    }
}
