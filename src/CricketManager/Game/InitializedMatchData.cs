using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// The client's state of one match, filled from the match events.
    /// The sync list pairs each played over with the settings timer that follows it: the over
    /// data of (inning, over) goes with the timer of (inning, over + 1), and the over data of
    /// (inning, 20), the end of an inning, with the timer of (inning + 1, 1). An entry can be
    /// played once it has both.
    /// </summary>
    public class InitializedMatchData
    {
        #region Constants

        private const int cOversInInning = 20;

        #endregion Constants

        #region Constructors

        public InitializedMatchData(int matchId)
        {
            MatchId = matchId;
            NextOver = 1;
            SyncList = new List<MatchSyncInfo>();
            // A placeholder that is in no list, so the first GetNextSyncInfo can replace it.
            CurrentSyncInfo = new MatchSyncInfo { MatchId = matchId };
        }

        #endregion Constructors

        #region Properties

        public int MatchId { get; private set; }
        public EMatchState State { get; set; }
        public MatchCommonInfo CommonInfo { get; set; }

        public MatchTeamInfo HostTeam { get; set; }
        public MatchTeamInfo GuestTeam { get; set; }
        /// <summary>
        /// True when the user's team is the host.
        /// </summary>
        public bool IsHost { get; set; }
        public MatchTeamInfo UserTeam { get { return IsHost ? HostTeam : GuestTeam; } }
        public MatchTeamInfo OpponentTeam { get { return IsHost ? GuestTeam : HostTeam; } }
        public bool IsPlayingWithBot { get { return OpponentTeam != null && OpponentTeam.IsBot; } }

        // Coin toss and team role
        public bool IsChoosingCoinSide { get; set; }
        public bool IsWonCoinToss { get; set; }
        public bool IsHeadsChosen { get; set; }
        public bool IsFirstBatting { get; set; }

        // Timers
        public DateTime CoinSideTimerEnd { get; set; }
        public DateTime TeamRoleTimerEnd { get; set; }
        public DateTime SettingsTimerEnd { get; set; }
        public bool IsCoinTossTimerStarted { get; set; }
        public bool IsTeamRoleTimerStarted { get; set; }
        public bool IsSettingsTimerStarted { get; set; }

        // Readiness
        public bool IsHostReadyToMatch { get; set; }
        public bool IsGuestReadyToMatch { get; set; }
        public bool IsHostReadyToNextOver { get; set; }
        public bool IsGuestReadyToNextOver { get; set; }
        public bool IsReadyForGame { get { return IsHostReadyToMatch && IsGuestReadyToMatch; } }
        public bool IsReadyForNextOver { get { return IsHostReadyToNextOver && IsGuestReadyToNextOver; } }

        // End of the match
        public bool IsOpponentLeft { get; set; }
        public bool IsUserLeftMatch { get; set; }
        public bool IsBothUsersLeft { get; set; }
        public bool IsMatchFinished { get; set; }
        /// <summary>
        /// True when this match became the current match on its init event.
        /// </summary>
        public bool IsMatchInitialized { get; set; }

        // Play
        public int CurrentInning { get; set; }
        public int CurrentOver { get; set; }
        public int NextOver { get; set; }
        public OverData CurrentOverData { get; set; }
        public TacticsItem[] BatsmenOrder { get; set; }

        /// <summary>
        /// The entry being played; at first an empty placeholder, never null.
        /// </summary>
        public MatchSyncInfo CurrentSyncInfo { get; set; }
        /// <summary>
        /// The sync entries in play order.
        /// </summary>
        public List<MatchSyncInfo> SyncList { get; private set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// The first entry that has both its over data and its timer and is neither expired nor
        /// the current one; null while there is none.
        /// </summary>
        public MatchSyncInfo GetNextSyncInfo()
        {
            foreach (MatchSyncInfo item in SyncList)
            {
                if (item.IsValid && !item.IsExpired && item != CurrentSyncInfo)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Stores the settings timer of (inning, over). Returns true when its entry now has the
        /// data of the over before it too; always false for the first over, which follows none.
        /// </summary>
        public bool UpdateSyncData(int inning, int over, ServerTimerInfo timerInfo)
        {
            MatchSyncInfo item = GetSyncInfo(inning, over);
            item.TimerInfo = timerInfo;
            return item.IsValid;
        }

        /// <summary>
        /// Stores the data of the over played at (inning, over). Returns true when its entry now
        /// has the following timer too.
        /// </summary>
        public bool UpdateSyncData(int inning, int over, OverData overData)
        {
            bool isLastOver = over >= cOversInInning;
            MatchSyncInfo item = GetSyncInfo(isLastOver ? inning + 1 : inning, isLastOver ? 1 : over + 1);
            item.DataInning = inning;
            item.DataOver = over;
            item.OverData = overData;
            return item.IsValid;
        }

        /// <summary>
        /// Writes the sync list to the log.
        /// </summary>
        public void PrintSyncList()
        {
            var text = new StringBuilder();
            text.AppendFormat("Match {0} sync list:", MatchId);
            foreach (MatchSyncInfo item in SyncList)
            {
                text.AppendFormat("\n#{0} timer {1}.{2} ({3}), data {4}.{5} ({6}){7}{8}",
                    item.SyncId,
                    item.TimerInning, item.TimerOver, item.TimerInfo != null ? "set" : "none",
                    item.DataInning, item.DataOver, item.OverData != null ? "set" : "none",
                    item.IsExpired ? ", expired" : string.Empty,
                    item == CurrentSyncInfo ? ", current" : string.Empty);
            }

            Debug.Log(text.ToString());
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// The entry for the timer of (inning, over), added in play order when missing.
        /// </summary>
        private MatchSyncInfo GetSyncInfo(int inning, int over)
        {
            int index = 0;
            for (; index < SyncList.Count; index++)
            {
                MatchSyncInfo item = SyncList[index];
                if (item.TimerInning == inning && item.TimerOver == over)
                {
                    return item;
                }

                if (item.TimerInning > inning || (item.TimerInning == inning && item.TimerOver > over))
                {
                    break;
                }
            }

            var result = new MatchSyncInfo
            {
                SyncId = SyncList.Count,
                MatchId = MatchId,
                TimerInning = inning,
                TimerOver = over
            };
            SyncList.Insert(index, result);
            return result;
        }

        #endregion Private methods
    }
}
