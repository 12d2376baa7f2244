/*
 * Contract for starting a scene, given an Action callback.
 */
using System;

namespace CricketManager.Game
{
    public interface ISceneStarter
    {
        void StartScene(Action callback);
    }
}
