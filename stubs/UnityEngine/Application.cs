// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        public static string persistentDataPath { get { return StandInSettings.Folder("persistent"); } }
        public static string temporaryCachePath { get { return StandInSettings.Folder("cache"); } }
        public static string dataPath { get { return StandInSettings.Folder("data"); } }
        public static string streamingAssetsPath { get { return StandInSettings.Folder(System.IO.Path.Combine("data", "StreamingAssets")); } }

        /// <summary>
        /// These values never change. Unity reports the platform, editor, play and mobile state of
        /// the player that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Cricket Manager"; } }
        public static string companyName { get { return "PrineFen"; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This always reports a local-network connection, where Unity reports the device's actual
        /// reachability.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// This only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        // Sends OnApplicationQuit to every live behaviour once, saves PlayerPrefs and ends PlayerLoop.Run().
        public static void Quit()
        {
            if (PlayerLoop.IsQuitting) return;
            PlayerLoop.IsQuitting = true;
            foreach (MonoBehaviour mb in Lifecycle.Behaviours.ToArray())
                if (!mb._destroyed) Messages.Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Old level API (see LevelLoader): the load completes in the next frame.
        public static string loadedLevelName { get { return LevelLoader.LoadedLevelName; } }
        public static AsyncOperation LoadLevelAsync(string name) { return LevelLoader.Queue(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LevelLoader.Queue(name, true); }
        public static void LoadLevel(string name) { LevelLoader.Queue(name, false); }
        public static void LoadLevelAdditive(string name) { LevelLoader.Queue(name, true); }
    }
}
