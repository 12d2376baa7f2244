/*
 * Base MonoBehaviour for match-flow states that implements IPlayGameState. Initialize resolves the
 * game services through ResolveDependency, caches the innings camera, players and ball from
 * InningsResultData, reads the end callback and transition type from its arguments, and builds a
 * CameraHelper. Derived states then use the protected helpers: SetHitInitialParameters resets
 * players and camera according to the transition type, InstantiateWickets rebuilds the stumps, and
 * coroutines such as WaitForThrow and ShowHappyWicketKeeper time animation steps. Initialize must
 * run before any helper, because the services and players are unset until then.
 * SetHitInitialParameters sets Time.timeScale to 0.5 for a replay, and Deinitialize sets it back
 * to 1.
 */
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Shared base for match-flow states: resolves services, caches players, ball and camera, and
    /// holds common setup for players, stumps and the camera.
    /// </summary>
    public class SpecialMomentRootState : UnityMonoBehaviour, IPlayGameState
    {
        #region Fields

        /// <summary>
        /// Weight of Vector3.back added to Vector3.left for the striker's default facing, giving
        /// the direction (-1, 0, -0.3).
        /// </summary>
        protected const float cStrikerForwardRotation = 0.3f;

        /// <summary>
        /// Animator state names passed to Animator.Play; they must match states in the players'
        /// animator controllers.
        /// </summary>
        private const string cAnimatorThrowTree = "Throw Tree";
        private const float cThrowNormalizedTime = 0.4f;
        private const string cAnimatorIdleTree = "Idle Tree";
        /// <summary>
        /// Initialize looks for the optional transition type at this index of its args; the end
        /// callback sits at index 0.
        /// </summary>
        private const int cTransitionArgsIndex = 1;
        /// <summary>
        /// Animator float parameter that WaitForThrow polls for the release moment.
        /// </summary>
        private const string cAnimatorThrowCurve = "Throw curve";
        private const float cValueToEnableAnimation = 1f;
        private const float cBatsmanWalkDistance = 2f;
        /// <summary>
        /// Radius measured from the origin, not from any player, in SetFieldersWaitForBall.
        /// </summary>
        private const float cCatchersRadius = 30f;
        private const float cBoundaryDirectionMultiplier = 60f;
        /// <summary>
        /// Value passed to SetCameraFov for the keeper close-up in ShowHappyWicketKeeper.
        /// </summary>
        private const float cWicketKeeperCameraFov = 3.5f;
        /// <summary>
        /// Height of the camera look point in ShowHappyWicketKeeper; it replaces the keeper's own
        /// y.
        /// </summary>
        private const float cCameraPlayerOffsetY = 1f;

        /// <summary>
        /// Field origin; the stumps are turned toward it, and SetFieldersWaitForBall measures from
        /// Vector3.zero, which is the same point.
        /// </summary>
        private readonly Vector3 _fieldCenter = new Vector3(0, 0, 0);

        /// <summary>
        /// Unit-ish directions on the field for each hit direction; y of 0.1 lifts the boundary end
        /// point slightly above ground.
        /// </summary>
        private readonly Dictionary<EBatsmanDirectionType, Vector3> _batsmanDirections =
            new Dictionary<EBatsmanDirectionType, Vector3>
            {
                {EBatsmanDirectionType.LateCut, new Vector3(0.33f, 0.1f, 0.66f)},
                {EBatsmanDirectionType.SquareCut, new Vector3(0.9f, 0.1f, 0.1f)},
                {EBatsmanDirectionType.CoverDrive, new Vector3(0.6f, 0.1f, -0.4f)},
                {EBatsmanDirectionType.OffDrive, new Vector3(0.33f, 0.1f, -0.66f)},
                {EBatsmanDirectionType.StraightDrive, new Vector3(0f, 0.1f, -1f)},
                {EBatsmanDirectionType.OnDrive, new Vector3(-0.33f, 0.1f, -0.66f)},
                {EBatsmanDirectionType.Pull, new Vector3(-0.6f, 0.1f, -0.4f)},
                {EBatsmanDirectionType.Hook, new Vector3(-0.9f, 0.1f, 0.1f)},
                {EBatsmanDirectionType.Glance, new Vector3(-0.33f, 0.1f, 0.66f)},
                {EBatsmanDirectionType.ByeArea, new Vector3(0f, 0.1f, 1f)}
            };

        #endregion

        #region Properties

        /// <summary>
        /// Set from args[0] in Initialize; derived states invoke it to finish the state.
        /// </summary>
        protected System.Action EndAction { get; private set; }
        protected ICommonRoot CommonRoot { get; private set; }
        protected IUserGameData DataController { get; private set; }
        protected IGamePlay GamePlayController { get; private set; }
        protected ISpecialMomentImagesController SpecialImagesController { get; private set; }
        /// <summary>
        /// Keeps the enum's default value when no transition type is passed at index 1.
        /// </summary>
        protected EStateTransitionType StateTransitionType { get; private set; }
        /// <summary>
        /// Unlike the other cached members, this setter is protected, so derived states may replace
        /// the helper that Initialize builds.
        /// </summary>
        protected CameraHelper CameraHelper { get; set; }
        protected Vector3 FieldCenter => _fieldCenter;
        protected Dictionary<EBatsmanDirectionType, Vector3> BatsmanDirections => _batsmanDirections;
        protected InGameCamera InGameCamera { get; private set; }
        protected Ball CricketBall { get; private set; }
        protected StrikerBatsman StrikerBatsman { get; private set; }
        protected Batsman Batsman { get; private set; }
        protected Bowler Bowler { get; private set; }
        protected WicketKeeper WicketKeeper { get; private set; }
        protected InningsResultData InningsData { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: the services are resolved first, InningsData comes from
        /// GamePlayController, and every player, the ball and the camera are read from InningsData.
        /// </summary>
        public virtual void Initialize(params object[] args)
        {
            DataController = ResolveDependency<IUserGameData>();
            CommonRoot = ResolveDependency<ICommonRoot>();
            GamePlayController = ResolveDependency<IGamePlay>();
            SpecialImagesController = ResolveDependency<ISpecialMomentImagesController>();
            InningsData = GamePlayController.InningsResultData; 
            InGameCamera = InningsData.InGameCamera;
            StrikerBatsman = InningsData.PlayersData.StrikerBatsman;
            Batsman = InningsData.PlayersData.Batsman;
            Bowler = InningsData.PlayersData.Bowler;
            WicketKeeper = InningsData.PlayersData.WicketKeeper;
            CricketBall = InningsData.PlayersData.Ball;
            
            InGameCamera.StopZooming();
            // args[0] must be the end callback; an empty args array throws here, and a non-Action
            // value leaves EndAction null.
            EndAction = args[0] as System.Action;
            // The type check means a missing or non-enum value at index 1 is ignored rather than
            // cast.
            if (args.Length > cTransitionArgsIndex && args[cTransitionArgsIndex] is EStateTransitionType)
            {
                StateTransitionType = (EStateTransitionType) args[cTransitionArgsIndex];
            }
            if (GamePlayController.CameraFollowThrowAnimationType != ECameraFollowThrowAnimationType.None ||
                StateTransitionType == EStateTransitionType.Replay)
            {
                // This passes the boundary multiplier, 60, as the field of view.
                InGameCamera.SetCameraFov(cBoundaryDirectionMultiplier);
            }
            // A switch transition clears any special-moment image still on screen from the
            // previous state.
            if (StateTransitionType == EStateTransitionType.SwitchTransition)
            {
                 SpecialImagesController.HideSpecialImage();
            }
            // Built only after the transition type is known, from the innings data and the current
            // throw data.
            CameraHelper = new CameraHelper(InningsData, GamePlayController.ThrowData);
            InGameCamera.EnableNearWicketCamera(false);
        }

        /// <summary>
        /// Base cleanup only touches time scale; derived states that override this should call it
        /// to undo the replay slow motion.
        /// </summary>
        public virtual void Deinitialize()
        {
            // Only a replay changes time scale; a paused game (scale 0) is left paused.
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                if (Time.timeScale != 0.0f)
                {
                    Time.timeScale = 1.0f;
                }
            }
        }

        /// <summary>
        /// No-op by default; states that accept parameters after Initialize override it.
        /// </summary>
        public virtual void ReceiveParams(params object[] args)
        {
           
        }
        
        /// <summary>
        /// The base state reports a zero duration; states with a timed length override it.
        /// </summary>
        public virtual float GetStateDuration()
        {
            return 0f;
        }

        /// <summary>
        /// Prepares the hit according to the transition type; a transition other than the three
        /// listed only disables the near-wicket camera and depth of field.
        /// </summary>
        protected void SetHitInitialParameters()
        {
            InGameCamera.EnableNearWicketCamera(false);
            InGameCamera.ResetDepthOfField(false);

            switch (StateTransitionType)
            {
            case EStateTransitionType.Replay:
                // Replay and switch transitions first put every player back at the start
                // positions, which also rebuilds the stumps, before placing the camera.
                SetPlayersInitialParameters(DataController.ThrowBallResult.BattingResult.Direction);
                // For a replay, CalculateBallEndPoint can read Wicket[0] safely here because
                // SetPlayersInitialParameters has just re-created the stumps.
                CameraHelper.SetCameraHitReplayInitialPosition(GamePlayController.CameraReplayType,
                    GamePlayController.SpecialMoment, CalculateBallEndPoint());
                // Replays run at half speed unless the game is paused.
                if (Time.timeScale != 0f)
                {
                    Time.timeScale = 0.5f;
                }
                break;
            case EStateTransitionType.SmoothTransition:
                CameraHelper.SetCameraHitInitialPosition(GamePlayController.CameraFollowThrowAnimationType);
                // A smooth transition keeps players where they are and only plays the hit from its
                // current pose.
                SetBatsmanHitState(false);
                break;
            case EStateTransitionType.SwitchTransition:
                SetPlayersInitialParameters(DataController.ThrowBallResult.BattingResult.Direction);
                CameraHelper.SetCameraHitInitialPosition(GamePlayController.CameraFollowThrowAnimationType);
                break;
            }
        }

        /// <summary>
        /// Resets each player to the stored start pose and idle animation, then stages the striker,
        /// keeper, bowler, ball and stumps for the hit.
        /// </summary>
        protected void SetPlayersInitialParameters(EBatsmanDirectionType hitDirection)
        {
            foreach (var player in InningsData.PlayersData.Players)
            {
                player.ResetPlayer();
                player.CricketPlayer.transform.position = player.StartPosition.Position;
                player.CricketPlayer.transform.rotation = player.StartPosition.Rotation;
                player.SetIdleAnimation(-1);
                player.PlayerAnimator.Play(cAnimatorIdleTree, 0, 0f);
            }
            // The striker is turned toward -x with a small tilt to -z, overriding his stored start
            // rotation.
            SetDefaultPlayerRotation(StrikerBatsman.CricketPlayer);
            // The keeper is set to wait for a pass before the striker's hit state is applied.
            WicketKeeper.EnableWaitPass(true);
            SetBatsmanHitState(true);
            // The bowler is frozen 40% into the throw so the hit can follow without a full run-up.
            Bowler.PlayerAnimator.Play(cAnimatorThrowTree, 0, cThrowNormalizedTime);
            // The no-ball throw point is used only in live play; a replay of a no-ball stands the
            // bowler at the normal throw point.
            var bowlerPos = InningsData.BowlerThrowPoint.position;
            if (GamePlayController.SpecialMoment == ESpecialMoments.NoBall &&
                StateTransitionType != EStateTransitionType.Replay)
            {
                bowlerPos = InningsData.BowlerNoBallThrowPoint.position;
            }
            Bowler.CricketPlayer.transform.position = bowlerPos;
            // Direction is taken from the normal throw point even when the bowler stands at the
            // no-ball point.
            var directionToStriker =  StrikerBatsman.CricketPlayer.transform.position - InningsData.BowlerThrowPoint.position;
            Bowler.CricketPlayer.transform.rotation = Quaternion.LookRotation(directionToStriker.normalized);
            // The camera is placed for the throw after the bowler has been moved and turned.
            CameraHelper.SetCameraThrowInitialPosition(GamePlayController.CameraFollowThrowAnimationType);
            // The ball is reattached to the bowler's BallPoint so each hit setup starts with the
            // ball in the bowler's hand.
            CricketBall.SetParent(Bowler.BallPoint);
            // Stumps are rebuilt last, after every player has been reset.
            InstantiateWickets();
        }

        protected void SetDefaultPlayerRotation(GameObject player)
        {
            // (-1, 0, -0.3) is normalized by LookRotation; RotateStrikerToInitialPosition turns
            // the striker to this same rotation.
            var defaultRotation = Quaternion.LookRotation(Vector3.left + Vector3.back * cStrikerForwardRotation);
            player.transform.rotation = defaultRotation;
        }

        /// <summary>
        /// Turns the striker from his current rotation back to the default rotation. Because
        /// Quaternion.Lerp clamps t to 1, the last frame lands exactly on the end rotation.
        /// </summary>
        protected IEnumerator RotateStrikerToInitialPosition()
        {       
            var startRotation = StrikerBatsman.CricketPlayer.transform.rotation;
            var endRotation = Quaternion.LookRotation(Vector3.left + Vector3.back * cStrikerForwardRotation);

            var startTime = Time.time;
            var lerpDelta = 0f;

            // The loop exits only after the frame in which lerpDelta first reaches 1, for example
            // 0.52 s after the start.
            while (lerpDelta < 1f)
            {
                // Scaling by 2 makes the turn take half a second.
                lerpDelta = (Time.time - startTime) * 2;
                StrikerBatsman.CricketPlayer.transform.rotation = Quaternion.Lerp(startRotation, endRotation, lerpDelta);
                yield return 0;
            }
        }

        /// <summary>
        /// Replaces every stump set listed in WicketKeeper.Wicket with a fresh copy of
        /// InningsData.Wicket at the matching WicketPositions entry.
        /// </summary>
        protected void InstantiateWickets()
        {
            // Old stumps are destroyed and replaced so each state starts with standing stumps;
            // WicketPositions must have as many entries as Wicket.
            for (int i = 0; i < WicketKeeper.Wicket.Length; i++)
            {
                // Slots that are still empty are not destroyed; Unity's Destroy takes effect at
                // the end of the frame, while the new instance fills the slot at once.
                if (WicketKeeper.Wicket[i] != null)
                {
                    Destroy(WicketKeeper.Wicket[i].gameObject);
                }
                
                // The copy is created with identity rotation and is then turned by LookAt below.
                WicketKeeper.Wicket[i] = Instantiate(InningsData.Wicket, InningsData.WicketPositions[i].position,
                    Quaternion.identity);
                var wicket = WicketKeeper.Wicket[i];
                if (wicket != null)
                {
                    // Each stump set faces the field centre at the origin.
                    wicket.transform.LookAt(_fieldCenter);
                }
            }
        }

        /// <summary>
        /// Polls the bowler's animator once per frame. The callback must be non-null because it is
        /// invoked directly, and the coroutine never finishes if the curve stays below 1.
        /// </summary>
        protected IEnumerator WaitForThrow(System.Action callback)
        {
            var throwValue = Bowler.PlayerAnimator.GetFloat(cAnimatorThrowCurve);
            // Waits until the bowler animation's throw curve reaches 1, the release moment, before
            // running the callback.
            while (throwValue < cValueToEnableAnimation)
            {
                throwValue = Bowler.PlayerAnimator.GetFloat(cAnimatorThrowCurve);
                yield return 0;
            }
            callback.Invoke();
        }

        /// <summary>
        /// Replaces the list held by GamePlayController; EnableFieldersWaitForBall acts on whatever
        /// list this method last stored.
        /// </summary>
        protected void SetFieldersWaitForBall()
        {
            // The list is rebuilt each time, so only fielders within 30 units of the origin wait
            // for the ball.
            GamePlayController.FieldersToWaitBall = new List<FieldPlayer>();
            foreach (var bowlingFieldPlayer in InningsData.PlayersData.FieldPlayers)
            {
                var distance = Vector3.Distance(Vector3.zero, bowlingFieldPlayer.CricketPlayer.transform.position);
                // The test is strict, so a fielder at (18, 0, 24), exactly 30 units away, is left
                // out.
                if (distance < cCatchersRadius)
                {
                    GamePlayController.FieldersToWaitBall.Add(bowlingFieldPlayer);
                }
            }
        }

        /// <summary>
        /// Toggles waiting for every fielder chosen by SetFieldersWaitForBall; RunOutState turns it
        /// off once the ball is hit.
        /// </summary>
        protected void EnableFieldersWaitForBall(bool enableWait)
        {
            foreach (var fielderPlayer in GamePlayController.FieldersToWaitBall)
            {
                fielderPlayer.SetWaitForBall(enableWait);
            }
        }

        /// <summary>
        /// Puts every player back at his start pose in the idle animation, then sets the
        /// celebration by win side; any other win side leaves everyone idle.
        /// </summary>
        protected void SetFieldPlayersPosition(EWinSide winSide)
        {
            foreach (var player in InningsData.PlayersData.Players)
            {
                player.ResetPlayer();
                player.PlayerAnimator.Play(cAnimatorIdleTree, 0, 0f);
                player.CricketPlayer.transform.position = player.StartPosition.Position;
                player.CricketPlayer.transform.rotation = player.StartPosition.Rotation;
            }

            // On a bowler win every player of the bowling side celebrates; the batsmen do not.
            if (winSide == EWinSide.Bowler)
            {
                foreach (var player in InningsData.PlayersData.Players)
                {
                    // Batsmen are recognised by comparing their CricketPlayer objects with those
                    // of the cached striker and non-striker.
                    if (player.CricketPlayer != StrikerBatsman.CricketPlayer &&
                        player.CricketPlayer != Batsman.CricketPlayer)
                    {
                        player.SetPlayerEmotion(EPlayerEmotionType.Happy, true);
                    }
                }
            }
        }

        /// <summary>
        /// Null-safe wrapper, unlike WaitForThrow, which invokes its callback directly.
        /// </summary>
        protected void InvokeCallback(System.Action callback)
        {
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Picks the point where the ball's flight ends for the current special moment; the replay
        /// camera setup uses it as the target.
        /// </summary>
        protected Vector3 CalculateBallEndPoint()
        {
            switch (GamePlayController.SpecialMoment)
            {
                case ESpecialMoments.RunOut:
                case ESpecialMoments.Bowled:
                case ESpecialMoments.Stumped:
                case ESpecialMoments.NoBall:
                case ESpecialMoments.WideBall:
                    // The position of the first stump set, so the stumps must already exist when
                    // this runs.
                    return InningsData.PlayersData.WicketKeeper.Wicket[0].transform.position;
                case ESpecialMoments.Caught:
                case ESpecialMoments.HitWicket:
                case ESpecialMoments.Runs:
                    return GamePlayController.CatcherPlayer.CricketPlayer.transform.position;
                case ESpecialMoments.LegBeforeWicket:
                    // For leg before wicket the ball ends at the striker's body point chosen in
                    // the throw data.
                    return StrikerBatsman.BodyPoints[GamePlayController.ThrowData.StrikerBodyPointType].position;
                case ESpecialMoments.Boundary4:
                case ESpecialMoments.Boundary6:
                    // Boundary end point is the hit direction scaled by 60; StraightDrive gives (0, 6,
                    // -60), and StraightDrive is used when the direction has no entry.
                    var direction = BatsmanDirections[EBatsmanDirectionType.StraightDrive];
                    if (BatsmanDirections.ContainsKey(DataController.ThrowBallResult.BattingResult.Direction))
                    {
                        direction = BatsmanDirections[DataController.ThrowBallResult.BattingResult.Direction];
                    }
                    // CoverDrive, for example, gives (0.6, 0.1, -0.4) * 60 = (36, 6, -24).
                    return direction * cBoundaryDirectionMultiplier;
                // Moments not listed end at the field origin.
                default:
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// quickHit is true when called from SetPlayersInitialParameters and false for a smooth
        /// transition. RunOut, Bowled and Stumped use the dismissal hit, and every other moment
        /// except leg before wicket hits toward the result's direction.
        /// </summary>
        protected void SetBatsmanHitState(bool quickHit)
        {
            switch (GamePlayController.SpecialMoment)
            {
                case ESpecialMoments.RunOut:
                case ESpecialMoments.Bowled:
                case ESpecialMoments.Stumped:
                    StrikerBatsman.DismissalHitBall(GamePlayController.SpecialMoment, CricketBall, quickHit);
                    break;
                case ESpecialMoments.LegBeforeWicket:
                    // A dismissal hit always goes toward extra cover as a stumping.
                    StrikerBatsman.HitBall(EBatsmanDirectionType.OffDrive, CricketBall, EHitDismissalState.StumpOut,
                        quickHit);
                    break;
                default:
                    StrikerBatsman.HitBall(DataController.ThrowBallResult.BattingResult.Direction, CricketBall, EHitDismissalState.None, quickHit);
                    break;
            }
        }

        /// <summary>
        /// Runs the keeper's celebration after a dismissal; RunOutState passes false during a
        /// replay so the camera is left where it is. Moments other than Stumped and LegBeforeWicket
        /// finish without waiting.
        /// </summary>
        protected IEnumerator ShowHappyWicketKeeper(bool setCameraPosition)
        {
            WicketKeeper.StopPlayer();
            // After a catch the keeper runs to the bowler; otherwise he celebrates where he
            // stands.
            if(GamePlayController.SpecialMoment == ESpecialMoments.HitWicket ||
               GamePlayController.SpecialMoment == ESpecialMoments.Bowled)
            {
                WicketKeeper.MoveToPosition(Bowler.CricketPlayer.transform.position, Player.EPlayerMoveType.TalkRun);
            }
            else
            {
                WicketKeeper.SetPlayerEmotion(EPlayerEmotionType.FieldHellYea, true);
            }
            // The close-up moves the camera to the stadium's keeper point, aims it at the keeper,
            // narrows the field of view and focuses depth of field on him.
            if (setCameraPosition)
            {
                var cameraLookPoint = WicketKeeper.CricketPlayer.transform.position;
                cameraLookPoint.y = cCameraPlayerOffsetY;

                InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.WicketKeeper).position,
                    cameraLookPoint);
                InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, WicketKeeper.CricketPlayer.transform);
                InGameCamera.SetCameraFov(cWicketKeeperCameraFov);
                InGameCamera.EnableDepthOfField(true, WicketKeeper.CricketPlayer.transform);
            }

            // Only these two moments hold the coroutine open; the waiting time comes from the
            // keeper's FieldHellYea emotion data.
            if (GamePlayController.SpecialMoment == ESpecialMoments.Stumped || GamePlayController.SpecialMoment == ESpecialMoments.LegBeforeWicket)
            {
                // For stumpings the celebration plays once for its full length and is then
                // switched off.
                yield return new WaitForSeconds(WicketKeeper.PlayerEmotions[EPlayerEmotionType.FieldHellYea].AnimationTime);
                WicketKeeper.SetPlayerEmotion(EPlayerEmotionType.FieldHellYea, false);
            }
        }

        #endregion
    }
}
