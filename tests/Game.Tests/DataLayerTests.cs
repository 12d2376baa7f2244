/*
 * Runs the game's data controller and its server requests against the test server, checking the
 * replies and the requests the server logs. xUnit makes a new instance for each test, so every
 * test gets a fresh frame log and a fresh root. The constructor waits for that root to activate
 * before any request is made. Callbacks fill local variables that WaitUntil polls, and Sent then
 * searches the logged frames for a substring to show what was actually sent.
 */
using System.Collections.Generic;
using CricketManager.Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The data controller and the server API as the game joins them, against the game-server
	/// stand-in.
	/// </summary>
	public class DataLayerTests : ServerTest
	{
		private readonly List<string> _frames = new List<string>();
		private readonly DataAppRoot _root;

		public DataLayerTests()
		{
			// The log callback and Sent take the same lock, so appending to the list and searching
			// it never overlap.
			Server.Log = line => { lock (_frames) _frames.Add(line); };
			_root = new GameObject("AppRoot").AddComponent<DataAppRoot>();
			WaitUntil(() => _root.Activated);
		}

		private bool Sent(string text)
		{
			lock (_frames) return _frames.Exists(f => f.Contains(text));
		}

		[Fact]
		public void VersionThenDeviceLogInKeepsTheTokenForTheNextRequests()
		{
			ServerApiData.GetClientVersion version = null;
			_root.Data.Authentication.GetClientVersion(v => version = v);
			WaitUntil(() => version != null);
			Assert.Equal("1.0.0", version.Version.SupportedClientVersion);
			Assert.True(version.Version.IsClientVersionSupported);
			// The request name is matched with its quotes, as a key and value in the logged frame,
			// so a frame that only mentions the name in other text does not count.
			Assert.True(Sent("\"url\":\"get-client-version\""));

			ServerApiData.AuthByDevice login = null;
			_root.Data.Authentication.AuthByDevice("device-under-test", r => login = r);
			WaitUntil(() => login != null);
			Assert.Equal(ERegistrationStatus.TeamRegistrationRequired, login.UserInfo.RegistrationStatus);
			Assert.False(string.IsNullOrEmpty(login.Token));
			Assert.Equal(login.Token, _root.Data.Token);
			Assert.Same(login.UserInfo, _root.Data.Authentication.AuthUserInfo);

			// The team request is refused without the user's token; with it, the team is made.
			ServerApiData.RegisterTeam team = null;
			_root.Data.Authentication.RegisterUserTeam("Lions", ECountryName.England, r => team = r);
			WaitUntil(() => team != null);
			Assert.Equal(ERegistrationStatus.Completed, team.UserInfo.RegistrationStatus);
			Assert.Equal("Lions", team.TeamInfo.TeamName);
			// Finding the log-in token in any logged frame shows that a later request carried the
			// token stored by the device log-in.
			Assert.True(Sent(login.Token));
			Assert.Empty(Errors);
		}

		[Fact]
		public void ErrorReplyReachesTheCallerAndMaintenanceStopsRequests()
		{
			// The e-mail sign-in comes after the device log-in, whose token it carries.
			ServerApiData.AuthByDevice login = null;
			_root.Data.Authentication.AuthByDevice("device-under-test", r => login = r);
			WaitUntil(() => login != null);

			RequestErrorData error = null;
			_root.Data.Authentication.AuthByEmail("device-under-test", "player@example.com", "wrong", string.Empty, r => { }, e => error = e);
			WaitUntil(() => error != null);
			Assert.Equal("Wrong email or password", error.ErrorMessage);
			Assert.Equal(1, error.ErrorCode);
			Assert.Equal(EServerErrorType.DefaultError, error.ErrorType);

			Server.Maintenance = true;
			bool answered = false;
			_root.Data.Authentication.GetAssetBundleInfo(r => answered = true, e => answered = true);
			// After the maintenance count rises, five more frames give a late reply time to
			// arrive, and neither callback may have fired.
			WaitUntil(() => _root.MaintenanceCount > 0);
			RunFrames(5);
			Assert.False(answered);
		}
	}
}
