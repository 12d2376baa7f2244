/*
 * Sets up a fielder. Each catch type is mapped to a socket, which holds a hand offset relative to
 * the body and the catch animation data. Each throw type is mapped to throw animation data, and
 * catch and throw states are registered in the player's state machine. CalculateThrowPoint turns
 * the chosen socket into a world point, gets the ball's move time to it, and primes the catch
 * state with the player's current pose and the catch's action time. CatchBall and ThrowBall then
 * enter the catch or throw state with the matching data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class FieldPlayer : Player
    {
        #region Public methods

        public FieldPlayer(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager, EPlayerType playerType = EPlayerType.FieldPlayer) : base(playerRoot, startPos, commonRoot, playerType, resourcesManager)
        {
            // C# field initializers cannot read other instance fields, so the lookup tables are
            // built here. The socket fields are already initialised at this point because instance
            // field initializers run before the base constructor.
            CatchPoints = new Dictionary<EPlayerCatchType, PlayerSocketInfo>()
            {
                { EPlayerCatchType.DownCatchPoint, _catchDownInfo },
                { EPlayerCatchType.TorsoLeftCatchPoint, _catchTorsoLeftInfo },
                { EPlayerCatchType.TorsoRightCatchPoint, _catchTorsoRightInfo },
                { EPlayerCatchType.UpCatchPoint, _catchUpInfo },
                { EPlayerCatchType.UpCatchWithJump, _catchJumpUpInfo },
                { EPlayerCatchType.OnFlyLeftCatchPoint, _catchOnFlyLeftInfo },
                { EPlayerCatchType.OnFlyRightCatchPoint, _catchOnFlyRightInfo },
            };

            // Only the catch state is kept in a field, because CalculateThrowPoint has to call
            // SetFixedPosition on it. The throw state is reached only through the state machine.
            _fieldPlayerCatchState = new FieldPlayerCatchState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);
            var fieldPlayerThrowState = new FieldPlayerThrowState(CricketPlayer, PlayerAnimator, PlayerAgent, FsmSystem);

            // States are keyed by the type argument, which is how the PerformTransition calls
            // below find them.
            FsmSystem.AddState<FieldPlayerCatchState>(_fieldPlayerCatchState);
            FsmSystem.AddState<FieldPlayerThrowState>(fieldPlayerThrowState);

            _throwInfos = new Dictionary<EPlayerThrowType, AnimationInfo>()
            {
                { EPlayerThrowType.FastThrow, _fastThrowInfo },
                { EPlayerThrowType.SimpleThrow, _simpleThrowInfo },
                { EPlayerThrowType.ThrowUp, _throwUpInfo },
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A catch type that is missing from CatchPoints makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public virtual Vector3 CalculateThrowPoint(EPlayerCatchType catchType, Transform ballTransform, float ballSpeed)
        {
            Vector3 calculatedThrowPosition = CricketPlayer.transform.position;
            Vector3 catchPointPosition = CatchPoints[catchType].SocketPosition;

            // The socket offset is local (x right, y up, z forward) and is rotated into world
            // space along the player's axes, ignoring scale. A player at the origin facing +Z with
            // DownCatchPoint gives (-0.04, 0.98, 0.34).
            calculatedThrowPosition += CricketPlayer.transform.right * catchPointPosition.x;
            calculatedThrowPosition += CricketPlayer.transform.up * catchPointPosition.y;
            calculatedThrowPosition += CricketPlayer.transform.forward * catchPointPosition.z;

            float moveTime = CalculateBallMoveTime(ballTransform.position, calculatedThrowPosition, ballSpeed);
            // The catch state receives the pose as it is now, the ball's move time to the catch
            // point and the catch animation's ActionTime.
            _fieldPlayerCatchState.SetFixedPosition(CricketPlayer.transform.position, CricketPlayer.transform.rotation, moveTime, CatchPoints[catchType].AnimationInfo.ActionTime);

            return calculatedThrowPosition;
        }
        /// <summary>
        /// BallPointR is a plain settable property, and the caller must set it before a catch so
        /// the catch state gets a hand point.
        /// </summary>
        public virtual void CatchBall(Ball ball, EPlayerBallPickupType pickupType, EPlayerCatchType catchType, System.Action callback = null)
        {
            var catchInfoStruct = new FieldPlayerCatchState.FieldPlayerCatchInfo()
            {
                CricketBall = ball,
                Callback = callback,
                HandPoint = BallPointR,
                SocketInfo = CatchPoints[catchType],
                CatchType = pickupType
            };

            FsmSystem.PerformTransition<FieldPlayerCatchState>(catchInfoStruct);
        }
        public void ThrowBall(EPlayerThrowType throwType, System.Action callback = null)
        {
            // The AnimationInfo and the callback are passed loose, and FieldPlayerThrowState picks
            // them out by type.
            FsmSystem.PerformTransition<FieldPlayerThrowState>(_throwInfos[throwType], callback);
        }
        public void SetWaitForBall(bool enable)
        {
            // The player is stopped before the WaitBall animator flag is toggled, in both
            // directions.
            StopPlayer();
            PlayerAnimator.SetBool(cAnimatorWaitBall, enable);
        }

        #endregion

        #region Properties

        public Transform BallPointR { get; set; }
        public Dictionary<EPlayerCatchType, PlayerSocketInfo> CatchPoints { get; protected set; }

        #endregion

        /// <summary>
        /// Aliases share values, so Idle and Stay equal Catch, and Move and AfterHand equal Pickup,
        /// leaving only two distinct values.
        /// </summary>
        public enum EPlayerBallPickupType
        {
            Catch,
            Pickup,
            // Waiting where he stands for the ball
            Idle = Catch,
            Stay = Catch,
            // Running to the ball
            Move = Pickup,
            AfterHand = Pickup,
        }

        /// <summary>
        /// There are only three distinct values. Straight equals ThrowUp, which maps to
        /// _throwUpInfo with AnimationIndex 2, the index for which FieldPlayerThrowState skips
        /// turning toward the centre.
        /// </summary>
        public enum EPlayerThrowType
        {
            FastThrow,
            ThrowUp,
            SimpleThrow,
            Strong = FastThrow,
            Straight = ThrowUp,
            Simple = SimpleThrow,
            FingerNail = SimpleThrow,
        }

        #region Fields

        private const string cAnimatorWaitBall          = "WaitBall";

        /// <summary>
        /// SocketPosition is the local hand offset used by CalculateThrowPoint. ActionTime is
        /// handed to the catch state.
        /// </summary>
        private readonly PlayerSocketInfo _catchDownInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(-0.04f, 0.98f, 0.34f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 0,
                AnimationName = "Catch Down",
                ActionTime = 0.3f
            }
        };
        private readonly PlayerSocketInfo _catchTorsoLeftInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(-0.01f, 0.91f, 0.54f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 3,
                AnimationName = "Catch Torso Left",
                ActionTime = 0.5f
            }
        };
        private readonly PlayerSocketInfo _catchTorsoRightInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(0.05f, 0.88f, 0.49f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 1,
                AnimationName = "Catch Torso Right",
                ActionTime = 0.5f
            }
        };
        private readonly PlayerSocketInfo _catchUpInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(-0.04f, 2.04f, 0.16f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 2,
                AnimationName = "Catch Up",
                ActionTime = 0.5f
            }
        };
        private readonly PlayerSocketInfo _catchJumpUpInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(-0.04f, 2.34f, 0.16f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 4,
                AnimationName = "Catch Up Jump",
                ActionTime = 0.5f
            }
        };
        /// <summary>
        /// The diving sockets sit 1.5 units to the side and 2 forward, and have the longest action
        /// time, 0.85.
        /// </summary>
        private readonly PlayerSocketInfo _catchOnFlyLeftInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(-1.5f, 1f, 2f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 5,
                AnimationName = "Catch OnFly Left",
                ActionTime = 0.85f
            }
        };
        private readonly PlayerSocketInfo _catchOnFlyRightInfo = new PlayerSocketInfo()
        {
            SocketPosition = new Vector3(1.5f, 1f, 2f),
            AnimationInfo = new AnimationInfo()
            {
                AnimationIndex = 6,
                AnimationName = "Catch OnFly Right",
                ActionTime = 0.85f
            }
        };

        private readonly Dictionary<EPlayerThrowType, AnimationInfo> _throwInfos;

        /// <summary>
        /// AnimationIndex is written to the animator's "Throw value" float on entering the throw
        /// state. Throw infos carry no ActionTime.
        /// </summary>
        private readonly AnimationInfo _fastThrowInfo = new AnimationInfo()
        {
            AnimationIndex = 0,
            AnimationName = "Throw"
        };
        private readonly AnimationInfo _simpleThrowInfo = new AnimationInfo()
        {
            AnimationIndex = 1,
            AnimationName = "Throw Ball"
        };
        private readonly AnimationInfo _throwUpInfo = new AnimationInfo()
        {
            AnimationIndex = 2,
            AnimationName = "Throw UP"
        };

        private readonly FieldPlayerCatchState _fieldPlayerCatchState;

        #endregion
    }
}
