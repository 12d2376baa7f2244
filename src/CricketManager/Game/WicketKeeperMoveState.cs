/*
 * Keeper movement state: each update moves the keeper toward the target, and each check returns it
 * to idle once the agent is done. Move types become an animator value: HappyRun gives a random 1
 * or 2, WalkSad gives 1, and any other type gives 0.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.AI;

    public class WicketKeeperMoveState : PlayerMoveState
    {
        private const int cStartHappuRunAnimationIndex = 1;

        private const int cEndHappuRunAnimationIndex = 3;

        private const float cWalkSadValue = 1f;

        public WicketKeeperMoveState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) 
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        {
        }

        public override void CheckState()
        {
            // Checked every frame; once the agent reports that it is done, the keeper goes idle.
            if (AgentIsDone())
            {
                FsmSystem.PerformTransition<PlayerIdleState>();
            }
        }

        public override void UpdateState()
        {
            ProcessMoveToPosition();
        }

        protected override float GetMoveTypeValue(Player.EPlayerMoveType moveType)
        {
            switch (moveType)
            {
                case Player.EPlayerMoveType.HappyRun:
                {
                    // Random.Range with integer arguments excludes the upper bound, so this yields
                    // 1 or 2, never 3.
                    return Random.Range(cStartHappuRunAnimationIndex, cEndHappuRunAnimationIndex);
                }

                case Player.EPlayerMoveType.WalkSad:
                {
                    return cWalkSadValue;
                }
            }

            return 0f;
        }
    }
}
