// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string _deviceId;

        // Made once and kept in <data>/device-id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId == null)
                {
                    string path = Path.Combine(StandInSettings.DataDirectory, "device-id");
                    string id = File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
                    if (id.Length == 0)
                    {
                        id = Guid.NewGuid().ToString();
                        Directory.CreateDirectory(StandInSettings.DataDirectory);
                        File.WriteAllText(path, id);
                    }
                    _deviceId = id;
                }
                return _deviceId;
            }
        }

        /// <summary>
        /// These are fixed values here, unlike Unity, which reads the memory size and model from
        /// the device.
        /// </summary>
        public static int systemMemorySize { get { return 4096; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }

        internal static void DropCache() { _deviceId = null; }
    }
}
