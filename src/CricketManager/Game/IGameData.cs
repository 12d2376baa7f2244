/*
 * Declares two contracts with no behaviour of their own: a root that takes a ball and players to
 * update, runs update and start hooks and manages coroutines, and a team's name, players and
 * trainer.
 */
using System.Collections;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public interface ICommonRoot
    {
        void InitializeBall(Ball cricketBall);
        void AddPlayerToUpdate(Player player);
        void Update();
        void LateUpdate();
        void Start();
        void ExecuteCoroutine(IEnumerator coroutine);
        /// <summary>
        /// Unlike ExecuteCoroutine, this returns an IEnumerator, so a caller can yield on the
        /// result.
        /// </summary>
        IEnumerator YieldCoroutine(IEnumerator coroutine);
        void EndCoroutine(IEnumerator coroutine);
        void EndAllCoroutines();
        void Dispose();
    }

    public interface ITeam
    {
        string Name { get; set; }
        List<Player> Players { get; set; }
        Trainer TeamTrainer { get; set; }
    }

}
