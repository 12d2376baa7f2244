// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    // The active social platform (the engine's own, where no one signs in, unless a plug-in such as
    // Google Play Games activates itself).
    public static class Social
    {
        private static readonly ISocialPlatform Local = new LocalPlatform();
        private static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get { return _active ?? Local; }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}
