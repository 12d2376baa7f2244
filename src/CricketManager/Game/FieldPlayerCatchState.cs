/*
 * Runs a fielder's catch or pickup of the ball as a small sub-state machine inside one FSM state.
 * OnStateEnter takes the ball, hand point, socket, pickup type and callback, stops the agent and
 * picks a path. Each sub-state swaps the delegate that UpdateState calls every frame. On the Catch
 * path the player is pinned to the pose stored by SetFixedPosition, so that call must come before
 * the catch state is entered. The player counts CatchTime down, fires the catch trigger, waits for
 * the ball to come to rest and parents it to the hand. On the Pickup path the player runs after
 * the ball, starts the pickup within 2 units, and attaches the ball once the animator's pickup
 * curve passes 0.95.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    /// <summary>
    /// Catch or pickup of the ball: Catch holds a fixed pose and counts down to the catch
    /// animation; Pickup runs to the ball and picks it up when close.
    /// </summary>
    public class FieldPlayerCatchState : PlayerMoveState
    {
        #region Public methods

        /// <summary>
        /// The transition length is taken from cCatchTransitionLength (0.1).
        /// </summary>
        public FieldPlayerCatchState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) : base(gameObject, animator, navMeshAgent, fsmSystem)
        {
            CatchTransitionAnimationLength = cCatchTransitionLength;
        }
        public override void OnStateEnter(params object[] args)
        {
            // Ball and the other values persist from the previous entry if no FieldPlayerCatchInfo
            // is passed.
            foreach (object arg in args)
            {
                // Only FieldPlayerCatchInfo arguments are read and any others are ignored; if
                // several are passed, the last one wins.
                if (arg is FieldPlayerCatchInfo catchInfo)
                {
                    Ball = catchInfo.CricketBall;
                    BallHandPoint = catchInfo.HandPoint;
                    PlayerSocketInfo = catchInfo.SocketInfo;
                    _onCatchAction = catchInfo.Callback;

                    _pickupType = catchInfo.CatchType;
                }
            }

            // With no ball, the agent is not stopped and no sub-state is selected for this entry.
            if (Ball == null)
            {
                return;
            }

            PlayerInfo.PlayerAgent.Stop();
            SelectCatchingType();
        }
        public override void OnStateExit()
        {
            base.OnStateExit();
            // Root motion is turned off for catches, so it must be restored on every exit path.
            PlayerInfo.PlayerAnimator.applyRootMotion = true;
        }
        public override void UpdateState()
        {
            _updateAction?.Invoke();
        }
        /// <summary>
        /// Stores the pose that CheckBallDistance enforces each frame and the delay before the
        /// catch trigger. For example, a moveTime of 1.2 with an ActionTime of 0.5 gives a
        /// CatchTime of 0.7 seconds.
        /// </summary>
        public void SetFixedPosition(Vector3 fixedPosition, Quaternion fixedRotation, float moveTime, float actionTime)
        {
            FixedRotation = fixedRotation;
            FixedPosition = fixedPosition;
            // Can be negative when the ball arrives sooner than the animation lead time; the catch
            // then triggers at once.
            CatchTime = moveTime - actionTime;
            Debug.Log("CatchTime : " + CatchTime);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// This is the update delegate of the Catch sub-state, which is installed after the catch
        /// trigger has fired.
        /// </summary>
        protected void PlayCatchAnimation()
        {
            // Waits each frame until the ball has come to rest before attaching it to the hand.
            if (Ball.BallState != EBallState.Idle)
            {
                return;
            }

            Ball.SetParent(BallHandPoint);
            SetPlayerState(EFieldPlayerCatchState.Catched);
        }
        protected void CheckBallDistance()
        {
            // Position and rotation are forced each frame so root motion or the agent cannot drift
            // the player off the computed catch point.
            PlayerInfo.CricketPlayer.transform.position = FixedPosition;
            PlayerInfo.CricketPlayer.transform.rotation = FixedRotation;

            // For example, a CatchTime of 0.7 at 60 frames per second takes about 42 frames to
            // count down, and the pose is re-pinned on every one of them.
            if (CatchTime > 0.0f)
            {
                CatchTime -= Time.deltaTime;
                return;
            }
            PlayerInfo.PlayerAgent.Stop();

            CurrentDirection = 0f;
            CurrentSpeed = 0f;
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorSpeedParam, CurrentSpeed);

            // The socket's AnimationIndex is sent as a float so the animator can pick the catch
            // clip; for example, OnFly Right sends 6.
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorCatchValue, PlayerSocketInfo.AnimationInfo.AnimationIndex);
            PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorCatch);
            PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, false);

            SetPlayerState(EFieldPlayerCatchState.Catch);
        }
        /// <summary>
        /// A new delegate runs from the next UpdateState call. Catched installs no delegate and
        /// acts at once, either by invoking the callback or by moving to the idle state with the
        /// value 2.
        /// </summary>
        protected virtual void SetPlayerState(EFieldPlayerCatchState state)
        {
            switch (state)
            {
                case EFieldPlayerCatchState.RunToBall:
                    _updateAction = ProcessRunToBall;
                    break;
                case EFieldPlayerCatchState.Catch:
                    _updateAction = PlayCatchAnimation;
                    break;
                case EFieldPlayerCatchState.Catched:
                    // With a callback the caller decides the next state; otherwise the player
                    // returns to idle.
                    if (_onCatchAction != null)
                    {
                        _onCatchAction();
                    }
                    else
                    {
                        const int cAnimatorIdleValue = 2;
                        FsmSystem.PerformTransition<PlayerIdleState>(cAnimatorIdleValue);
                    }
                    break;
                case EFieldPlayerCatchState.WaitBall:
                    _updateAction = CheckBallDistance;
                    break;
                case EFieldPlayerCatchState.Pickup:
                    _updateAction = PickupBall;
                    break;
            }
        }

        #endregion

        #region Nested members

        /// <summary>
        /// These are the internal phases of one catch. RunToBall leads to Pickup, and WaitBall
        /// leads to Catch; both paths finish in Catched.
        /// </summary>
        protected enum EFieldPlayerCatchState
        {
            RunToBall,
            WaitBall,
            Catch,
            Pickup,
            Catched,
        }

        /// <summary>
        /// This is the payload that OnStateEnter looks for in its args. CatchType selects the Catch
        /// or Pickup path.
        /// </summary>
        public struct FieldPlayerCatchInfo
        {
            public Ball CricketBall;
            public Transform HandPoint;
            public PlayerSocketInfo SocketInfo;
            public FieldPlayer.EPlayerBallPickupType CatchType;
            public Action Callback;
        }

        #endregion

        #region Properties

        protected Ball Ball { get; set; }
        protected PlayerSocketInfo PlayerSocketInfo { get; set; }
        protected Transform BallHandPoint { get; set; }

        protected float CatchTransitionAnimationLength { get; set; }

        /// <summary>
        /// Holds the seconds left before the catch trigger fires. CheckBallDistance reduces it by
        /// Time.deltaTime each frame.
        /// </summary>
        protected float CatchTime { get; set; }
        protected Vector3 FixedPosition { get; set; }
        protected Quaternion FixedRotation { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// The animator's "Pickup curve" float is the signal for when the hand reaches the ball.
        /// The ball is snapped to the hand's origin at that moment.
        /// </summary>
        private void PickupBall()
        {
            float animCurve = PlayerInfo.PlayerAnimator.GetFloat(cAnimatorPickupCurve);
            const float cValueToEnableAnimation = 0.95f;
            if (animCurve > cValueToEnableAnimation)
            {
                Ball.BallTransform.parent = BallHandPoint;
                Ball.BallTransform.localPosition = Vector3.zero;

                SetPlayerState(EFieldPlayerCatchState.Catched);
            }
        }
        /// <summary>
        /// Runs every frame while chasing the ball. It re-issues the destination, updates the agent
        /// and blends the animator using the current speed and direction.
        /// </summary>
        private void ProcessRunToBall()
        {
            // A moving ball transform is followed in preference to the fixed position.
            PlayerInfo.PlayerAgent.SetDestination(MoveTransform != null ? MoveTransform.position : MovePosition);
            SetupNavAgent();
            const float cRotationSpeed = 0.5f;
            const float cMoveSpeedCoefficient = 0.2f;
            SetupAnimator(CurrentSpeed, CurrentDirection, cMoveSpeedCoefficient, cRotationSpeed);

            // The distance is measured to the ball's live position, so a rolling ball is tracked.
            float distance = Vector3.Distance(PlayerInfo.CricketPlayer.transform.position, Ball.BallTransform.position);

            const float cDistance = 2f;
            // Pickup begins within 2 units of the ball, not at the nav destination.
            if (distance < cDistance)
            {
                CurrentSpeed = 0f;
                CurrentDirection = 0f;

                PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorPickup);
                SetPlayerState(EFieldPlayerCatchState.Pickup);
            }
        }
        private void SelectCatchingType()
        {
            switch (_pickupType)
            {
                case FieldPlayer.EPlayerBallPickupType.Catch:
                    PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, true);
                    SetPlayerState(EFieldPlayerCatchState.WaitBall);
                    // Set after entering WaitBall so the pinned position is not undone by
                    // animation.
                    PlayerInfo.PlayerAnimator.applyRootMotion = false;
                    break;
                case FieldPlayer.EPlayerBallPickupType.Pickup:
                {
                    // Pickup always uses the run speed and animation value. A stopping distance of
                    // 1 lies inside the 2-unit pickup radius, so the pickup trigger can fire
                    // before the agent halts.
                    float moveSpeed = GetMoveSpeed(Player.EPlayerMoveType.Run);
                    float animValue = GetMoveTypeValue(Player.EPlayerMoveType.Run);

                    const float cPickupStoppingDistance = 1f;
                    StartMovePlayer(Ball.BallTransform, Ball.Destination, moveSpeed, animValue, cPickupStoppingDistance);
                    PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, false);

                    SetPlayerState(EFieldPlayerCatchState.RunToBall);
                    break;
                }
            }
        }
        /// <summary>
        /// Applies the socket offset in the player's local axes, as FieldPlayer.CalculateThrowPoint
        /// does, but uses the socket stored on entry and sets no timing.
        /// </summary>
        private Vector3 CalculateThrowPoint()
        {
            Vector3 calculatedThrowPosition = PlayerInfo.CricketPlayer.transform.position;
            Vector3 catchPointPosition = PlayerSocketInfo.SocketPosition;
            calculatedThrowPosition += PlayerInfo.CricketPlayer.transform.right * catchPointPosition.x;
            calculatedThrowPosition += PlayerInfo.CricketPlayer.transform.up * catchPointPosition.y;
            calculatedThrowPosition += PlayerInfo.CricketPlayer.transform.forward * catchPointPosition.z;

            return calculatedThrowPosition;
        }

        #endregion

        #region Fields

        protected const string cAnimatorCatch           = "Catch";
        protected const string cAnimatorCatchValue      = "CatchValue";

        private const string cAnimatorPickup            = "Pickup";
        private const string cAnimatorPickupCurve       = "Pickup curve";
        private const string cAnimatorWaitBall          = "WaitBall";

        private const int cAnimatorIdleValue            = 2;
        private const float cCatchTransitionLength      = 0.1f;
        private const float cPickupTransitionLength     = 0.05f;

        /// <summary>
        /// This callback is replaced on each entry that brings a FieldPlayerCatchInfo. It is
        /// invoked once, when the catch or pickup completes.
        /// </summary>
        private Action _onCatchAction;
        private Action _updateAction;

        /// <summary>
        /// Idle and Stay share the value of Catch, and Move and AfterHand share the value of
        /// Pickup, so SelectCatchingType's two cases cover all of them.
        /// </summary>
        private FieldPlayer.EPlayerBallPickupType _pickupType;
        #endregion
    }
}
