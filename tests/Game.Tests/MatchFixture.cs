using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Cricket.Messaging;
using CricketManager.Game;
using GameServer;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
	/// <summary>
	/// The data layer as DataAppRoot builds it, plus the match services the game's AppRoot adds
	/// (game play controller with its play states, common root, special moment images,
	/// application settings).
	/// </summary>
	public class MatchAppRoot : DataAppRoot
	{
		public IGamePlay GamePlay { get; private set; }
		public IApplicationSettings Settings { get; private set; }

		protected override void InitializeAppServices(GameObject serviceRoot)
		{
			base.InitializeAppServices(serviceRoot);
			GamePlay = GamePlayController.Initialize(serviceRoot);
			_dependencyContainer.Register(GamePlay);
			_dependencyContainer.Register(GamePlayController.InitializeCommonRoot(serviceRoot));
			_dependencyContainer.Register(GameControllerRoot.InitializeSpecialMomentImagesController(serviceRoot));
			Settings = UnityUtility.CreateServiceManager<ApplicationSettings>(serviceRoot, true);
			_dependencyContainer.Register(Settings);
		}
	}

	/// <summary>
	/// A signed-in user (the stand-in's seed user 1, team 1) whose match events reach the game's
	/// MatchEventHandler through real event frames pushed by the server stand-in.
	/// </summary>
	public abstract class MatchTest : ServerTest
	{
		protected const int MatchId = 42;
		protected readonly List<string> Frames = new List<string>();
		protected readonly MatchAppRoot Root;
		protected readonly PopupKeeper Popups = new PopupKeeper();
		protected readonly SplashRunner Splash = new SplashRunner();

		private static readonly MethodInfo PushEventMethod =
			typeof(StandInServer).GetMethod("PushEvent", BindingFlags.Instance | BindingFlags.NonPublic);

		protected MatchTest()
		{
			Server.Log = line => { lock (Frames) Frames.Add(line); };
			Root = new GameObject("AppRoot").AddComponent<MatchAppRoot>();
			WaitUntil(() => Root.Activated);

			ServerApiData.AuthByDevice login = null;
			Root.Data.Authentication.AuthByDevice("registered-device", r => login = r);
			WaitUntil(() => login != null);
			// What the menu's get-user-info and user-players replies would have stored: the
			// user's team and two of its batsmen.
			Root.Data.UserInfo = new UserInfo { TeamInfo = login.TeamInfo };
			Root.Data.UserPlayers = new[] { new PlayerInfo { PlayerId = 11 }, new PlayerInfo { PlayerId = 12 } };

			// As StartMenuScreenState does once the menu is up.
			new MatchEventHandler(Root.Data, Splash, Popups, null, Root.Settings, Root.WebSocket).RegisterMatchEvents();
		}

		protected IMatchData Match { get { return Root.Data.Match; } }

		protected bool Sent(string text, int times = 1)
		{
			lock (Frames) return Frames.FindAll(f => f.Contains(text)).Count >= times;
		}

		/// <summary>
		/// A finish makes the handler refetch roster and user; their frames go out from threads
		/// of their own, so a test that ends on a finish waits for them to be sent.
		/// </summary>
		protected void WaitForRefetch(int times)
		{
			WaitUntil(() => Sent("\"url\":\"user-players\"", times) && Sent("\"url\":\"get-user-info\"", times));
		}

		/// <summary>
		/// The server pushes one match event to the user; retried until the client's subscription
		/// to the match channel has reached the server.
		/// </summary>
		protected void Push(string eventType, string data)
		{
			string channel = Root.WebSocket[EWebSocketEventType.Match];
			WaitUntil(() => (int)PushEventMethod.Invoke(Server, new object[] { "1", channel, eventType, JsonNode.Parse(data).AsObject() }) > 0);
		}

		protected static string MatchInfo(int hostTeamId = 1, int guestTeamId = 101)
		{
			return "{\"commonInfo\":{\"matchId\":" + MatchId + "},\"hostTeam\":{\"teamId\":" + hostTeamId
				+ ",\"teamName\":\"Harbour Strikers\"},\"guestTeam\":{\"teamId\":" + guestTeamId
				+ ",\"teamName\":\"Valley Rovers\",\"isBot\":true}}";
		}

		/// <summary>The match is set up by its inited event, the user's team (1) hosting and choosing the coin side.</summary>
		protected InitializedMatchData StartMatch()
		{
			Push("inited", "{\"matchInfo\":" + MatchInfo() + ",\"coinsideChooserTeamInfo\":{\"teamId\":1}}");
			WaitUntil(() => Match.CurrentMatchData != null);
			return Match.CurrentMatchData;
		}

		protected static string Time(DateTime utc)
		{
			return utc.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// The scene players the game mode root loads from bundles, reduced to what choosing the
		/// play states reads: the keeper's and a fielder's catch points.
		/// </summary>
		protected static InningsResultData FieldWithCatchPoints()
		{
			var keeper = (WicketKeeper)RuntimeHelpers.GetUninitializedObject(typeof(WicketKeeper));
			var fielder = (FieldPlayer)RuntimeHelpers.GetUninitializedObject(typeof(FieldPlayer));
			PropertyInfo catchPoints = typeof(FieldPlayer).GetProperty("CatchPoints");
			catchPoints.SetValue(keeper, new Dictionary<EPlayerCatchType, PlayerSocketInfo> { { EPlayerCatchType.OneHandRightCatchPoint, null } });
			catchPoints.SetValue(fielder, new Dictionary<EPlayerCatchType, PlayerSocketInfo> { { EPlayerCatchType.UpCatchPoint, null } });
			return new InningsResultData
			{
				PlayersData = new PlayersList { WicketKeeper = keeper, FieldPlayers = new List<FieldPlayer> { fielder } }
			};
		}
	}

	/// <summary>The popups asked for, with their button handlers kept so a test can press a button.</summary>
	public sealed class PopupKeeper : IPopup
	{
		public readonly List<KeyValuePair<ENotificationType, Action<ENotificationButtonType>>> Shown =
			new List<KeyValuePair<ENotificationType, Action<ENotificationButtonType>>>();
		public readonly List<object[]> Arguments = new List<object[]>();

		public IPopupWindow ShowMessageBox(ENotificationType type, Action<ENotificationButtonType> buttonProcessor, string message = "", string title = "", params object[] args)
		{
			Shown.Add(new KeyValuePair<ENotificationType, Action<ENotificationButtonType>>(type, buttonProcessor));
			Arguments.Add(args);
			return null;
		}

		public IPopupWindow ShowMessageBox(ENotificationType type, params object[] args)
		{
			return ShowMessageBox(type, null, string.Empty, string.Empty, args);
		}

		public void RegisterPopupLevel(ENotificationType notificationType, Type popupLevel)
		{
		}
	}

	/// <summary>A splash screen that is up at once: it runs the callback handed to it.</summary>
	public sealed class SplashRunner : ISplashScreen
	{
		public int LevelSplashCount;

		public void Initialize(Canvas canvas, GameObject fadingPanel, Image image, RawImage background, Texture[] backgroundSprites, Text text, Image hintBg, Text hintText, IResourcesManager resourcesManager) { }
		public void ShowHintScreen(bool enableBg) { }

		public void ShowLevelSplashScreen(Action callback = null, bool showStadiumBg = false)
		{
			LevelSplashCount++;
			if (callback != null) callback();
		}

		public void HideLevelSplashScreen(Action callbackBeforeExecution = null, Action callbackAfterExecution = null) { }
		public void ShowSceneSplashScreen(string text = "", Action callback = null) { }
		public void HideSceneSplashScreen(Action callback = null) { }
		public void InitializeHintText(string[] hints) { }
		public bool IsSceneSplashScreenActive { get { return false; } }
		public bool IsLevelSplashScreenActive { get { return LevelSplashCount > 0; } }
	}
}
