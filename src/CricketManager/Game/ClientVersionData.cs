namespace CricketManager.Game
{
    /// <summary>
    /// The client version the server supports. The last two properties are filled by the client
    /// after comparing it with its own version.
    /// </summary>
    public class ClientVersionData
    {
        #region Properties

        public string SupportedClientVersion { get; set; }
        public bool IsClientVersionSupported { get; set; }
        public string VersionSupportMessage { get; set; }

        #endregion Properties
    }
}
