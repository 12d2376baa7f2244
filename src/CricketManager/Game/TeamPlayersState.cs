/*
 * Keeps the player id handed to this substate when it is pushed. It also provides a coroutine that
 * slides a player model between two local positions, taking longer the farther the model travels.
 */
using System.Collections;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class TeamPlayersState : CricketSubstate<TeamPlayersBehaviour>
    {
        private const float cMovementTime = 0.1f;

        public ICommonRoot CommonRoot;
        public IPlayerModelRegionManager PlayerModelRegionManager;

        public TeamPlayersState()
        {

        }

        /// <summary>
        /// Resets the rotation and starts the model at startPosition. The run lasts time multiplied
        /// by distance, so with the default 0.1 a 5-unit move takes 0.5 seconds. With zero distance
        /// the loop still runs once, and Lerp clamps the infinite factor to 1, so the move ends
        /// after one frame.
        /// </summary>
        public IEnumerator MovePlayerModel(GameObject playerModel, Vector3 startPosition, Vector3 finalPosition, System.Action callback = null, float time = cMovementTime)
        {
            playerModel.transform.localEulerAngles = Vector3.zero;
            playerModel.transform.localPosition = startPosition;

            float distance = Vector3.Distance(startPosition, finalPosition);
            float normalizedTime = time * distance;
            float timer = 0.0f;

            while (timer <= normalizedTime)
            {
                timer += Time.deltaTime;
                float normalizedDistance = timer / normalizedTime;

                playerModel.transform.localPosition = Vector3.Lerp(startPosition, finalPosition, normalizedDistance);

                yield return null;
            }

            playerModel.transform.localPosition = finalPosition;

            if (callback != null)
                callback();
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            CommonRoot = ResolveDependency<ICommonRoot>();
            PlayerModelRegionManager = ResolveDependency<IPlayerModelRegionManager>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Arguments that are not ints are skipped. If several ints arrive, the last one wins;
            // if none arrive, PlayerId keeps its value.
            foreach (object arg in args)
            {
                if (arg is int)
                    PlayerId = (int) arg;                
            }
        }

        public int PlayerId { get; set; }
    }
}
