/*
 * Keeper catch state. On entry it copies the ball, hand point, preset and callback from the catch
 * record, decides whether the keeper must first turn toward the ball, and starts in WaitBall. Each
 * frame runs whichever step _updateAction holds. WaitBall turns the keeper if needed and counts
 * CatchTime down, then fires the catch animation and switches to Catch, which snaps the keeper to
 * the pose stored by SetFixedPosition. When Catched is reached, it lowers the wait flag and either
 * runs the callback or returns the keeper to idle.
 */
namespace CricketManager.Game
{
    using System;
    using UnityEngine;
    using UnityEngine.AI;

    public class WicketKeeperCatchState : FieldPlayerCatchState
    {
        /// <summary>
        /// Bool raised while the keeper stands facing the ball; it is lowered while turning and
        /// after the catch.
        /// </summary>
        private const string cAnimatorWaitBall = "WaitBall";

        /// <summary>
        /// Threshold on the cosine between the keeper's forward and the direction to the ball. 0.75
        /// is about 41 degrees, so a ball further off to the side makes the keeper turn first; a
        /// ball straight to the side gives 0 and triggers a turn.
        /// </summary>
        private const float cMinDotValueToRotate = 0.75f;

        private const float cTransitionLength = 0.25f;

        /// <summary>
        /// The step run each frame; it is null until the first entry, so UpdateState does nothing
        /// before then.
        /// </summary>
        private Action _updateAction;

        private Action _onCatchAction;

        private bool _isRotate;

        public WicketKeeperCatchState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) 
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        {
            CatchTransitionAnimationLength = cTransitionLength;
        }

        public override void OnStateEnter(params object[] args)
        {
            // Scans the arguments by type. With several catch records the last one wins; with
            // none, the fields keep their earlier values.
            foreach (var obj in args)
            {
                if (obj is FieldPlayerCatchInfo)
                {
                    var catchInfo = (FieldPlayerCatchInfo)obj;
                    Ball = catchInfo.CricketBall;
                    BallHandPoint = catchInfo.HandPoint;
                    PlayerSocketInfo = catchInfo.SocketInfo;
                    _onCatchAction = catchInfo.Callback;
                }
            }

            var forwardDirection = PlayerInfo.CricketPlayer.transform.forward;
            var fromButToBallDirection = Ball.BallTransform.position - PlayerInfo.CricketPlayer.transform.position;
            // A ball exactly at the keeper's position normalizes to a zero vector, which gives 0
            // and so a turn.
            var dotValue = Vector3.Dot(forwardDirection, fromButToBallDirection.normalized);
            _isRotate = dotValue < cMinDotValueToRotate;

            MoveTransform = Ball.BallTransform;

            SetPlayerState(EFieldPlayerCatchState.WaitBall);
            // Raised only when no turn is needed; WaitBall lowers it during a turn and
            // OnPlayerRotated raises it again.
            PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, !_isRotate);
        }

        public override void CheckState()
        {
        }

        public override void UpdateState()
        {
            if (_updateAction != null)
            {
                _updateAction();
            }
        }

        public override void OnStateExit()
        {
        }

        protected override void SetPlayerState(EFieldPlayerCatchState state)
        {
            switch (state)
            {
                case EFieldPlayerCatchState.WaitBall:
                {
                    _updateAction = WaitBall;
                    break;
                }

                case EFieldPlayerCatchState.Catch:
                {
                    // Snaps the keeper to the pose stored by SetFixedPosition, discarding any
                    // drift from turning.
                    PlayerInfo.CricketPlayer.transform.position = FixedPosition;
                    PlayerInfo.CricketPlayer.transform.rotation = FixedRotation;
                    _updateAction = PlayCatchAnimation;
                    break;
                }

                case EFieldPlayerCatchState.Catched:
                {
                    // With a callback, the caller decides the next state; without one, the keeper
                    // returns to idle.
                    PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, false);
                    if (_onCatchAction != null)
                    {
                        _onCatchAction();
                    }
                    else
                    {
                        FsmSystem.PerformTransition<PlayerIdleState>();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Turning and the countdown run side by side. ProcessRotation is called every frame while
        /// _isRotate holds, and CatchTime keeps falling meanwhile, so the catch can start before
        /// the turn finishes.
        /// </summary>
        private void WaitBall()
        {
            if (_isRotate)
            {
                PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, false);
                ProcessRotation(OnPlayerRotated);
            }

            if (CatchTime > 0)
            {
                CatchTime -= Time.deltaTime;
            }
            else
            {
                // Ends any turn in progress, stops the agent and zeroes the speed before the catch
                // trigger fires.
                _isRotate = false;
                PlayerInfo.PlayerAgent.Stop();
                CurrentDirection = 0;
                CurrentSpeed = 0;
                PlayerInfo.PlayerAnimator.SetFloat(cAnimatorSpeedParam, CurrentSpeed);
                // The preset's integer index becomes the catch float, for example 5 for the
                // right-hand preset.
                PlayerInfo.PlayerAnimator.SetFloat(cAnimatorCatchValue, PlayerSocketInfo.AnimationInfo.AnimationIndex);
                PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorCatch);
                PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, true);
                Debug.Log("SetPlayerState Catch");
                // Replaces _updateAction, so from the next frame the catch animation step runs
                // instead.
                SetPlayerState(EFieldPlayerCatchState.Catch);
            }
        }

        /// <summary>
        /// Called by ProcessRotation once the keeper faces the ball: it stops further turning,
        /// raises WaitBall and zeroes the movement parameters.
        /// </summary>
        private void OnPlayerRotated()
        {
            Debug.Log("OnPlayerRotated");
            _isRotate = false;
            PlayerInfo.PlayerAnimator.SetBool(cAnimatorWaitBall, true);
            CurrentSpeed = 0;
            CurrentDirection = 0;
            SetupAnimator(CurrentSpeed, CurrentDirection, 0, 0);
        }
    }
}
