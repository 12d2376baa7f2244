// Plain stand-in for the Google Play Games plug-in (GooglePlayGames.OurUtils): only the members
// the project uses. The stand-in's callbacks already run on the game's (main) thread, so the
// action runs at once.
using System;

namespace GooglePlayGames.OurUtils
{
    public class PlayGamesHelperObject : UnityEngine.MonoBehaviour
    {
        public static void RunOnGameThread(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");
            action();
        }
    }
}
