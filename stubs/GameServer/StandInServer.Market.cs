// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>The transfer auction's and the sponsor contracts' state, and the timers that close the lots.</summary>
    public sealed partial class StandInServer
    {
        private MarketState _market;

        /// <summary>The auction and the contracts, read from their seed files on first use; use under the state's lock.</summary>
        internal MarketState Market
        {
            get
            {
                if (_market == null)
                    _market = MarketState.Load(_state);
                return _market;
            }
        }

        /// <summary>
        /// How long (s) a lot stays open: auction.json "lotSeconds" by default. Setting it times
        /// every open lot anew from when it opened (a short time for tests).
        /// </summary>
        public int AuctionLotSeconds
        {
            get { lock (_state.Sync) return Market.LotSeconds; }
            set
            {
                lock (_state.Sync)
                {
                    Market.LotSeconds = Math.Max(1, value);
                    foreach (LotRecord lot in Market.OpenLots())
                    {
                        lot.EndTime = lot.OpenedAt.AddSeconds(Market.LotSeconds);
                        if (lot.Timer != null)
                            lot.Timer.Change(DueMs(lot), Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the open lots whose time is up and starts the closing timer of each other open
        /// lot that has none yet; under the state's lock.
        /// </summary>
        internal void ScheduleLots()
        {
            foreach (LotRecord lot in Market.OpenLots())
            {
                if (DateTime.UtcNow >= lot.EndTime)
                {
                    RpcHandlers.CloseLot(new RpcContext(this, "auction", null, null), lot);
                }
                else if (lot.Timer == null)
                {
                    LotRecord closing = lot;
                    lot.Timer = new Timer(_ => CloseLotWhenDue(closing), null, DueMs(lot), Timeout.Infinite);
                }
            }
        }

        private void CloseLotWhenDue(LotRecord lot)
        {
            lock (_state.Sync)
            {
                if (lot.IsFinished)
                    return;
                if (DateTime.UtcNow < lot.EndTime)
                    lot.Timer.Change(DueMs(lot), Timeout.Infinite);
                else
                    RpcHandlers.CloseLot(new RpcContext(this, "auction", null, null), lot);
            }
        }

        private static long DueMs(LotRecord lot)
        {
            return Math.Max(0L, (long)(lot.EndTime - DateTime.UtcNow).TotalMilliseconds + 1);
        }
    }
}
