/*
 * Groups the scheduled matches that fall on one date; the array is not created and stays null
 * until assigned.
 */
using System;

namespace CricketManager.Game
{
    public class ScheduleDateMatchInfo
    {
        public DateTime ScheduledMatchDate { get; set; }

        public ScheduledMatchInfo[] ScheduledMatchInfo { get; set; }

        #region Constructors

        public ScheduleDateMatchInfo()
        {
        }
        #endregion
    }
}
