// Stand-in for the Unity Ads service (UnityEngine.Advertisements, Unity Ads 2.x): only the members
// the project uses. There is no ad network on this machine: the service is not initialized and no
// placement is ready, unless a test's own call says so through the stand-in-only
// Advertisement.StandInSetReady. Show reports ShowResult.Failed when not ready; when ready it
// reports StandInShowResult (Finished unless changed). Callbacks run at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public enum PlacementState { Ready = 0, NotAvailable = 1, Disabled = 2, Waiting = 3, NoFill = 4 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        private static bool _ready;

        public static string version { get { return "2.0.0-stand-in"; } }
        public static bool isSupported { get { return false; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get { return false; } }
        public static bool testMode { get; set; }
        public static bool debugMode { get; set; }
        public static string gameId { get; private set; }

        // Stand-in only: a test's own call makes the service initialized with every placement ready
        // (or not), and chooses what a shown ad reports.
        public static void StandInSetReady(bool ready)
        {
            _ready = ready;
            isInitialized = ready;
        }

        public static ShowResult StandInShowResult { get; set; } = ShowResult.Finished;

        public static void StandInReset()
        {
            _ready = false;
            isInitialized = false;
            gameId = null;
            StandInShowResult = ShowResult.Finished;
        }

        public static void Initialize(string gameId) { Initialize(gameId, false); }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
        }

        public static bool IsReady() { return _ready; }

        public static bool IsReady(string placementId) { return _ready; }

        public static PlacementState GetPlacementState() { return _ready ? PlacementState.Ready : PlacementState.NotAvailable; }

        public static PlacementState GetPlacementState(string placementId) { return GetPlacementState(); }

        public static void Show() { Show(null, null); }

        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = _ready ? StandInShowResult : ShowResult.Failed;
            if (!_ready) Debug.LogWarning("[Ads stand-in] Placement '" + placementId + "' is not ready.");
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
        }
    }
}
