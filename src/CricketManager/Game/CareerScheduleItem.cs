/*
 * Represents one row of a career schedule list, which is either a match row or a date header row.
 * The match constructor fills the team names, ids, logos and start time. The date constructor only
 * sets Date and marks IsDate true, so check IsDate before reading the team fields.
 */
using System;

namespace CricketManager.Game
{
    public class CareerScheduleItem
    {
        public CareerScheduleItem(string team1, string team2, TimeSpan time, int teamId, int rivalTeamId, string teamLogoUrl, string rivalTeamLogoUrl)
        {
            FirstTeamName = team1;
            SecondTeamName = team2;
            Time = time;
            TeamId = teamId;
            RivalTeamId = rivalTeamId;
            TeamLogoUrl = teamLogoUrl;
            RivalTeamLogoUrl = rivalTeamLogoUrl;
        }

        public CareerScheduleItem(string date)
        {
            IsDate = true;
            Date = date;
        }

        public string FirstTeamName { get; set; }
        public string SecondTeamName { get; set; }
        public TimeSpan Time { get; set; }
        public int TeamId { get; set; }
        public int RivalTeamId { get; set; }
        public string TeamLogoUrl { get; set; }
        public string RivalTeamLogoUrl { get; set; }

        public string Date { get; set; }
        public bool IsDate { get; set; }

        public float ElementOffset { get; set; }
    }
}
