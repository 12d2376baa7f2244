/*
 * Substate typed to TeamStrategyBehaviour, with no members of its own.
 */
using UnityEngine;
namespace CricketManager.Game
{
    public class TeamStrategyState : CricketSubstate<TeamStrategyBehaviour>
    {
    }
}
