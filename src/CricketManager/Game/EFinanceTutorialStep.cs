/*
 * Finance tutorial steps valued 0 to 6, from the report introduction to confirming a contract.
 */
namespace CricketManager.Game
{
    public enum EFinanceTutorialStep
    {
        ReportIntroduction,
        SelectTeamPlayer,
        PlayerSalary,
        StadiumSection,
        StadiumTicketPrice,
        ContractsSectionIntroduction,
        ConfirmContract
    }
}
