/*
 * Sets up the match intro: stops running coroutines, parents the ball to the bowler, places
 * wickets and starts a camera fly-by from a fixed point. Every player is then reset and either
 * placed at a start position or spawned in a row and made to run there. A coroutine fires the end
 * callback after three seconds.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class MatchIntroState : SpecialMomentRootState
    {
        private const float cTimeToEndState = 3f;
        private const int cShowRunningPlayersIndex = 2;
        private const string cAnimatorIdleTree = "Idle Tree";
        private readonly Vector3 _cameraStartPosition = new Vector3(0, 6, 30);

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            var showRunningPlayers = false;
            // The run-in flag is optional third argument; if it is missing or not a bool, players
            // appear straight at their start positions.
            if (args.Length > cShowRunningPlayersIndex && args[cShowRunningPlayersIndex] is bool)
            {
                showRunningPlayers = (bool)args[cShowRunningPlayersIndex];
            }
            // Earlier coroutines are ended first so they cannot move players or the camera during
            // the intro; the end coroutine is started last so it is not ended too.
            CommonRoot.EndAllCoroutines();
            SetInitialParameters();
            MovePlayersToStartPositions(showRunningPlayers);
            InGameCamera.EnableDepthOfField(false);
            CommonRoot.ExecuteCoroutine(EndState());
        }

        private void SetInitialParameters()
        {
            InstantiateWickets();
            // Parenting to the bowler's ball point with a zero local position puts the ball in the
            // bowler's hand and makes it follow the bowler.
            CricketBall.BallTransform.parent = Bowler.BallPoint;
            CricketBall.BallTransform.localPosition = Vector3.zero;

            InningsData.CameraControl.SetMovement(InGameCamera);
            InGameCamera.SetCameraPosition(_cameraStartPosition, InningsData.MatchIntroCameraLookPoint.position);
            InGameCamera.FlyByStadium(ECameraFlyType.MoveFromStadiumCenter, InningsData.MatchIntroCameraLookPoint,
                InningsData.MatchIntroCameraCurve);
            InGameCamera.SetCameraFov(60f);
        }

        /// <summary>
        /// The flag chooses between two spawn modes; either way each player is reset, turned to its
        /// start rotation and put into the idle animation from its first frame.
        /// </summary>
        private void MovePlayersToStartPositions(bool movePlayerToStartPosition)
        {
            var index = 0;
            foreach (var player in InningsData.PlayersData.Players)
            {
                player.ResetPlayer();

                var spawnPosition = InningsData.SpawnPoint.position;
                // Players line up one unit apart along x, so the player at index 2 spawns 2 units
                // to the negative x side of the spawn point.
                spawnPosition.x -= index;

                var playerPosition = movePlayerToStartPosition ? spawnPosition : player.StartPosition.Position;

                player.CricketPlayer.transform.position = playerPosition;
                player.CricketPlayer.transform.rotation = player.StartPosition.Rotation;
                player.PlayerAnimator.Play(cAnimatorIdleTree, 0, 0f);

                if (movePlayerToStartPosition)
                {
                    // Only in the run-in mode does a player run from the spawn row to its start
                    // position; otherwise it is already there.
                    player.MoveToPosition(player.StartPosition.Position, Player.EPlayerMoveType.Run);
                }
                ++index;
            }
        }

        private IEnumerator EndState()
        {
            yield return new WaitForSeconds(cTimeToEndState);
            InvokeCallback(EndAction);
        }
    }
}
