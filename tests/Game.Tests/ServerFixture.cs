using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Cricket.Messaging;
using CricketManager.Game;
using GameServer;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// Tests against the game-server stand-in, started in this process on a free loopback port
	/// that the client's setting points at.
	/// </summary>
	public abstract class ServerTest : EngineTest
	{
		protected readonly StandInServer Server;

		protected ServerTest()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			Server = new StandInServer(port) { Log = null };
			Server.Start();
			Environment.SetEnvironmentVariable(WebSocketClientReconnecting.cServerUrlVariable, Server.WebSocketUrl);
		}

		public override void Dispose()
		{
			base.Dispose();
			Server.Dispose();
			Environment.SetEnvironmentVariable(WebSocketClientReconnecting.cServerUrlVariable, null);
		}

		/// <summary>
		/// Runs real-time frames until the condition holds, as the player runs while it waits on the
		/// network.
		/// </summary>
		protected void WaitUntil(Func<bool> condition, float seconds = 30f, string what = null)
		{
			if (!PlayerLoop.RunUntil(condition, seconds))
				Xunit.Assert.Fail((what ?? "condition") + " not met within " + seconds + " s" + Describe());
		}

		/// <summary>Where the game stands, for a wait that fails.</summary>
		protected virtual string Describe()
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Tests of the data layer as the game joins it (DataAppRoot), signed in as the seed user, with
	/// the stand-in's frame log kept.
	/// </summary>
	public abstract class SeedUserTest : ServerTest
	{
		protected readonly List<string> Frames = new List<string>();
		protected readonly DataAppRoot Root;

		protected SeedUserTest()
		{
			Server.Log = line => { lock (Frames) Frames.Add(line); };
			Root = new GameObject("AppRoot").AddComponent<DataAppRoot>();
			WaitUntil(() => Root.Activated);
			ServerApiData.AuthByDevice login = null;
			Root.Data.Authentication.AuthByDevice("registered-device", r => login = r);
			WaitUntil(() => login != null);
		}

		protected IUserGameData Data { get { return Root.Data; } }
	}

	/// <summary>
	/// An application root that builds the data layer the way the game's AppRoot does: main
	/// thread queue, popups, websocket, database, server API and data controller, in that order;
	/// then it activates the websocket.
	/// </summary>
	public class DataAppRoot : ProbeAppRoot
	{
		public readonly List<ENotificationType> Popups = new List<ENotificationType>();
		public int MaintenanceCount;
		public bool Activated;

		public IWebSocketRequests WebSocket { get; private set; }
		public IUserGameData Data { get; private set; }

		protected override void InitializeAppServices(GameObject serviceRoot)
		{
			base.InitializeAppServices(serviceRoot);

			_dependencyContainer.Register(GameControllerRoot.InitializeIMainThreadOperationController(serviceRoot));
			_dependencyContainer.Register<IPopup>(new PopupRecorder(Popups));

			WebSocket = WebsocketController.Create(serviceRoot, true, popup => MaintenanceCount++) as IWebSocketRequests;
			_dependencyContainer.Register(WebSocket);

			IDatabase database = DatabaseController.CreateDatabaseController(serviceRoot, null, true);
			_dependencyContainer.Register(database);
			database.OpenDataBase();

			IServerApi serverApi = ServerApiRoot.InitializeServerApi(serviceRoot, WebSocket, database, true);
			_dependencyContainer.Register(serverApi);

			Data = GameControllerRoot.InitializeUserGameDataController(serviceRoot, serverApi, database, this, () => MaintenanceCount++);
			_dependencyContainer.Register(Data);
		}

		/// <summary>
		/// The game activates the websocket once its connection check has passed, frames after
		/// start-up, when every service has started.
		/// </summary>
		private System.Collections.IEnumerator Start()
		{
			yield return null;
			WebSocket.Activate(() => Activated = true);
		}

		/// <summary>
		/// The popups that the data layer asks for, written down instead of shown.
		/// </summary>
		private sealed class PopupRecorder : IPopup
		{
			private readonly List<ENotificationType> _shown;

			public PopupRecorder(List<ENotificationType> shown)
			{
				_shown = shown;
			}

			public IPopupWindow ShowMessageBox(ENotificationType type, Action<ENotificationButtonType> buttonProcessor, string message = "", string title = "", params object[] args)
			{
				_shown.Add(type);
				return null;
			}

			public IPopupWindow ShowMessageBox(ENotificationType type, params object[] args)
			{
				_shown.Add(type);
				return null;
			}

			public void RegisterPopupLevel(ENotificationType notificationType, Type popupLevel)
			{
			}
		}
	}
}
