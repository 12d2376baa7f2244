// Plain stand-in for the GameAnalytics SDK for Unity (GameAnalyticsSDK): only the members the
// project uses. Nothing is sent anywhere: the calls are logged to the console.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public static bool SessionStarted { get; private set; }

        public static void StartSession()
        {
            SessionStarted = true;
            Debug.Log("[GameAnalytics stand-in] StartSession");
        }

        public static void EndSession()
        {
            SessionStarted = false;
            Debug.Log("[GameAnalytics stand-in] EndSession");
        }
    }
}
