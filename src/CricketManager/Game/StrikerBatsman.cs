/*
 * Sets up the striking batsman's shot data and skeleton points, and routes its actions through its
 * own state machine states. The constructor fills a map from shot direction to a preset socket
 * info, finding each preset's socket transform by its animation name under the model's HitPoints
 * child. It then finds the bat point and creates leg and body points on the calf and pelvis bones.
 * CalculateHitPoint reads a socket's world position and stores the batsman's pose and the ball's
 * travel time in the hit state; HitBall and DismissalHitBall then enter that state with a hit
 * record. Move requests go to the batsman move state.
 */
namespace CricketManager.Game
{
    using System.Collections.Generic;
    using UnityEngine;

    public class StrikerBatsman : Batsman
    {
        /// <summary>
        /// Returned unchanged by GetAnimationKeyframeTime; no shot preset or hit logic in this
        /// class reads it.
        /// </summary>
        private const float cStrikerAnimHitTime = 0.3f;

        /// <summary>
        /// Names given to the objects CreateBodyPoint creates for the body point and the two leg
        /// points.
        /// </summary>
        private const string cStrikerBodyPointTransformName = "BodyHitPoint";

        private const string cStrikerLeftLegPointTransformName = "LeftLegPoint";

        private const string cStrikerRightLegPointTransformName = "RightLegPoint";

        /// <summary>
        /// Matched by exact name against every transform under the model.
        /// </summary>
        private const string cStrikerBatPointTransformName = "BatHitPoint";

        /// <summary>
        /// Calf and pelvis names are matched with Contains, so any transform whose name includes
        /// the text counts. With several matches a point is created for each one, and the property
        /// keeps the last.
        /// </summary>
        private const string cStrikerLeftCalfTransformName = "L Calf";

        private const string cStrikerRightCalfTransformName = "R Calf";

        private const string cStrikerPelvisTransformName = "Pelvis";

        /// <summary>
        /// Looked up with Transform.Find, which, given a name without a path, checks only the
        /// direct children of the model root.
        /// </summary>
        private const string cStrikerHitPointsTransformName = "HitPoints";

        /// <summary>
        /// Local offset from a calf bone, applied unchanged to both the left and the right leg.
        /// </summary>
        private static readonly Vector3 _legPointPosition = new Vector3(-17.4f, 10.2f, 1.6f);

        /// <summary>
        /// Local offset from the pelvis bone for the body point.
        /// </summary>
        private static readonly Vector3 _bodyPointPosition = new Vector3(-16.5f, 0, -12.1f);

        /// <summary>
        /// Shot presets: each pairs an animation name, which is also the name of its socket
        /// transform under HitPoints, with an ActionTime and an animator index. SocketPoint starts
        /// null and SetupHitPoint fills it. The fields are readonly, but the objects are mutable
        /// and are shared with _directionInfos.
        /// </summary>
        private readonly PlayerSocketInfo _hitFineLegInfo = new PlayerSocketInfo 
                                                            {
                                                                AnimationInfo = new AnimationInfo
                                                                                {
                                                                                    AnimationName = "FineLeg", 
                                                                                    ActionTime = 0.93f, 
                                                                                    AnimationTime = 0,
                                                                                    AnimationIndex = 0
                                                                                }
                                                            };

        private readonly PlayerSocketInfo _hitSquareLegInfo = new PlayerSocketInfo
                                                              {
                                                                  AnimationInfo = new AnimationInfo
                                                                                  {
                                                                                      AnimationName = "SquareLeg",
                                                                                      ActionTime = 0.91f,
                                                                                      AnimationTime = 0,
                                                                                      AnimationIndex = 1
                                                                                  }
                                                              };

        private readonly PlayerSocketInfo _hitMidWicketInfo = new PlayerSocketInfo 
                                                              {
                                                                  AnimationInfo = new AnimationInfo
                                                                                  {
                                                                                      AnimationName = "MidWicket",
                                                                                      ActionTime = 0.96f,
                                                                                      AnimationTime = 0,
                                                                                      AnimationIndex = 2
                                                                                  }
                                                              };

        private readonly PlayerSocketInfo _hitOnDriveInfo = new PlayerSocketInfo
                                                            {
                                                                AnimationInfo = new AnimationInfo
                                                                                {
                                                                                    AnimationName = "OnDrive", 
                                                                                    ActionTime = 0.93f, 
                                                                                    AnimationTime = 0,
                                                                                    AnimationIndex = 3
                                                                                }
                                                            };

        private readonly PlayerSocketInfo _hitStraightDriveInfo = new PlayerSocketInfo 
                                                                  {
                                                                      AnimationInfo = new AnimationInfo
                                                                                      {
                                                                                          AnimationName = "StraightDrive",
                                                                                          ActionTime = 0.76f,
                                                                                          AnimationTime = 0,
                                                                                          AnimationIndex = 4
                                                                                      }
                                                                  };
        
        private readonly PlayerSocketInfo _hitOffDriveInfo = new PlayerSocketInfo
                                                             {
                                                                 AnimationInfo = new AnimationInfo
                                                                                 {
                                                                                     AnimationName = "OffDrive",
                                                                                     ActionTime = 0.93f,
                                                                                     AnimationTime = 0,
                                                                                     AnimationIndex = 5
                                                                                 }
                                                             };

        /// <summary>
        /// The only preset with a non-zero Angle; every other preset leaves it at 0.
        /// </summary>
        private readonly PlayerSocketInfo _hitCoverDriveInfo = new PlayerSocketInfo 
                                                               {
                                                                   AnimationInfo = new AnimationInfo
                                                                                   {
                                                                                       AnimationName = "CoverDrive",
                                                                                       ActionTime = 0.93f,
                                                                                       AnimationTime = 0,
                                                                                       AnimationIndex = 6,
                                                                                       Angle = 1.3f
                                                                                   }
                                                               };

        private readonly PlayerSocketInfo _hitSquareCutInfo = new PlayerSocketInfo
                                                              {
                                                                  AnimationInfo = new AnimationInfo
                                                                                  {
                                                                                      AnimationName = "SquareCut",
                                                                                      ActionTime = 0.96f,
                                                                                      AnimationTime = 0,
                                                                                      AnimationIndex = 7
                                                                                  }
                                                              };

        private readonly PlayerSocketInfo _hitLateCutInfo = new PlayerSocketInfo 
                                                            {
                                                                AnimationInfo = new AnimationInfo
                                                                                {
                                                                                    AnimationName = "LateCut", 
                                                                                    ActionTime = 1f, 
                                                                                    AnimationTime = 0,
                                                                                    AnimationIndex = 7
                                                                                }
                                                            };

        /// <summary>
        /// Maps shot direction to preset and is filled only in SetupHitPoint. Indexing a direction
        /// that was never added throws KeyNotFoundException, which in HitBall and CalculateHitPoint
        /// happens before any transition or side effect.
        /// </summary>
        private readonly Dictionary<EBatsmanDirectionType, PlayerSocketInfo> _directionInfos = 
            new Dictionary<EBatsmanDirectionType, PlayerSocketInfo>();
        
        /// <summary>
        /// The initializer's empty dictionary is replaced in the constructor, which is still
        /// allowed to assign this readonly field.
        /// </summary>
        private readonly Dictionary<EBatsmanBodyPointType, Transform> _bodyPoints = 
            new Dictionary<EBatsmanBodyPointType, Transform>();

        /// <summary>
        /// Created once in the constructor; besides the state machine, CalculateHitPoint and the
        /// BatsmanHitState property also reach it directly.
        /// </summary>
        private readonly BatsmanHitState _batsmanHitState;

        private readonly BatsmanMoveState _batsmanMoveState;

        /// <summary>
        /// Holds the last data built by DismissalHitBall; only DismissalHitIndex is set and the
        /// other indices stay 0.
        /// </summary>
        private BatsmanAnimationData _animData;

        public StrikerBatsman(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager)
            : base(playerRoot, startPos, commonRoot, resourcesManager, EPlayerType.Striker)
        {
            // Runs first so that every preset has its SocketPoint before any shot is requested.
            SetupHitPoint();
            // Must come before the _bodyPoints assignment below, which copies these point
            // properties.
            SetBatsmanPoints();

            // Captures the three transforms as they are now. Reassigning BodyPoint or a leg point
            // later does not update this dictionary, and a bone that was not found leaves a null
            // value.
            _bodyPoints = new Dictionary<EBatsmanBodyPointType, Transform> 
                          {
                              { EBatsmanBodyPointType.Body, BodyPoint},
                              { EBatsmanBodyPointType.LeftLeg, LeftLegPoint},
                              { EBatsmanBodyPointType.RightLeg, RightLegPoint}
                          };

            // Each state shares this player's object, animator, agent and state machine, and is
            // registered by its type so that PerformTransition with the same type argument finds
            // it.
            _batsmanHitState = new BatsmanHitState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            FsmSystem.AddState<BatsmanHitState>(_batsmanHitState);

            _batsmanMoveState = new BatsmanMoveState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            FsmSystem.AddState<BatsmanMoveState>(_batsmanMoveState);
        }

        /// <summary>
        /// Null if no transform named BatHitPoint exists; every hit record copies it as BatPoint.
        /// </summary>
        public Transform BatPoint { get; set; }

        public Transform LeftLegPoint { get; set; }

        public Transform RightLegPoint { get; set; }

        public Transform BodyPoint { get; set; }

        /// <summary>
        /// Returns the dictionary itself, so callers can change its entries.
        /// </summary>
        public Dictionary<EBatsmanBodyPointType, Transform> BodyPoints
        {
            get { return _bodyPoints; }
        }

        public BatsmanHitState BatsmanHitState
        {
            get
            {
                return _batsmanHitState;
            }
        }

        /// <summary>
        /// Packs the ball, the direction's preset, the dismissal state and the bat point into a hit
        /// record, then enters the hit state with it. Example: Hook selects the SquareLeg preset,
        /// with index 1 and ActionTime 0.91.
        /// </summary>
        public void HitBall(
            EBatsmanDirectionType direction, 
            Ball ball, 
            EHitDismissalState hitDismissalState, 
            bool quickHit = false)
        {
            var batHitInfo = new BatsmanHitState.BatsmanHitInfo
                             {
                                 Ball = ball,
                                 SocketInfo = _directionInfos[direction],
                                 DirectionType = direction,
                                 QuickHit = quickHit,
                                 HitDismissalState = hitDismissalState,
                                 BatPoint = BatPoint
                             };
            // Passes only the hit record; unlike DismissalHitBall, no animation data follows it.
            FsmSystem.PerformTransition<BatsmanHitState>(batHitInfo);
        }

        /// <summary>
        /// Takes no direction: it always uses the StraightDrive preset with a Batsman dismissal
        /// state.
        /// </summary>
        public void DismissalHitBall(ESpecialMoments hitType, Ball ball, bool quickHit = false)
        {
            // Calls the private one-argument overload below to pick the dismissal index. Example:
            // Stumped gives 5, and the data is stored in _animData before the transition.
            _animData = new BatsmanAnimationData { DismissalHitIndex = DismissalHitBall(hitType) };
            var batHitInfo = new BatsmanHitState.BatsmanHitInfo
                             {
                                 Ball = ball,
                                 SocketInfo = _hitStraightDriveInfo,
                                 DirectionType = EBatsmanDirectionType.StraightDrive,
                                 QuickHit = quickHit,
                                 HitDismissalState = EHitDismissalState.Batsman,
                                 BatPoint = BatPoint
                             };
            // Passes the animation data as a second argument after the hit record.
            FsmSystem.PerformTransition<BatsmanHitState>(batHitInfo, _animData);
        }

        /// <summary>
        /// Returns the world position of the direction's socket. As a side effect, it gives the hit
        /// state the batsman's current position and rotation along with the ball's travel time to
        /// that socket.
        /// </summary>
        public Vector3 CalculateHitPoint(EBatsmanDirectionType hitDirection, Ball ball)
        {
            var hitSocketInfo = _directionInfos[hitDirection];
            // Throws NullReferenceException if SetupHitPoint found no socket with this preset's
            // animation name.
            var batPoint = hitSocketInfo.SocketPoint.position;
            // Computes the travel time from the ball's current position to the socket at the
            // ball's throw speed; the arithmetic is done in CalculateBallMoveTime.
            float ballMoveTime = CalculateBallMoveTime(ball.BallTransform.position, batPoint, ball.BallThrowSpeed);
            _batsmanHitState.SetFixedPosition(CricketPlayer.transform.position, 
                                              CricketPlayer.transform.rotation, 
                                              ballMoveTime);
            return batPoint;
        }

        /// <summary>
        /// Ignores the shot: every direction gets the same 0.3.
        /// </summary>
        public float GetAnimationKeyframeTime()
        {
            return cStrikerAnimHitTime;
        }

        /// <summary>
        /// Overrides the base move so that the batsman's own move state handles it; the Transform
        /// overload below does the same for a Transform target.
        /// </summary>
        public override void MoveToPosition(Vector3 endPosition, EPlayerMoveType moveType)
        {
            FsmSystem.PerformTransition<BatsmanMoveState>(endPosition, moveType);
        }

        public override void MoveToPosition(Transform endPosition, EPlayerMoveType moveType)
        {
            FsmSystem.PerformTransition<BatsmanMoveState>(endPosition, moveType);
        }

        /// <summary>
        /// Scans the whole model once. The bat point is an existing transform, while the leg and
        /// body points are new objects added under the matching bones. A property whose bone is
        /// absent stays null.
        /// </summary>
        private void SetBatsmanPoints()
        {
            // GetComponentsInChildren returns an array snapshot that includes the root's own
            // transform and skips inactive children, so points created inside the loop are not
            // visited.
            var transformArray = CricketPlayer.GetComponentsInChildren<Transform>();
            foreach (var childTransform in transformArray)
            {
                if (childTransform.name == cStrikerBatPointTransformName)
                {
                    BatPoint = childTransform;
                }

                if (childTransform.name.Contains(cStrikerLeftCalfTransformName))
                {
                    LeftLegPoint = CreateBodyPoint(cStrikerLeftLegPointTransformName, childTransform, _legPointPosition).transform;
                }

                if (childTransform.name.Contains(cStrikerRightCalfTransformName))
                {
                    RightLegPoint = CreateBodyPoint(cStrikerRightLegPointTransformName, childTransform, _legPointPosition).transform;
                }

                if (childTransform.name.Contains(cStrikerPelvisTransformName))
                {
                    BodyPoint = CreateBodyPoint(cStrikerBodyPointTransformName, childTransform, _bodyPointPosition).transform;
                }
            }
        }

        /// <summary>
        /// Assigning parent keeps the new object's world position, and setting localPosition
        /// afterward overrides it, so offset ends up measured from the bone.
        /// </summary>
        private GameObject CreateBodyPoint(string name, Transform parent, Vector3 offset)
        {
            var newGameObject = new GameObject(name);
            newGameObject.transform.parent = parent;
            newGameObject.transform.localPosition = offset;
            return newGameObject;
        }

        /// <summary>
        /// Picks a dismissal animation index: Bowled gives 0 or 1 and HitWicket gives 2, 3 or 4,
        /// since Random.Range with ints excludes the upper bound; Stumped gives 5 and anything else
        /// gives 0.
        /// </summary>
        private int DismissalHitBall(ESpecialMoments hitType)
        {
            int hitIndex = 0;

            switch (hitType)
            {
                case ESpecialMoments.Bowled:
                {
                    hitIndex = Random.Range(0, 2);
                    break;
                }

                case ESpecialMoments.HitWicket:
                {
                    hitIndex = Random.Range(2, 5);
                    break;
                }

                case ESpecialMoments.Stumped:
                {
                    hitIndex = 5;
                    break;
                }
            }

            return hitIndex;
        }

        /// <summary>
        /// Fills the direction map and then finds each preset's socket. None, StraightDrive and
        /// ByeArea share one preset object, so its SocketPoint is set three times to the same
        /// transform. Adding any direction twice would throw ArgumentException.
        /// </summary>
        private void SetupHitPoint()
        {
            _directionInfos.Add(EBatsmanDirectionType.None, _hitStraightDriveInfo);
            _directionInfos.Add(EBatsmanDirectionType.CoverDrive, _hitCoverDriveInfo);
            _directionInfos.Add(EBatsmanDirectionType.Glance, _hitFineLegInfo);
            _directionInfos.Add(EBatsmanDirectionType.Hook, _hitSquareLegInfo);
            _directionInfos.Add(EBatsmanDirectionType.LateCut, _hitLateCutInfo);
            _directionInfos.Add(EBatsmanDirectionType.OffDrive, _hitOffDriveInfo);
            _directionInfos.Add(EBatsmanDirectionType.OnDrive, _hitOnDriveInfo);
            _directionInfos.Add(EBatsmanDirectionType.Pull, _hitMidWicketInfo);
            _directionInfos.Add(EBatsmanDirectionType.SquareCut, _hitSquareCutInfo);
            _directionInfos.Add(EBatsmanDirectionType.StraightDrive, _hitStraightDriveInfo);
            _directionInfos.Add(EBatsmanDirectionType.ByeArea, _hitStraightDriveInfo);

            // Null when the model has no direct child named HitPoints; in that case the loop
            // throws on its first entry.
            var socketInfoTransform = CricketPlayer.transform.Find(cStrikerHitPointsTransformName);
            // Only the stored objects change, never the dictionary itself, so writing inside this
            // Keys enumeration is allowed.
            foreach (EBatsmanDirectionType direction in _directionInfos.Keys)
            {
                // Find returns null when no child of HitPoints has the preset's animation name,
                // which leaves that SocketPoint null.
                _directionInfos[direction].SocketPoint = socketInfoTransform.Find(_directionInfos[direction].AnimationInfo.AnimationName);
            }
        }

        /// <summary>
        /// Keys of BodyPoints and the choice carried by ThrowAnimationData; Body is the point under
        /// the pelvis bone.
        /// </summary>
        public enum EBatsmanBodyPointType
        {
            LeftLeg,
            RightLeg,
            Body,
        }
    }
}
