/*
 * Wicket keeper built on the fielder. The constructor removes the two on-the-fly catch entries,
 * adds a right-hand catch preset and a happy broken-wicket emotion, and registers keeper-specific
 * move, hit and catch states. Catches always hold the ball at the right-hand point and go through
 * the keeper catch state. CalculateThrowPoint stores the keeper's current pose, the ball's travel
 * time and the preset's action time in that state. HitWicket and DestroyWicket both act on
 * Wicket[0], so it must be assigned before either is called.
 */
namespace CricketManager.Game
{
    using System;
    using UnityEngine;

    public class WicketKeeper : FieldPlayer
    {
        /// <summary>
        /// The same animator parameter name that the keeper catch state toggles, so EnableWaitPass
        /// and that state write one shared bool.
        /// </summary>
        private const string cAnimatorWaitPass = "WaitBall";

        /// <summary>
        /// Scales the upward impulse in DestroyWicket; the keeper's forward direction is added
        /// without scaling.
        /// </summary>
        private const float cForceMultiplier = 3f;

        /// <summary>
        /// Catch preset stored under OneHandRightCatchPoint: animator index 5 and action time 0.8,
        /// which CalculateThrowPoint passes on to the catch state. Its SocketPoint is never set
        /// here.
        /// </summary>
        private readonly PlayerSocketInfo _rightHandInfo = new PlayerSocketInfo 
                                                           {
                                                               SocketPosition = new Vector3(0.720f, 0.46f, 0.1f),
                                                               AnimationInfo = new AnimationInfo
                                                                               {
                                                                                   AnimationIndex = 5,
                                                                                   AnimationName = "CatchBall_OneHand_Right",
                                                                                   ActionTime = 0.8f
                                                                               }
                                                           };

        /// <summary>
        /// Emotion entry with animator index 2 that lasts 1.75. Aggressive and FieldHellYea share
        /// its key's value, so they find this entry too.
        /// </summary>
        private readonly AnimationInfo _happyWicketKeeperInfo = new AnimationInfo
                                                                {
                                                                    AnimationIndex = 2,
                                                                    AnimationName = "Broke Wicket Happy",
                                                                    AnimationTime = 1.75f
                                                                };

        private WicketKeeperCatchState _wicketKeeperCatchState;

        public WicketKeeper(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager) 
            : base(playerRoot, startPos, commonRoot, resourcesManager, EPlayerType.WicketKeeper)
        {
            // After these two removals, CatchPoints has no entries for the on-the-fly catch types
            // on a keeper.
            CatchPoints.Remove(EPlayerCatchType.OnFlyLeftCatchPoint);
            CatchPoints.Remove(EPlayerCatchType.OnFlyRightCatchPoint);

            CatchPoints.Add(EPlayerCatchType.OneHandRightCatchPoint, _rightHandInfo);

            PlayerEmotions.Add(EPlayerEmotionType.WicketKeeperHappyBowledWicket, _happyWicketKeeperInfo);

            // The move and hit states are used only through the state machine; the catch state is
            // also kept in a field because CalculateThrowPoint writes to it directly.
            var moveState = new WicketKeeperMoveState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            FsmSystem.AddState<WicketKeeperMoveState>(moveState);

            var hitState = new WicketKeeperHitState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            FsmSystem.AddState<WicketKeeperHitState>(hitState);

            _wicketKeeperCatchState = new WicketKeeperCatchState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            FsmSystem.AddState<WicketKeeperCatchState>(_wicketKeeperCatchState);
        }

        /// <summary>
        /// Only element 0 is used, by HitWicket and DestroyWicket; an empty or null array makes
        /// both of them throw.
        /// </summary>
        public GameObject[] Wicket { get; set; }

        public void EnableWaitPass(bool enable)
        {
            PlayerAnimator.SetBool(cAnimatorWaitPass, enable);
        }

        /// <summary>
        /// The wicket object and the callback are passed as separate arguments, and the hit state
        /// tells them apart by type. Without a callback, the state goes idle after the hit.
        /// </summary>
        public void HitWicket(Action onWicketHitAction = null)
        {
            FsmSystem.PerformTransition<WicketKeeperHitState>(Wicket[0], onWicketHitAction);
        }

        public override void MoveToPosition(Vector3 endPosition, EPlayerMoveType moveType)
        {
            FsmSystem.PerformTransition<WicketKeeperMoveState>(endPosition, moveType);
        }

        public override void MoveToPosition(Transform endPosition, EPlayerMoveType moveType)
        {
            FsmSystem.PerformTransition<WicketKeeperMoveState>(endPosition, moveType);
        }

        /// <summary>
        /// Scatters the wicket at once, with no animation. Every rigidbody from array index 1
        /// onward becomes non-kinematic and receives an impulse of Vector3.up times 3 plus the
        /// keeper's forward. Example: facing +Z gives (0, 3, 1). The true argument includes
        /// rigidbodies on inactive children.
        /// </summary>
        public void DestroyWicket()
        {
            var rigidBodies = Wicket[0].GetComponentsInChildren<Rigidbody>(true);
            for (int index = 1; index < rigidBodies.Length; ++index)
            {
                rigidBodies[index].isKinematic = false;
                rigidBodies[index].AddForce(Vector3.up * cForceMultiplier + CricketPlayer.transform.forward, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Always uses the right-hand point BallPointR, whatever catchType is. catchType only
        /// selects the preset, and pickupType goes into the record's CatchType.
        /// </summary>
        public override void CatchBall(Ball ball, EPlayerBallPickupType pickupType, EPlayerCatchType catchType, Action callback = null)
        {
            var fieldPlayerCatchInfo = new FieldPlayerCatchState.FieldPlayerCatchInfo
                                       {
                                           CricketBall = ball,
                                           Callback = callback,
                                           HandPoint = BallPointR,
                                           SocketInfo = CatchPoints[catchType],
                                           CatchType = pickupType
                                       };
            FsmSystem.PerformTransition<WicketKeeperCatchState>(fieldPlayerCatchInfo);
        }

        /// <summary>
        /// Takes the base throw point and computes the ball's travel time to it. Before returning
        /// the point, it stores the keeper's current pose, that time and the preset's ActionTime in
        /// the catch state.
        /// </summary>
        public override Vector3 CalculateThrowPoint(EPlayerCatchType catchType, Transform ballTransform, float ballSpeed)
        {
            var throwPoint = base.CalculateThrowPoint(catchType, ballTransform, ballSpeed);
            var ballMoveTime = CalculateBallMoveTime(ballTransform.position, throwPoint, ballSpeed);
            _wicketKeeperCatchState.SetFixedPosition(
                CricketPlayer.transform.position, 
                CricketPlayer.transform.rotation, 
                ballMoveTime,
                CatchPoints[catchType].AnimationInfo.ActionTime);
            return throwPoint;
        }
    }
}
