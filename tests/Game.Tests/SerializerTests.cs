/*
 * Feeds hand-written JSON replies to the request serializer and checks either the typed objects it
 * returns or the exceptions it throws. Read wraps a data node in a successful reply, so each case
 * writes only what sits under data.
 */
using CricketManager.Game;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The reply parser the server API uses for every data request.
	/// </summary>
	public class SerializerTests
	{
		private readonly JsonRequestSerializer _serializer = new JsonRequestSerializer();

		private T Read<T>(string data) where T : class, new()
		{
			// For example, Read of {} parses {"success":true,"data":{}}.
			return _serializer.DeserializeResponse<T>("{\"success\":true,\"data\":" + data + "}");
		}

		[Fact]
		public void RepliesOfEachFamilyBecomeTheirTypes()
		{
			// empty: nothing is read, not even a missing data node
			Assert.NotNull(_serializer.DeserializeResponse<ServerApiData.Logout>("{\"success\":\"true\"}"));

			// values
			var options = Read<ServerApiData.GetUserOptions>("{\"disablePushNotifications\":true,\"disableMatchResultNotifications\":\"false\"}");
			// Booleans are read alike from JSON true and from the string "false".
			Assert.True(options.DisablePushNotifications);
			Assert.False(options.DisableMatchResultNotifications);

			// an object, by member names
			var login = Read<ServerApiData.AuthByDevice>("{\"token\":\"t1\",\"userInfo\":{\"userId\":7,\"displayName\":\"Ann\",\"registrationStatus\":\"Completed\",\"loginMethod\":\"Email\"},\"socialProviderInfo\":{\"facebook\":{\"id\":\"fb7\"}}}");
			Assert.Equal("t1", login.Token);
			Assert.Equal(7, login.UserInfo.UserId);
			Assert.Equal("Ann", login.UserInfo.DisplayName);
			// Enums are matched by member name.
			Assert.Equal(ERegistrationStatus.Completed, login.UserInfo.RegistrationStatus);
			Assert.Equal(ELoginMethod.Email, login.UserInfo.LoginMethod);
			// FacebookId is taken from the nested socialProviderInfo.facebook.id.
			Assert.Equal("fb7", login.FacebookId);

			// an array
			var bundles = Read<ServerApiData.GetAssetBundleInfo>("{\"files\":[{\"id\":1,\"version\":3,\"name\":\"Bundles\",\"url\":\"http://127.0.0.1/b.zip\",\"assetBundleTargetPlatform\":\"Ios\"},{\"id\":2}]}");
			// The second file has only an id and still counts, so missing members do not drop an
			// element.
			Assert.Equal(2, bundles.AssetBundles.Length);
			Assert.Equal(3, bundles.AssetBundles[0].Version);
			Assert.Equal(EAssetBundleTargetPlatform.Ios, bundles.AssetBundles[0].AssetBundleTargetPlatform);

			// a page of a longer list
			var teams = Read<ServerApiData.FindTeams>("{\"teams\":[{\"teamId\":4,\"teamName\":\"Lions\"}],\"_meta\":{\"totalCount\":21,\"pageCount\":3,\"currentPage\":2,\"perPage\":10}}");
			Assert.Equal("Lions", teams.Teams[0].TeamName);
			// The _meta node becomes MetaInfo.
			Assert.Equal(21, teams.MetaInfo.TotalCount);
			Assert.Equal(2, teams.MetaInfo.CurrentPage);
		}

		[Fact]
		public void RepliesWithoutStatusOrWithAFailureAreRefused()
		{
			var noStatus = Assert.Throws<ServerApiDeserializeException>(() => _serializer.DeserializeResponse<ServerApiData.Logout>("{\"data\":{}}"));
			// A reply without success is refused even when it has a data node.
			Assert.Equal("No response status specified", noStatus.Message);

			var failed = Assert.Throws<ServerApiDeserializeException>(() => _serializer.DeserializeResponse<ServerApiData.Logout>("{\"success\":false,\"message\":\"Taken\"}"));
			// On failure, the exception carries the reply's message.
			Assert.Equal("Taken", failed.Message);

			int code;
			string message;
			// Reads the error code and the message without throwing.
			_serializer.DeserializeResponseStatusData("{\"success\":false,\"errorCode\":101,\"message\":\"Confirm\"}", out code, out message);
			Assert.Equal(101, code);
			Assert.Equal("Confirm", message);
		}
	}
}
