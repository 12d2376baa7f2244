using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Base class for player states
    /// </summary>
    public abstract class PlayerFsmState
    {
        protected const string cAnimatorThrowCurve = "Throw curve";
        /// <summary>
        /// Speed values are animator blend parameters, not metres per second; a walk drives the
        /// blend at a tenth of a run.
        /// </summary>
        protected const float cWalkSpeed = 0.1f;
        protected const float cRunSpeed = 1.0f;
        protected const string cAnimatorSpeedParam = "Speed";
        protected const string cAnimatorDirectionValue = "Direction";
        protected const string cAnimatorIdleValueParameter = "IdleValue";
        protected const string cAnimatorIdleParameter = "Idle";
        /// <summary>
        /// Negative speed is sent while turning on the spot so the blend tree can pick a turn clip
        /// instead of a walk.
        /// </summary>
        protected const float cAnimatorMinSpeedValue = -0.1f;

        private const float cSpeedDampTime = 0.2f;
        private const float cAngleDampTime = 0.5f;
        private const float cWalkSadValue = 1f;

        protected Vector3 FieldCenter { get; set; }
        protected PlayerModelComponentsInfo PlayerInfo { get; set; }
        protected float CurrentSpeed { get; set; }
        protected float CurrentDirection { get; set; }
        protected FsmSystem FsmSystem { get; set; }


        /// <summary>
        /// Called on check player state
        /// </summary>
        public abstract void CheckState();


        /// <summary>
        /// Called on update player state
        /// </summary>
        public abstract void UpdateState();


        /// <summary>
        /// PlayerFsmState base class constructor
        /// </summary>
        /// <param name="gameObject">Player prefab</param>
        /// <param name="animator">Player animator</param>
        /// <param name="navMeshAgent">Player nav mesh agent</param>
        /// <param name="fsmSystem">Finite state mashine of the player</param>
        public PlayerFsmState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem)
        {
            PlayerInfo = new PlayerModelComponentsInfo { 
                CricketPlayer = gameObject,
                PlayerAnimator = animator,
                PlayerAgent = navMeshAgent
            };
            FsmSystem = fsmSystem;
        }


        /// <summary>
        /// Called when player go to this state
        /// </summary>
        /// <param name="args">Aditional parameters</param>
        public virtual void OnStateEnter(params object[] args)
        { }


        /// <summary>
        /// Called when player exit from this state
        /// </summary>
        public virtual void OnStateExit()
        { }


        /// <summary>
        /// Sets velocity of the nav mesh agent. It need to sync nav mesh agent and root motion of animation
        /// </summary>
        protected void SetupNavAgent()
        {
            // The agent follows the animation's root motion: its velocity is set from the
            // animator's frame delta over the frame time rather than the agent driving the model.
            if (Time.deltaTime > 0f)
                PlayerInfo.PlayerAgent.velocity = PlayerInfo.PlayerAnimator.deltaPosition / Time.deltaTime;
        }


        /// <summary>
        /// Normalized target position
        /// </summary>
        /// <param name="lookPoint"></param>
        /// <returns></returns>
        protected Vector3 GetNormalizedDirection(Vector3 lookPoint)
        {
            // Height of the target is dropped but the player's own height is not, so the result
            // keeps any vertical offset of the player.
            lookPoint.y = 0.0f;
            var up = lookPoint - PlayerInfo.CricketPlayer.transform.position;
            // Returns zero when the target is directly above or below the player.
            return up.normalized;
        }


        /// <summary>
        /// Setup speed in accordance with player move type
        /// </summary>
        /// <param name="moveType">Type of player movement</param>
        /// <returns>Move speed</returns>
        protected virtual float GetMoveSpeed(Player.EPlayerMoveType moveType)
        {
            // Run and HappyRun keep the default of 1, which equals cRunSpeed.
            float moveSpeed = 1.0f;
            switch (moveType)
            {
                case Player.EPlayerMoveType.Walk: 
                case Player.EPlayerMoveType.WalkSad:
                    moveSpeed = cWalkSpeed;
                    break;
            }
            return moveSpeed;
        }


        /// <summary>
        /// Setup 'direction' animator's parameter in accondance with move type
        /// </summary>
        /// <param name="moveType">Type of player movement</param>
        /// <returns>Value of 'direction' parameter</returns>
        protected virtual float GetMoveTypeValue(Player.EPlayerMoveType moveType)
        {
            switch (moveType)
            {
                case Player.EPlayerMoveType.WalkSad:
                    return cWalkSadValue;
            }
            // Every move type but WalkSad plays with direction 0.
            return 0.0f;
        }


        /// <summary>
        /// Setup the animator
        /// </summary>
        /// <param name="speed">Player speed</param>
        /// <param name="angle">Player angle</param>
        /// <param name="speedDamp">Speed param damp time</param>
        /// <param name="angleDamp">Angle param damp time</param>
        protected void SetupAnimator(float speed, float angle, float speedDamp = cSpeedDampTime, float angleDamp = cAngleDampTime)
        {
            // Damped SetFloat eases the parameters toward the target each frame; passing 0 damp
            // sets them at once.
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorSpeedParam, speed, speedDamp, Time.deltaTime);
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorDirectionValue, angle, angleDamp, Time.deltaTime);
        }


        /// <summary>
        /// Check NavMeshAgent status
        /// </summary>
        /// <returns>True if player is reach stop distance</returns>
        protected bool AgentIsDone()
        {
            // While a path is still being computed remainingDistance is not reliable, so pending
            // paths never count as done.
            return !PlayerInfo.PlayerAgent.pathPending && AgentStopping();
        }


        /// <summary>
        /// Check is NavMeshAgent reach stop point
        /// </summary>
        /// <returns>True and false</returns>
        protected bool AgentStopping()
        {
            return PlayerInfo.PlayerAgent.remainingDistance <= PlayerInfo.PlayerAgent.stoppingDistance;
        }


        /// <summary>
        /// Calculate dot product of player forward and target position
        /// </summary>
        /// <param name="toDirection"></param>
        /// <returns></returns>
        protected float FindAngle(Vector3 toDirection)
        {
            // Returns only the side as -1 or 1, not an angle; Mathf.Sign gives 1 for a dot of
            // exactly 0.
            var sign = Mathf.Sign(Vector3.Dot(toDirection, PlayerInfo.CricketPlayer.transform.right));
            return sign;
        }
    }
}
