/*
 * Groups a finance report: income and outcome breakdowns as two FinanceReportItem objects, plus a
 * total and a bank figure. The full constructor copies all of them unchanged and does no
 * arithmetic.
 */
namespace CricketManager.Game
{
    public class FinanceReportData : DataControllerItem
    {
        public FinanceReportData(FinanceReportItem income, FinanceReportItem outcome, int total, int bank)
        {
            Income = income;
            Outcome = outcome;
            Total = total;
            Bank = bank;
        }

        public FinanceReportData()
        {
        }

        public FinanceReportItem Income { get; set; }
        public FinanceReportItem Outcome { get; set; }
        public int Total { get; set; }
        public int Bank { get; set; }
    }
}
