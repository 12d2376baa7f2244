using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Player walk and run state class
    /// </summary>
    public class PlayerMoveState : PlayerFsmState
    {
        // the radius of the field in metres
        private const float cFieldRadius = 57.0f;
        /// <summary>
        /// Stopping distance given to the agent; arrival is declared within half a metre.
        /// </summary>
        private const float cMinDistanceToStop = 0.5f;
        // значение ну очень большое, в нашем случае анимации совпадают, если значения больше, то мы можем не поместиться в бег
        private const float cMinDotDifference = 0.75f;
        
        protected Player.EPlayerMoveType MoveType { get; set; }
        protected Vector3 MovePosition { get; set; }
        protected Transform MoveTransform { get; set; }

        // this very important variable save player move state, at first player player will rotate, then move
        private enum EPlayerMoveState
        {
            Rotate,
            Moving,
        }
        // Current player move state
        private EPlayerMoveState _moveState;


        /// <summary>
        /// Constructor of player move state
        /// </summary>
        /// <param name="gameObject">Player prefab</param>
        /// <param name="animator">Player animator</param>
        /// <param name="navMeshAgent">Player nav mesh agent</param>
        /// <param name="fsmSystem">Finite state mashine of the player</param>
        public PlayerMoveState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem)
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        { }


        /// <summary>
        /// Called when player go to this state
        /// </summary>
        /// <param name="args">Aditional parameters</param>
        public override void OnStateEnter(params object[] args)        
        { 
            foreach (var item in args)
            {
                // A Vector3 clears any previous transform target so a stale transform from an
                // earlier move is not followed.
                if (item is Vector3)
                {
                    MovePosition = (Vector3)item;
                    MoveTransform = null;
                }
                if (item is Transform)
                    MoveTransform = item as Transform;
                if (item is Player.EPlayerMoveType)
                    MoveType = (Player.EPlayerMoveType)item;
            }

            // we need the positon or the transfom because transform in the Nav mesh agent target can be changed if it is out of nav mesh
            Vector3 position = MoveTransform == null ? MovePosition : MoveTransform.position;
            // if destination position is close, we should rotato to this position for more good-looking
            if (IsPositionClose(position))
                _moveState = EPlayerMoveState.Rotate;
            else 
                PrepareForMoving();
        }


        /// <summary>
        /// Called on check player state
        /// </summary>
        public override void CheckState()
        { }


        /// <summary>
        /// Called on update player state
        /// </summary>
        public override void UpdateState()
        {
            switch (_moveState)
            {
                case EPlayerMoveState.Rotate:
                    ProcessRotation(PrepareForMoving);
                    break;
                case EPlayerMoveState.Moving:
                    ProcessMoveToPosition();
                    // we are reach end point. stop the player
                    if (AgentIsDone() || !IsPlayerInsideField())
                        FsmSystem.PerformTransition<PlayerIdleState>();
                    break;
            }
        }


        /// <summary>
        /// Start process of player moving
        /// </summary>
        /// <param name="moveType">Type of player movement</param>
        protected void StartMovePlayer(Transform endPoint, Vector3 endPosition, float moveSpeed, float moveTypeValue, float distanceToStop)
        {
            MoveTransform = endPoint;
            MovePosition = endPosition;
            // Clearing the old path first keeps remainingDistance from an earlier move from ending
            // this one at once.
            PlayerInfo.PlayerAgent.ResetPath();
            PlayerInfo.PlayerAgent.SetDestination(MovePosition);
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorDirectionValue, moveTypeValue);
            CurrentSpeed = moveSpeed;
            CurrentDirection = moveTypeValue;
            PlayerInfo.PlayerAgent.stoppingDistance = distanceToStop;
        }

        /// <summary>
        /// Process the player moving to position
        /// </summary>
        protected void ProcessMoveToPosition()
        {
            // A transform target is re-sent every frame so the player follows it as it moves.
            if (MoveTransform != null)
                PlayerInfo.PlayerAgent.SetDestination(MoveTransform.position);

            CurrentSpeed = GetMoveSpeed(MoveType);
            SetupAnimator(CurrentSpeed, CurrentDirection);
            SetupNavAgent();
        }


        /// <summary>
        /// Process the player rotation to position
        /// </summary>
        /// <param name="onRotationEnd">Delegate on player rotation end</param>
        protected void ProcessRotation(System.Action onRotationEnd)
        {
            // Root motion is off while turning so the turn animation cannot move the player off
            // its spot; it is restored once facing is close enough.
            PlayerInfo.PlayerAnimator.applyRootMotion = false;
            // we need the positon or the transfom because transform in the Nav mesh agent target can be changed if it is out of nav mesh
            Vector3 position = MoveTransform == null ? MovePosition : MoveTransform.position;
            var oldDirection = PlayerInfo.CricketPlayer.transform.forward;
            oldDirection.y = 0.0f;

            var newDirection = GetNormalizedDirection(position);
            var angleQ = Quaternion.LookRotation(newDirection); 

            // Frame-rate dependent easing toward the target; the factor of 3 only shapes how fast
            // it settles.
            PlayerInfo.CricketPlayer.transform.rotation = Quaternion.Lerp(PlayerInfo.CricketPlayer.transform.rotation, angleQ, Time.deltaTime * 3.0f); 

            // Turning ends when facing is within about 41 degrees of the target (cos ≈ 0.75), not
            // exactly on it.
            float dot = Vector3.Dot(oldDirection.normalized, newDirection); 
            if (dot > cMinDotDifference)
            {
                PlayerInfo.PlayerAnimator.applyRootMotion = true;
                if (onRotationEnd != null)
                {
                    onRotationEnd();
                    return;
                }
            }

            CurrentDirection = FindAngle(newDirection);
            CurrentSpeed = cAnimatorMinSpeedValue;
            SetupAnimator(CurrentSpeed, CurrentDirection);
        }


        /// <summary>
        /// Prepare for player moving
        /// </summary>
        private void PrepareForMoving()
        {
            _moveState = EPlayerMoveState.Moving;
            // reset the animator set up
            SetupAnimator(0f, 0f, 0f, 0f);
            CurrentSpeed = GetMoveSpeed(MoveType);
            float moveTypeValue = GetMoveTypeValue(MoveType);
            StartMovePlayer(MoveTransform, MovePosition, CurrentSpeed, moveTypeValue, cMinDistanceToStop);
        }


        /// <summary>
        /// Check the target position is close and we shuld rotate to reach this position
        /// </summary>
        /// <param name="position">End position</param>
        /// <returns>True and false</returns>
        private bool IsPositionClose(Vector3 position)
        {
            float distance = Vector3.Distance(PlayerInfo.CricketPlayer.transform.position, position);
            position.y = 0.0f;
            var up = GetNormalizedDirection(position);
            float dotproduct = Vector3.Dot(PlayerInfo.CricketPlayer.transform.forward, up);
            // Close means under 3 m away and not already facing it within about 41 degrees.
            return distance < 3.0f && dotproduct <= cMinDotDifference;
        }


        /// <summary>
        /// Check is player in field
        /// </summary>
        /// <returns>True and false'</returns>
        private bool IsPlayerInsideField()
        {
            // FieldCenter is never assigned in these classes, so it is the zero vector.
            float distance = Vector3.Distance(FieldCenter, PlayerInfo.CricketPlayer.transform.position);
            return distance <= cFieldRadius;
        }
    }
}
