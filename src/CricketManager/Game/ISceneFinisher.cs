/*
 * Contract for finishing a scene, given an Action callback.
 */
using System;

namespace CricketManager.Game
{
    public interface  ISceneFinisher
    {
        void FinishScene(Action callback);
    }
}
