using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Class for player rotation
    /// </summary>
    public class PlayerRotateState : PlayerMoveState
    {
        /// <summary>
        /// Constructor of the player rotation state
        /// </summary>
        /// <param name="gameObject">Player prefab</param>
        /// <param name="animator">Player animator</param>
        /// <param name="navMeshAgent">Player nav mesh agent</param>
        /// <param name="fsmSystem">Finite state mashine of the player</param>
        public PlayerRotateState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem)
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        { }


        /// <summary>
        /// Called on player rotate begin
        /// </summary>
        /// <param name="args">Aditional arguments of the new player state. Must be parameter of Vector3 type</param>
        public override void OnStateEnter(params object[] args)
        {
            foreach (var item in args)
            {
                if (item is Vector3)
                    MovePosition = (Vector3)item;
            }
        }


        /// <summary>
        /// Called to check current player state
        /// </summary>
        public override void CheckState()
        { }


        /// <summary>
        /// Called to update player state
        /// </summary>
        public override void UpdateState()
        {
            // Runs the move state's turning step, but ends in idle instead of starting a move.
            ProcessRotation(OnRotationEnd);
        }


        /// <summary>
        /// Called when player is finish rotation
        /// </summary>
        private void OnRotationEnd()
        {
            FsmSystem.PerformTransition<PlayerIdleState>();
        }
    }
}
