/*
 * Drives per-frame updates for registered players and one ball, and wraps coroutine start, wait
 * and stop so code without its own MonoBehaviour can run coroutines here. Start creates the player
 * list, so it must run before AddPlayerToUpdate, Update or Dispose. Dispose disposes and forgets
 * every registered player and the ball.
 */
using UnityEngine;
using PrineFen.Foundation.Unity;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class CommonRoot : UnityServiceManager, ICommonRoot
    {
        List<Player> _players;
        Ball _cricketBall;

        public void AddPlayerToUpdate(Player player)
        {
            // Duplicates are ignored, so each player is updated at most once per frame.
            if(!_players.Contains(player))
                _players.Add(player);
        }

        public void InitializeBall(Ball cricketBall)
        {
            _cricketBall = cricketBall;
        }

        public new void Update()
        {
            foreach(var player in _players)
            {
                player.Update();
            }

            // The ball is updated only once it has a transform.
            if (_cricketBall != null && _cricketBall.BallTransform != null)
            {
                _cricketBall.Update();
            }
        }
        public new void LateUpdate()
        {
        }

        public void Start()
        {
            _players = new List<Player>();
        }

        public void ExecuteCoroutine(System.Collections.IEnumerator coroutine)
        {
            StartCoroutine(coroutine);
        }

        public System.Collections.IEnumerator YieldCoroutine(System.Collections.IEnumerator coroutine)
        {
            // Yielding the started coroutine makes the caller wait until it finishes.
            yield return StartCoroutine(coroutine);
        }

        public void EndCoroutine(System.Collections.IEnumerator coroutine)
        {
            StopCoroutine(coroutine);
        }

        public void EndAllCoroutines()
        {
            StopAllCoroutines();
        }

        public void Dispose()
        {
            foreach (var player in _players)
            {
                player.Dispose();
            }

            _players.Clear();
            _cricketBall = null;
        }
    }
}
