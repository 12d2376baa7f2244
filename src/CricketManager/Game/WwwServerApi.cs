/*
 * Builds the game client's server requests and handles what comes back from them. The typed
 * methods all go through CreateRequest or ProcessRequest. These wrap a WebSocketServerRequest
 * around a url taken from the reply type's name, add named parameters, and in CreateRequest add
 * the token last. Object arguments become SimpleJSON nodes through the reflection in ToJson. Each
 * request is given this service, whose public methods log a request, check a websocket or WWW
 * reply and deserialize its text. Initialize must run before any request, because only it sets the
 * serializer and websocket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Cricket.Messaging;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// The server API service. Each ServerApiData reply type names a server method, whose url is
	/// the type name in kebab case (GetClientVersion is "get-client-version"); the request goes
	/// out as an rpc frame over the websocket and its reply is checked and deserialized here.
	/// Images and files are downloaded with WWW.
	/// </summary>
	public class WwwServerApi : UnityServiceManager, IServerApi
	{
		#region - Constants -
		/// <summary>
		/// The placeholders are the transport ("WWW" or "Socket"), the request name, the url, and
		/// the parameter text, which starts each pair with a space.
		/// </summary>
		private const string cRequestLogFormat = "[ServerApi] {0} request '{1}' to '{2}'{3}";
		private const string cResponseErrorFormat = "[ServerApi] '{0}' failed: {1}";
		private const string cNoResponse = "No response";
		/// <summary>
		/// The same name is added to every CreateRequest and left out of request logs.
		/// </summary>
		private const string cTokenParam = "token";
		#endregion - Constants -

		#region - Variables -
		private IServerRequestSerializer _serializer;
		private IWebSocket _webSocket;
		/// <summary>
		/// Each reply type's kebab-case url, filled by GetUrl the first time that type is used.
		/// </summary>
		private readonly Dictionary<Type, string> _urls = new Dictionary<Type, string>();
		#endregion - Variables -

		#region - Service -
		/// <summary>
		/// Only stores the collaborators and turns logging on; no connection is opened here.
		/// </summary>
		public void Initialize(IServerRequestSerializer serializer, IWebSocket webSocket, bool useProductionServer)
		{
			_serializer = serializer;
			_webSocket = webSocket;
			LogEnabled = true;
		}

		public override string Name
		{
			get { return "ServerApi"; }
		}

		public bool LogEnabled { get; set; }
		#endregion - Service -

		#region - Used by requests -
		/// <summary>
		/// Unlike the overload with a form, this one writes no request log.
		/// </summary>
		public WWW CreateWww(string name, string url)
		{
			return new WWW(url);
		}

		/// <summary>
		/// The request is logged as a WWW one before the download starts.
		/// </summary>
		public WWW CreateWww(string name, string url, WWWForm form, Dictionary<string, string> logParams)
		{
			AddRequestLog(name, url, true, logParams);
			return new WWW(url, form);
		}

		/// <summary>
		/// A download passes when it has no error; a failed one takes its code and message from the
		/// reply text, when that is the server's envelope.
		/// </summary>
		public bool CheckWwwResponse(string name, WWW www, out int code, out string description)
		{
			// Both outputs are cleared first, so a passing download reports code 0 and an empty
			// description.
			code = 0;
			description = string.Empty;
			if (string.IsNullOrEmpty(www.error))
				return true;

			// The error body may hold the server's status envelope. If it yields no message, the
			// WWW error text is used instead.
			_serializer.DeserializeResponseStatusData(www.text, out code, out description);
			if (string.IsNullOrEmpty(description))
				description = www.error;

			Debug.LogWarningFormat(cResponseErrorFormat, name, description);
			return false;
		}

		/// <summary>
		/// A reply passes when the server reports success; otherwise its error code and message
		/// are handed on.
		/// </summary>
		public bool CheckWebSocketResponse(string name, IResponse response, out int code, out string description)
		{
			// A missing reply is reported as UnknownError with the text "No response".
			if (response == null)
			{
				code = (int)EServerErrorType.UnknownError;
				description = cNoResponse;
				return false;
			}

			// Code and message are copied even on success, so callers always get the reply's own
			// values.
			code = response.ErrorCode;
			description = response.ErrorMessage;
			if (!response.IsSuccess)
			{
				Debug.LogWarningFormat(cResponseErrorFormat, name, description);
			}

			return response.IsSuccess;
		}

		/// <summary>
		/// The reply's data as the type's object, or null with the reason in errorMessage.
		/// </summary>
		public object DeserializeResponse(Type type, string name, string text, out string errorMessage)
		{
			// On success errorMessage stays empty. Any serializer exception is caught: only its
			// message is handed back, while the full exception goes to the warning log.
			errorMessage = string.Empty;
			try
			{
				return _serializer.DeserializeResponse(type, text);
			}
			catch (Exception e)
			{
				errorMessage = e.Message;
				Debug.LogWarningFormat(cResponseErrorFormat, name, e);
				return null;
			}
		}

		public void AddRequestLog(string name, string url, bool isWww, Dictionary<string, string> logParams)
		{
			// With logging off, nothing is built or written.
			if (!LogEnabled)
				return;

			var text = new StringBuilder();
			if (logParams != null)
			{
				foreach (var pair in logParams)
				{
					// The token never reaches the log. For example, the pairs matchId=5 and token
					// log only " matchId=5".
					if (pair.Key != cTokenParam)
						text.AppendFormat(" {0}={1}", pair.Key, pair.Value);
				}
			}

			Debug.LogFormat(cRequestLogFormat, isWww ? "WWW" : "Socket", name, url, text);
		}
		#endregion - Used by requests -

		#region - IServerApi -
		public IServerDataRequest<T> ProcessRequest<T>(IServerApiArgument[] args) where T : class, IServerApiResponse, new()
		{
			// Unlike CreateRequest, no token is added here; any token must come in through args.
			var request = new WebSocketServerRequest<T>(this, _webSocket, typeof(T).Name, GetUrl(typeof(T)));
			AddArguments(request, args);
			return request;
		}

		public IServerDataRequest ProcessRequest(Type dataType, IServerApiArgument[] args)
		{
			// The non-generic form is for a reply type known only at runtime; its url comes from
			// the same name rule.
			var request = new WebSocketServerRequest(this, _webSocket, dataType, dataType.Name, GetUrl(dataType));
			AddArguments(request, args);
			return request;
		}

		public IServerDataRequest<ServerApiData.SaveDefaultBowlers> SaveMatchBowlers(string token, TacticsItem[] bowlers, int matchId)
		{
			// An explicit url overrides the name rule. The same reply type as SaveDefaultBowlers
			// ("save-default-bowlers") is used here for a different server method.
			return CreateRequest<ServerApiData.SaveDefaultBowlers>("save-match-bowlers", token,
				"matchId", Convert.ToString(matchId), "bowlers", ToJson(bowlers));
		}

		public IServerDataRequest<ServerApiData.SaveDefaultBatsmenOrder> SaveMatchBatsmenOrder(string token, TacticsItem[] batsmenOrder, int matchId)
		{
			return CreateRequest<ServerApiData.SaveDefaultBatsmenOrder>("save-match-batsmen-order", token,
				"matchId", Convert.ToString(matchId), "batsmenOrder", ToJson(batsmenOrder));
		}

		public IServerDataRequest<ServerApiData.GetAuctionPlayers> GetAuctionPlayers(string token)
		{
			return CreateRequest<ServerApiData.GetAuctionPlayers>(null, token);
		}

		public IServerDataRequest<ServerApiData.GetAuctions> GetAuctions(string token)
		{
			return CreateRequest<ServerApiData.GetAuctions>(null, token);
		}

		public IServerDataRequest<ServerApiData.GetFreeAgentsBuyingPlayers> GetFreeAgentsBuyingPlayers(string token)
		{
			return CreateRequest<ServerApiData.GetFreeAgentsBuyingPlayers>(null, token);
		}

		public IServerDataRequest<ServerApiData.GetMatchStatistics> GetMatchStatistics(string token, int matchId)
		{
			// The id goes out as text, as every non-JSON value does in CreateRequest.
			return CreateRequest<ServerApiData.GetMatchStatistics>(null, token, "matchId", Convert.ToString(matchId));
		}

		public IServerDataRequest<ServerApiData.GetHospitalPlayers> GetHospitalPlayers(string token)
		{
			return CreateRequest<ServerApiData.GetHospitalPlayers>(null, token);
		}

		public IServerDataRequest<ServerApiData.SaveDefaultBowlers> SaveDefaultBowlers(string token, TacticsItem[] bowlers)
		{
			return CreateRequest<ServerApiData.SaveDefaultBowlers>(null, token, "bowlers", ToJson(bowlers));
		}

		public IServerDataRequest<ServerApiData.SaveDefaultBatsmenOrder> SaveDefaultBatsmenOrder(string token, TacticsItem[] batsmenOrder)
		{
			return CreateRequest<ServerApiData.SaveDefaultBatsmenOrder>(null, token, "batsmenOrder", ToJson(batsmenOrder));
		}

		public bool IsSessionInitialized
		{
			// Counts as initialized only while the websocket is connected. It is false before
			// Initialize, when _webSocket is null.
			get { return _webSocket != null && _webSocket.IsConnected; }
		}

		/// <summary>
		/// The players of a team, or of a user when byUser is set; the user's own with no id.
		/// </summary>
		public IServerDataRequest<ServerApiData.UserPlayers> GetUserPlayers(string token, int teamId = -1, bool byUser = false)
		{
			// The default -1, or any negative id, sends no id, so the server answers for the
			// token's user.
			if (teamId < 0)
				return CreateRequest<ServerApiData.UserPlayers>(null, token);

			// byUser picks the parameter name. For example, id 7 with byUser true sends userId=7,
			// and without it teamId=7.
			return CreateRequest<ServerApiData.UserPlayers>(null, token, byUser ? "userId" : "teamId", Convert.ToString(teamId));
		}

		public IServerDataRequest<ServerApiData.FindTeams> FindTeams(int page, int limit, ETeamsSearchType teamsSearchType, EPlayerStatus onlineStatus, string token)
		{
			return CreateRequest<ServerApiData.FindTeams>(null, token, "page", Convert.ToString(page), "limit", Convert.ToString(limit),
				"searchType", teamsSearchType.ToString(), "onlineStatus", onlineStatus.ToString());
		}

		public IWwwServerDataRequest<ServerApiData.GetSprite> GetSprite(string url)
		{
			// Sprites are fetched by WWW from the given address, with no token and no websocket.
			return new WwwServerRequest<ServerApiData.GetSprite>(this, typeof(ServerApiData.GetSprite).Name, url, true);
		}

		public IServerDataRequest<ServerApiData.SaveLogoConstructorInfo> SaveLogoConstructorInfo(string token, UserLogoConstructorInfo logoConstructorInfo)
		{
			return CreateRequest<ServerApiData.SaveLogoConstructorInfo>(null, token, "logoInfo", ToJson(logoConstructorInfo));
		}

		/// <summary>
		/// The PNG goes as base64 text in the "image" parameter.
		/// </summary>
		public IServerDataRequest<ServerApiData.UploadTeamLogo> UploadTeamLogo(string token, byte[] textureData)
		{
			// Null data is sent as an empty base64 string rather than failing in Convert.
			return CreateRequest<ServerApiData.UploadTeamLogo>(null, token, "image", Convert.ToBase64String(textureData ?? new byte[0]));
		}

		public IServerDataRequest<ServerApiData.BuyLogoElements> BuyLogoElements(string token, UserLogoConstructorInfo userLogoConstructorInfo)
		{
			return CreateRequest<ServerApiData.BuyLogoElements>(null, token, "logoInfo", ToJson(userLogoConstructorInfo));
		}

		public IServerDataRequest<ServerApiData.SaveAvatarInfo> SaveAvatarInfo(string token, int avatarId, UserAvatarInfo avatarInfo, UserFrameInfo frameInfo)
		{
			return CreateRequest<ServerApiData.SaveAvatarInfo>(null, token, "avatarId", Convert.ToString(avatarId),
				"avatarInfo", ToJson(avatarInfo), "frameInfo", ToJson(frameInfo));
		}

		public IServerDataRequest<ServerApiData.SavePlayerForm> SavePlayerForm(string token, PlayerFormConstructorInfo formConstructorInfo)
		{
			return CreateRequest<ServerApiData.SavePlayerForm>(null, token, "playerForm", ToJson(formConstructorInfo));
		}

		public IServerDataRequest<ServerApiData.BuyPlayerForm> BuyPlayerForm(string token, int patternId, string primaryColor, string patternColor)
		{
			return CreateRequest<ServerApiData.BuyPlayerForm>(null, token, "patternId", Convert.ToString(patternId),
				"primaryColor", primaryColor, "patternColor", patternColor);
		}

		public IServerDataRequest<ServerApiData.GetMailMessages> GetMailMessages(string token, int page, int limit, ELetterCategory[] letters)
		{
			// The categories go out as a JSON array of their enum names.
			return CreateRequest<ServerApiData.GetMailMessages>(null, token, "page", Convert.ToString(page),
				"limit", Convert.ToString(limit), "groupNames", ToJson(letters));
		}

		/// <summary>
		/// The server's HTTP address, from the websocket URL setting.
		/// </summary>
		public string ServerUrl
		{
			get
			{
				// A url starting "wss:" becomes "https:" and one starting "ws:" becomes "http:",
				// with the rest kept. Any other url is returned as it is.
				string url = WebSocketClientReconnecting.ServerUrl;
				return url.StartsWith("wss:") ? "https:" + url.Substring(4) : url.StartsWith("ws:") ? "http:" + url.Substring(3) : url;
			}
		}
		#endregion - IServerApi -

		#region - Private methods -
		/// <summary>
		/// The url of a reply type: its name in kebab case.
		/// </summary>
		private string GetUrl(Type dataType)
		{
			string url;
			if (!_urls.TryGetValue(dataType, out url))
			{
				var text = new StringBuilder();
				string name = dataType.Name;
				for (int i = 0; i < name.Length; i++)
				{
					// A hyphen goes before a capital only after a lowercase letter or a digit, so
					// runs of capitals stay together. "Top10Players" gives "top10-players", and
					// "GetURLInfo" gives "get-urlinfo".
					if (i > 0 && char.IsUpper(name[i]) && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1])))
						text.Append('-');
					text.Append(char.ToLowerInvariant(name[i]));
				}

				url = text.ToString();
				_urls.Add(dataType, url);
			}

			return url;
		}

		private static void AddArguments(WebSocketServerRequest request, IServerApiArgument[] args)
		{
			// Null args means a request with no parameters.
			if (args == null)
				return;

			foreach (var arg in args)
			{
				request.AddParam(arg.NodeName, arg.NodeValue);
			}
		}

		/// <summary>
		/// A request of the reply type T to the url (the type's own when null), with the pairs of
		/// names and values given and the token last.
		/// </summary>
		private IServerDataRequest<T> CreateRequest<T>(string url, string token, params object[] nameValuePairs) where T : class, new()
		{
			var request = new WebSocketServerRequest<T>(this, _webSocket, typeof(T).Name, url ?? GetUrl(typeof(T)));
			// The arguments are read as name, value pairs; a last name with no value is skipped.
			// With three items, only the pair at 0 and 1 is added.
			for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
			{
				// JSONNode values are kept as nodes, so arrays and objects nest in the frame.
				// Anything else is made text by Convert.ToString in the current culture, and a
				// null value becomes an empty string.
				var value = nameValuePairs[i + 1] as JSONNode ?? Convert.ToString(nameValuePairs[i + 1]);
				request.AddParam((string)nameValuePairs[i], value);
			}

			// Added after the pairs, so the token is always the request's last parameter.
			request.AddParam(cTokenParam, token);
			return request;
		}

		/// <summary>
		/// An object as the server reads it: public properties under camel-case keys, enums by
		/// name, numbers and text as strings, arrays as arrays.
		/// </summary>
		private static JSONNode ToJson(object value)
		{
			// Null becomes an empty string node, not a JSON null.
			if (value == null)
				return string.Empty;

			var array = value as IEnumerable;
			// Strings are enumerable as characters, so they are kept out of the array branch.
			if (array != null && !(value is string))
			{
				var result = new JSONArray();
				foreach (var item in array)
				{
					result.Add(ToJson(item));
				}

				return result;
			}

			Type type = value.GetType();
			// Invariant culture keeps numbers the same in every locale, so 1.5 is always "1.5".
			// Enums are written by name.
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
				return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

			var node = new JSONClass();
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				// Write-only properties and indexers are skipped, and fields are not included at
				// all. The key lowers only the first letter, so PatternId becomes "patternId", and
				// each value is converted recursively.
				if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
					node[char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1)] = ToJson(property.GetValue(value, null));
			}

			return node;
		}
		#endregion - Private methods -
	}
}
