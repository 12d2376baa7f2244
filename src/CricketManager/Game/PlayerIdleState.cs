using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Player idle state
    /// </summary>
    public class PlayerIdleState : PlayerFsmState
    {
        protected const string cAnimatorIdleTreeNode = "Idle Tree";
        private const float cSpeedDampTime = 0.05f;


        /// <summary>
        /// Idle state constructor
        /// </summary>
        /// <param name="gameObject">Player prefab</param>
        /// <param name="animator">Player animator</param>
        /// <param name="navMeshAgent">Player nav mesh agent</param>
        /// <param name="fsmSystem">Finite state mashine of the player</param>
        public PlayerIdleState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem)
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        { }


        /// <summary>
        /// Called when player go to this state
        /// </summary>
        /// <param name="args">Aditional parameters</param>
        public override void OnStateEnter(params object[] args)
        {
            CurrentSpeed = 0.0f;
            CurrentDirection = 0.0f;
            // Stop is only valid on an agent placed on a NavMesh; calling it otherwise raises an
            // error.
            if (PlayerInfo.PlayerAgent.isOnNavMesh)
                PlayerInfo.PlayerAgent.Stop();

            bool resetIdle = false;
            int idleIndex = -1;
            // Arguments are matched by type, so order does not matter and a later value of the
            // same type wins.
            foreach (var item in args)
            {
                if (item is int)
                    idleIndex = (int)item;
                if (item is bool)
                    resetIdle = (bool)item;
            }

            if (idleIndex == -1)
            {
                var runtimeController = PlayerInfo.PlayerAnimator.runtimeAnimatorController;
                int idleCount = 0;
                if (runtimeController != null)
                {
                    // Counts every clip whose name contains "Idle", so the random index is in [0,
                    // count); with no such clip the index is 0.
                    foreach (var clip in runtimeController.animationClips)
                    {
                        if (clip.name.Contains(cAnimatorIdleParameter))
                            ++idleCount;
                    }
                }
                idleIndex = UnityEngine.Random.Range(0, idleCount);
            }
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorIdleValueParameter, idleIndex);

            if (resetIdle)
            {
                // Jumps straight into the idle tree and zeroes speed and direction with no damping
                // so no move pose blends out.
                PlayerInfo.PlayerAnimator.Play(cAnimatorIdleTreeNode);
                SetupAnimator(0f, 0f, 0f, 0f);
            }
        }


        /// <summary>
        /// Called on check player state
        /// </summary>
        public override void CheckState()
        {
        }


        /// <summary>
        /// Called on update player state
        /// </summary>
        public override void UpdateState()
        {
            // Short damp makes speed fall to zero quickly after a move ends.
            SetupAnimator(0.0f, 0.0f, cSpeedDampTime);
        }
    }
}
