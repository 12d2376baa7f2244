/*
 * Level root behaviour for cricket states whose start and finish hooks just invoke the callback,
 * if given. CricketManagerState runs these hooks when it enters and leaves a level.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class CricketLevelBehaviour<TState> : UnityLevelBehaviour<TState, AppRoot>, ISceneStarter, ISceneFinisher where TState : CricketManagerState
    {
        public virtual void FinishScene(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void StartScene(Action callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
