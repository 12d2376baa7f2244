// Stand-in for the Unity engine (UnityEngine): the stand-in's own settings, read from the
// environment in this one place (and read again after PlayerLoop.Reset()).
using System;
using System.IO;

namespace UnityEngine
{
    internal static class StandInSettings
    {
        public const string DataDirVariable = "CRICKET_DATA_DIR";
        public const string PingAddressVariable = "CRICKET_PING_ADDRESS";

        private static string _dataDirectory;
        private static string _pingAddress;

        // The data folder: persistent data, cache, PlayerPrefs and the device id live under it.
        public static string DataDirectory
        {
            get
            {
                if (_dataDirectory == null)
                {
                    string value = Environment.GetEnvironmentVariable(DataDirVariable);
                    _dataDirectory = Path.GetFullPath(string.IsNullOrEmpty(value)
                        ? Path.Combine(Environment.CurrentDirectory, "PlayerData") : value);
                }
                return _dataDirectory;
            }
        }

        // The address that Ping asks, whatever address the code names.
        public static string PingAddress
        {
            get
            {
                if (_pingAddress == null)
                {
                    string value = Environment.GetEnvironmentVariable(PingAddressVariable);
                    _pingAddress = string.IsNullOrEmpty(value) ? "127.0.0.1" : value;
                }
                return _pingAddress;
            }
        }

        // A folder under the data folder, created on first use.
        public static string Folder(string relative)
        {
            string path = Path.Combine(DataDirectory, relative);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Reload()
        {
            _dataDirectory = null;
            _pingAddress = null;
            SystemInfo.DropCache();
        }
    }
}
