/*
 * Runs a bowler's run-up and delivery as a two-phase state. On entry it takes a target point and a
 * completion callback from the arguments, then sends the player running toward a spot past that
 * point. Each update either keeps moving, or, once the player has crossed the target distance,
 * stops the agent, fires the throw trigger and switches to the throw phase. In the throw phase it
 * polls the throw curve on the animator; at 0.95 or above, with a callback present, it invokes the
 * callback and hands control to PlayerIdleState.
 */
using System;
using UnityEngine;

using UnityEngine.AI;

namespace CricketManager.Game
{
    public class BowlerThrowState : PlayerMoveState
    {
        #region Public methods

        public BowlerThrowState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) : base(gameObject, animator, navMeshAgent, fsmSystem) { }
        public override void OnStateEnter(params object[] args)
        {
            foreach (object arg in args)
            {
                // Arguments are matched by type, so their order does not matter. Fields are not
                // reset between entries, so a missing Vector3 or Action leaves the value from the
                // previous entry in place.
                if (arg is Vector3) _throwPosition = (Vector3)arg;
                if (arg is Action) _endAction = arg as Action;
            }

            _throwState = EBowlerThrowState.Moving;
            MovePosition = _throwPosition;

            float moveSpeed = GetMoveSpeed(Player.EPlayerMoveType.Run);
            float animValue = GetMoveTypeValue(Player.EPlayerMoveType.Run);
            _startPosition = PlayerInfo.CricketPlayer.transform.position;

            _throwDirection = _throwPosition - _startPosition;
            const float cBowlerThrowOffset = 2f;
            // The destination overshoots the throw point by 2 units on the same line. For a start
            // of (0,0,0) and a throw point of (0,0,10), offset is 12 and destination is (0,0,12),
            // so the player is still running when MoveToThrowPosition sees the 10-unit mark
            // crossed.
            float offset = cBowlerThrowOffset + _throwDirection.magnitude;

            Vector3 destination = _startPosition + _throwDirection.normalized * offset;
            MoveType = Player.EPlayerMoveType.Run;

            StartMovePlayer(null, destination, moveSpeed, animValue, 0.5f);
        }
        public override void UpdateState()
        {
            switch (_throwState)
            {
                case EBowlerThrowState.Moving:
                    MoveToThrowPosition();
                    break;
                case EBowlerThrowState.Throw:
                    ProcessThrowBall();
                    break;
            }
        }

        #endregion

        #region Private methods

        private void MoveToThrowPosition()
        {
            ProcessMoveToPosition();

            // This compares the distance covered against the distance to the throw point, not
            // against the destination. In the example above it fires just past 10 units, before
            // the agent reaches 12.
            if ((PlayerInfo.CricketPlayer.transform.position - _startPosition).magnitude > _throwDirection.magnitude)
            {
                PlayerInfo.PlayerAgent.Stop();
                PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorThrow);
                _throwState = EBowlerThrowState.Throw;
            }
        }
        private void ProcessThrowBall()
        {
            float value = PlayerInfo.PlayerAnimator.GetFloat(cAnimatorThrowCurve);
            SetupNavAgent();

            const float cValueToEnableAnimation = 0.95f;
            // The state leaves only when a callback exists. Without one it keeps polling in the
            // throw phase on every update.
            if (value < cValueToEnableAnimation || _endAction == null)
            {
                return;
            }

            _endAction.Invoke();
            FsmSystem.PerformTransition<PlayerIdleState>();
        }

        #endregion

        #region Nested members

        /// <summary>
        /// Moving lasts until the throw distance is crossed, and Throw lasts until the curve
        /// completes.
        /// </summary>
        private enum EBowlerThrowState
        {
            Moving,
            Throw,
        }

        #endregion

        #region Fields

        private const string cAnimatorThrow             = "Throw";

        private Action _endAction;
        private Vector3 _throwDirection;
        private EBowlerThrowState _throwState;
        private Vector3 _throwPosition;
        private Vector3 _startPosition;

        #endregion
    }
}
