/*
 * Splits one side of a finance report into integer amounts per source: matches, tickets,
 * contracts, team, transfers and stadium. Total is taken as given and is not computed from the
 * other fields, so nothing here keeps it equal to their sum.
 */
namespace CricketManager.Game
{
    public class FinanceReportItem
    {
        public FinanceReportItem(int matches, int tickets, int contracts, int team, int transfers, int stadium, int total)
        {
            Matches = matches;
            Tickets = tickets;
            Contracts = contracts;
            Team = team;
            Transfers = transfers;
            Stadium = stadium;
            Total = total;
        }

        public FinanceReportItem()
        {
        }

        public int Matches { get; set; }
        public int Tickets { get; set; }
        public int Contracts { get; set; }
        public int Team { get; set; }
        public int Transfers { get; set; }
        public int Stadium { get; set; }
        public int Total { get; set; }
    }
}
