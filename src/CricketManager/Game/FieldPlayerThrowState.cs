/*
 * Plays a fielder's throw. On entry it reads an optional callback and an AnimationInfo, sets the
 * animator's throw selector to that info's index, and resets the throw curve. If the player is not
 * facing the world origin and the index is not 2, it rotates first, then triggers the throw.
 * Otherwise it triggers the throw at once. While throwing it polls the throw curve and, once the
 * curve exceeds 0.95, fires the callback and moves to PlayerIdleState with an argument of 2.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CricketManager.Game
{
    public class FieldPlayerThrowState : PlayerMoveState
    {
        #region Public methods

        public FieldPlayerThrowState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) : base(gameObject, animator, navMeshAgent, fsmSystem) { }
        public override void OnStateEnter(params object[] args)
        {
            // Without an AnimationInfo the index stays 0 and the animator's selector keeps its
            // previous value. _throwAction likewise persists from an earlier entry if no Action is
            // passed.
            float animIndex = 0f;
            foreach (object arg in args)
            {
                if (arg is Action) _throwAction = arg as Action;
                if (arg is AnimationInfo)
                {
                    animIndex = ((AnimationInfo)arg).AnimationIndex;
                    PlayerInfo.PlayerAnimator.SetFloat(cAnimatorThrowValue, animIndex);
                }
            }

            CurrentSpeed = 0f;
            // Resetting the curve stops a value left above 0.95 by a previous throw from ending
            // this one on its first update.
            PlayerInfo.PlayerAnimator.SetFloat(cAnimatorThrowCurve, 0f);

            const float cAnimatorThrowUpIndex = 2f;
            // Index 2 is the ThrowUp entry in FieldPlayer's table, and it is thrown without
            // turning first.
            if (!IsPlayerLookAtCenter() && !Mathf.Approximately(animIndex, cAnimatorThrowUpIndex))
            {
                MoveTransform = null;
                MovePosition = Vector3.zero;
                _throwState = EPlayerThrowState.Rotate;
            }
            else
            {
                _throwState = EPlayerThrowState.Throw;
                PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorThrow);
            }
        }
        public override void UpdateState()
        {
            switch (_throwState)
            {
                case EPlayerThrowState.Rotate:
                    // RotatePlayer is handed to ProcessRotation. It zeroes movement and starts the
                    // throw.
                    ProcessRotation(RotatePlayer);
                    break;
                case EPlayerThrowState.Throw:
                    // The animator's movement inputs are zeroed on every frame of the throw.
                    SetupAnimator(0f, 0f, 0f, 0f);
                    UpdateThrow();
                    break;
            }
        }

        #endregion

        #region Private methods

        private void UpdateThrow()
        {
            float value = PlayerInfo.PlayerAnimator.GetFloat(cAnimatorThrowCurve);
            const float cValueToEnableAnimation = 0.95f;
            if (value > cValueToEnableAnimation)
            {
                // The callback runs before the transition, so it still sees this state as current.
                _throwAction?.Invoke();
                const int cAnimatorIdleValue = 2;
                FsmSystem.PerformTransition<PlayerIdleState>(cAnimatorIdleValue);
            }
        }
        private bool IsPlayerLookAtCenter()
        {
            // The field centre is taken as the world origin, with height included. A player at
            // (10,0,0) facing -X gets a dot of 1 and counts as facing it. A dot above 0.9 allows
            // about 25.8 degrees off, and at the origin itself the zero vector gives 0, so the
            // check is false.
            Vector3 viewDirection = Vector3.zero - PlayerInfo.CricketPlayer.transform.position;
            float dotResult = Vector3.Dot(viewDirection.normalized, PlayerInfo.CricketPlayer.transform.forward);
            const float cMinRotationDifference = 0.9f;
            return dotResult > cMinRotationDifference;
        }
        /// <summary>
        /// Speed and direction are zeroed before the trigger so the throw starts from standstill.
        /// </summary>
        private void RotatePlayer()
        {
            CurrentSpeed = 0f;
            CurrentDirection = 0f;
            SetupAnimator(CurrentSpeed, CurrentDirection, 0f, 0f);

            PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorThrow);
            _throwState = EPlayerThrowState.Throw;
        }
        #endregion

        #region Nested members

        /// <summary>
        /// Rotate is used only when the player must turn first, and Throw runs until the curve
        /// passes 0.95.
        /// </summary>
        private enum EPlayerThrowState
        {
            Rotate,
            Throw,
        }

        #endregion

        #region Fields

        private const string cAnimatorThrow             = "Throw";
        private const string cAnimatorThrowValue        = "Throw value";

        private Action _throwAction;
        private EPlayerThrowState _throwState;

        #endregion
    }
}
