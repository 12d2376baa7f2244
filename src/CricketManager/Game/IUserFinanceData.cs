/*
 * Declares finance server operations: balance, daily and season reports, contracts to confirm or
 * decline, stadium info and ticket price, and player finance details and salary. Every method
 * returns void and reports through an optional ServerApiData success callback and an optional
 * RequestErrorData callback. NonUserStadiumInfo is settable; ConfirmedContractSharePopupInfo is
 * read-only.
 */
namespace CricketManager.Game
{
    public interface IUserFinanceData
    {
        FinanceStadiumData NonUserStadiumInfo { get; set; }

        SharePopupInfo ConfirmedContractSharePopupInfo { get; }

        void UpdateUserFinance(System.Action<ServerApiData.Finance> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// forced defaults to false and sits after both callbacks, so it must be named or follow
        /// them. GetFinancePlayers places its overwrite flag the same way.
        /// </summary>
        void GetDailyReport(System.Action<ServerApiData.GetDailyReport> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool forced = false);

        void GetSeasonReport(System.Action<ServerApiData.GetSeasonReport> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetFinanceContracts(System.Action<ServerApiData.GetContracts> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ConfirmContract(int contractId, System.Action<ServerApiData.ConfirmContract> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void DeclineContract(int contractId, System.Action<ServerApiData.DeclineContract> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// userId defaults to -1. NonUserStadiumInfo is the only FinanceStadiumData member here.
        /// </summary>
        void GetStadiumInfo(int userId = -1, System.Action<ServerApiData.GetFinanceStadiumInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetFinancePlayers(System.Action<ServerApiData.GetFinancePlayers> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool overwrite = false);

        void GetFinancePlayerInfo(int playerId, System.Action<ServerApiData.GetFinancePlayerInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Both the salary here and the ticket cost below are plain ints.
        /// </summary>
        void ChangePlayerSalary(int playerId, int playerSalary, System.Action<ServerApiData.ChangePlayerSalary> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ChangeStadiumTicketPrice(int ticketCost, System.Action<ServerApiData.ChangeTicketPrice> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
