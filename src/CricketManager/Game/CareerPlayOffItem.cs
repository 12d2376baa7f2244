/*
 * Describes one play-off match in a career bracket, either finished with a winner or still
 * scheduled. Which constructor is used decides IsFinished: the result constructor sets it true and
 * records the winner and first batting team, while the schedule constructor sets it false and
 * records the start time. Neither constructor sets the team ids, match id or score fields, so they
 * stay at their defaults until assigned.
 */
using System;

namespace CricketManager.Game
{
    public class CareerPlayOffItem : DataControllerItem
    {
        /// <summary>
        /// Builds a finished entry, and ScheduledTime keeps the default DateTime value.
        /// </summary>
        public CareerPlayOffItem(string hostTeamName, string guestTeamName, int hostTeamRuns1, int hostTeamRuns2, int guestTeamRuns1, int guestTeamRuns2, bool hostWon, string hostTeamLogoUrl, string guestTeamLogoUrl, int firstBattingTeamId)
        {
            HostTeamName = hostTeamName;
            GuestTeamName = guestTeamName;
            HostTeamWon = hostWon;
            IsFinished = true;
            HostTeamLogoUrl = hostTeamLogoUrl;
            GuestTeamLogoUrl = guestTeamLogoUrl;
            FirstBattingTeamId = firstBattingTeamId;
        }

        public CareerPlayOffItem()
        {

        }

        /// <summary>
        /// Builds an upcoming entry, and HostTeamWon stays false and FirstBattingTeamId stays 0
        /// until they are set.
        /// </summary>
        public CareerPlayOffItem(string hostTeamName, string guestTeamName, DateTime scheduledTime, string hostTeamLogoUrl, string guestTeamLogoUrl)
        {
            HostTeamName = hostTeamName;
            GuestTeamName = guestTeamName;
            ScheduledTime = scheduledTime;
            IsFinished = false;
            HostTeamLogoUrl = hostTeamLogoUrl;
            GuestTeamLogoUrl = guestTeamLogoUrl;
        }

        public string HostTeamName { get; set; }
        public string GuestTeamName { get; set; }
        public int HostTeamPointsRuns { get; set; }
        public int HostTeamPointsWickets { get; set; }
        public int GuestTeamPointsRuns { get; set; }
        public int GuestTeamPointsWickets { get; set; }
        public bool HostTeamWon { get; set; }
        public DateTime ScheduledTime { get; set; }
        public int MatchId { get; set; }
        public bool IsFinished { get; set; }
        public string HostTeamLogoUrl { get; set; }
        public string GuestTeamLogoUrl { get; set; }
        public int HostTeamId { get; set; }
        public int GuestTeamId { get; set; }
        public int FirstBattingTeamId { get; set; }
    }
}
