/*
 * Declares loading a sub-scene by name with arguments or by index without them, and forwarding
 * extra parameters. It also exposes the parent switcher and an overlay camera.
 */
using PrineFen.Foundation;
using UnityEngine;

namespace CricketManager.Game
{
    public interface ISubSceneSwitcher
    {
        IPdaStateSwitcher ParentStateSwitcher { get; }

        Camera LevelOverlayCamera { get; }

        void SwitchToScene(string sceneName, params object[] args);

        void SwitchToScene(int sceneIndex);

        void SendParams(params object[] objs);
    }
}
