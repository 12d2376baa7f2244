/*
 * Wicket-hitting state for the keeper. On entry it takes the wicket object and an optional
 * callback from the arguments and fires the HitWicket trigger. Each update reads the animator's
 * Hit curve float. The first time the value exceeds 0.95, it knocks the wicket's rigidbodies loose
 * and then runs the callback or returns the keeper to idle; _isWicketHitted stops this from
 * repeating.
 */
namespace CricketManager.Game
{
    using System;
    using UnityEngine;
    using UnityEngine.AI;

    public class WicketKeeperHitState : PlayerMoveState
    {
        private const string cAnimatorHitWicket = "HitWicket";

        private const string cAnimatorHitCurve = "Hit curve";

        private const float cValueToEnableAnimation = 0.95f;

        private const float cForceMultiplier = 3f;

        private GameObject _wicketToHit;

        private Action _onHitAction;

        private bool _isWicketHitted;

        public WicketKeeperHitState(GameObject gameObject, Animator animator, NavMeshAgent navMeshAgent, FsmSystem fsmSystem) 
            : base(gameObject, animator, navMeshAgent, fsmSystem)
        {
        }

        public override void OnStateEnter(params object[] args)
        {
            // Arguments are matched by type, and the last of each kind wins. A null argument
            // matches neither test, so it leaves the field unchanged.
            foreach (var obj in args)
            {
                if (obj is GameObject)
                {
                    _wicketToHit = obj as GameObject;
                }

                if (obj is Action)
                {
                    _onHitAction = obj as Action;
                }
            }

            // Cleared on each entry so that every entry can knock the wicket down once.
            _isWicketHitted = false;
            PlayerInfo.PlayerAnimator.SetTrigger(cAnimatorHitWicket);    
        }

        public override void CheckState()
        {
        }

        public override void UpdateState()
        {
            PlayHitAnimation();
        }

        public void PlayHitAnimation()
        {
            var hitCurveValue = PlayerInfo.PlayerAnimator.GetFloat(cAnimatorHitCurve);
            // The curve must exceed 0.95 strictly; the flag blocks a second hit on later frames
            // while the curve stays high.
            if (hitCurveValue > cValueToEnableAnimation && !_isWicketHitted)
            {
                HitWicket();
                if (_onHitAction != null)
                {
                    _onHitAction();
                }
                else
                {
                    FsmSystem.PerformTransition<PlayerIdleState>();
                }
                
                _isWicketHitted = true;
            }
        }

        public void HitWicket()
        {
            var rigidBodies = _wicketToHit.GetComponentsInChildren<Rigidbody>(true);
            // Starts at index 1 and leaves element 0 as it is. Example: with the keeper facing +Z,
            // each piece gets an impulse of (0, 3, 1).
            for (int index = 1; index < rigidBodies.Length; ++index)
            {                
                rigidBodies[index].isKinematic = false;
                rigidBodies[index].AddForce(Vector3.up * cForceMultiplier + PlayerInfo.CricketPlayer.transform.forward, ForceMode.Impulse);
            }
        }
    }
}
