// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): only the members the project uses.
// The built-in platform has no account: authentication reports false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    // The engine's own platform (Social.Active until a plug-in replaces it): no one signs in.
    internal sealed class LocalPlatform : ISocialPlatform
    {
        private sealed class NoUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return "0"; } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return UserState.Offline; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
            public void Authenticate(Action<bool, string> callback) { if (callback != null) callback(false, "No account is signed in."); }
        }

        private readonly ILocalUser _user = new NoUser();

        public ILocalUser localUser { get { return _user; } }
    }
}
