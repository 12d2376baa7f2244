/*
 * Declares the substate whose behaviour is TransfersSellBehaviour; it adds no members of its own.
 */
namespace CricketManager.Game
{
    public class TransfersSellState : CricketSubstate<TransfersSellBehaviour>
    {
    }
}
