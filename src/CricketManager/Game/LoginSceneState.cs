/*
 * Runs the login scene: OnPush prepares the optional startup loader and builds a table mapping UI
 * scene names to substate types and their leading arguments, so OnPush must run before any switch.
 * When the scene starts, a coroutine waits until every UI scene exists and then authenticates by
 * device id. On success the local database is reset or linked to the user, a start scene is chosen
 * from the registration status, and the switch happens either directly or after a Facebook
 * auto-login and a fade. Each switch deactivates the current UI scene, sets the substate with
 * stored plus caller arguments, and activates the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cricket.Messaging;
using Facebook.Unity;
using PrineFen.Foundation;
using UnityEngine;

namespace CricketManager.Game
{
	public class LoginSceneState : CricketManagerState, ISubSceneSwitcher
	{
		const string cUserMailRowName = "UserMail";
		const string cServerRowName = "Server";
		const string cApplicationLoaderTransfromName = "Progress background";			
		const string cLoginFailed = "Login via facebook failed!";				
		const string cBaseLevelScene = "LoginScene";
		const float cAnimationTime = 2f;

		/// <summary>
		/// Default registration status handed to LoginScreenState until authentication supplies the
		/// real one.
		/// </summary>
		const ERegistrationStatus cStatus = ERegistrationStatus.None;		

		/// <summary>
		/// Scene name to substate type plus the arguments placed before any caller arguments; the
		/// LoginScreen entry is replaced whenever its status must change.
		/// </summary>
		Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
		string _currentUiScene;

		IPopup _popupController;

		IAppTools _appTools;
		IGraphicController _graphicController;
		ISplashScreen _splashScreen;
		IUiAnimation _animationController;
		IWebSocketRequests _websocketController;	
		IDatabase _databaseController;

		bool _initialized;
		ApplicationStartLoader _starter;
		bool _isClientVersionCheckEnabled;
		/// <summary>
		/// Stays "LoginScreen" unless OnLoginSuccess picks another scene.
		/// </summary>
		string _startScene = "LoginScreen";

		public IUserGameData UserGameDataController { get; private set; }

		public string[] StateUiScenes { get; private set; }

		public override string Name
		{
			get
			{
				return cBaseLevelScene;
			}
		}

		public bool SceneInitialized { get; private set; }

		public IPdaStateSwitcher ParentStateSwitcher
		{
			get 
			{
				return _stateManager;
			}
		}

		public Camera LevelOverlayCamera { get; set; }

		public bool IsStartingApplication { get; set; }		

		public void SendParams(params object[] objs)
		{
		}

		public void SwitchToScene(int sceneIndex)
		{
			SwitchToScene(StateUiScenes[sceneIndex]);
		}

		public void SwitchToPreviousScene()
		{
		}

		public void OnSceneStarted()
		{
			CheckScenes();
		}

		public void SwitchToScene(string sceneName, params object[] args)
		{
			// The first LoginScreen switch keeps the existing entry; every later one rebuilds it
			// with cStatus, so a status stored by OnLoginSuccess only lasts until the second such
			// switch.
			if (string.Equals(sceneName, "LoginScreen"))
			{
				if (_initialized)
				{
					_subStates.Remove("LoginScreen");
					AddSubState("LoginScreen", typeof(LoginScreenState), new object[]
					{
						this,
						cStatus
					});
				}
				_initialized = true;
			}
			ProcessSceneSwitching(sceneName, args);
		}

		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();

			UserGameDataController = ResolveDependency<IUserGameData>();
			_splashScreen = ResolveDependency<ISplashScreen>();
			_graphicController = ResolveDependency<IGraphicController>();
			_animationController = ResolveDependency<IUiAnimation>();
			_websocketController = ResolveDependency<IWebSocketRequests>();
			_databaseController = ResolveDependency<IDatabase>();
			_popupController = ResolveDependency<IPopup>();
			_appTools = ResolveDependency<IAppTools>();
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			// The optional first push argument must be a bool, or the cast throws.
			if (args.Length > 0)
			{
				_isClientVersionCheckEnabled = (bool)args[0];
			}

			// A loader object in the scene marks an application start; its first child is shown
			// and it is initialized before authentication begins.
			_starter = FindObjectOfType<ApplicationStartLoader>();
			IsStartingApplication = _starter != null;

			if (_starter != null)
			{							
				_starter.transform.GetChild(0).gameObject.SetActive(true);
				_starter.enabled = true;
				_starter.Initialize(_animationController);
			}

			StateUiScenes = new[]
			{
				"LoginScreen",
				"StartMenuScreen",
			};
			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
			AddSubState("LoginScreen", typeof(LoginScreenState), new object[]
			{
				this,
				cStatus
			});
			AddSubState("StartMenuScreen", typeof(StartMenuScreenState), new object[]
			{
				this
			});

		}

		void ProcessSceneSwitching(string sceneName, object[] args)
		{
			// Switching to the scene already shown returns early, so the substate is not reset.
			if (_currentUiScene == sceneName)
			{
				return;
			}

			if (!string.IsNullOrEmpty(_currentUiScene))
			{
				var curScene = SceneManager.GetScene(_currentUiScene);
				if (curScene != null)
				{
					curScene.SetActive(false);
				}
			}

			// Stored arguments come first: switching to LoginScreen with args (x) passes [this,
			// cStatus, x]. An unknown name throws here, after the current scene was already
			// deactivated.
			var parameters = new List<object>(_subStates[sceneName].Value);
			if (args != null)
			{
				parameters.AddRange(args);
			}
			_substateManager.SetState(_subStates[sceneName].Key, parameters.ToArray());

			var newScene = SceneManager.GetScene(sceneName);
			if (newScene != null)
			{
				newScene.SetActive(true);
			}
			_currentUiScene = sceneName;
		}

		void AddSubState(string sceneName, Type stateType, params object[] args)
		{
			// Dictionary.Add throws on a duplicate name, which is why callers Remove the
			// LoginScreen entry before re-adding it.
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}

		void CheckScene(Action callback)
		{
			StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
		}

		/// <summary>
		/// Polls once per frame until every scene lookup is non-null; it yields at least one frame
		/// even when all scenes already exist, then runs the callback.
		/// </summary>
		IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
		{
			var loaded = false;
			while (!loaded)
			{
				loaded = true;
				foreach (var scene in scenes)
				{
					if (SceneManager.GetScene(scene) == null)
					{
						loaded = false;
					}
				}
				yield return null;
			}
			callback();
		}

		void CheckScenes()
		{
			CheckScene(()=> 
				{
					ShowFadingScreenEffect(true, cAnimationTime, null);
					// With a start loader, success first shows the splash and waits for the
					// loader's CanFinish before OnLoginSuccess; without one, OnLoginSuccess is the
					// callback itself.
					if (_starter != null)
					{
						UserGameDataController.Authentication.AuthByDevice(AppRoot.GetDeviceId(), auth => 
							{																			
								SplashScreen.ShowLevelSplashScreen(null, false);
								_starter.CanFinish(() =>
									{
										OnLoginSuccess(auth);
									});
								},
								OnAuthenticationError);			
					}
					else
					{
						UserGameDataController.Authentication.AuthByDevice(AppRoot.GetDeviceId(),
							OnLoginSuccess,
							OnAuthenticationError);						
					}
				});	
		}

		/// <summary>
		/// Also called with null for locked accounts, so it must not read errorData; it wipes all
		/// local tables and asks for a restart.
		/// </summary>
		void OnAuthenticationError(RequestErrorData errorData)
		{				
			_databaseController.DeleteAllTables();
			_appTools.MessageBox("Authentication by device failed. Please, restart application and try again.");
		}

		void OnLoginSuccess(ServerApiData.AuthByDevice authInfo)
		{
			SplashScreen.ShowLevelSplashScreen(null, false);
			CheckUserDatabase(authInfo.UserInfo.Email,  authInfo.UserInfo.RegistrationStatus);
			SceneInitialized = true;

			// A fully registered Facebook-linked user only reaches the start scene through the
			// Facebook login callbacks, and the final SwitchToScene is skipped for them.
			var isFacebookLinked = authInfo.UserInfo.LoginMethod == ELoginMethod.Facebook;
			
			// Full and AccountMigration users go to StartMenuScreen after a token refresh; if
			// Facebook-linked they leave here and the switch happens in
			// OnFacebookSuccessAutologin.
			if (authInfo.UserInfo.RegistrationStatus == ERegistrationStatus.Full ||
				authInfo.UserInfo.RegistrationStatus == ERegistrationStatus.AccountMigration)
			{
				_startScene = "StartMenuScreen";
				_websocketController.RefreshToken();
				if (isFacebookLinked)
				{
					FacebookPlugin.Login(result => OnFacebookSuccessAutologin(result, authInfo), () => OnFacebookSuccessAutologin(null, authInfo));
					return;
				}
			}
			else if (authInfo.UserInfo.RegistrationStatus == ERegistrationStatus.Lock)
			{
				// A locked account is treated as an authentication failure, yet the code below
				// still loads graphics and switches to _startScene.
				OnAuthenticationError(null);
				_splashScreen.HideLevelSplashScreen();				
			}
			else
			{				
				// Any other status, such as Partial, rebuilds the LoginScreen entry with that
				// status so the login screen receives it.
				var status = authInfo.UserInfo.RegistrationStatus;			
				_subStates.Remove("LoginScreen");
				AddSubState("LoginScreen", typeof(LoginScreenState), new object[]
				{
					this,
					status
				});
				_startScene = "LoginScreen";
				_splashScreen.HideLevelSplashScreen();				
			}
			_graphicController.LoadGraphicLevel();
			if (!isFacebookLinked ||
				(authInfo.UserInfo.RegistrationStatus != ERegistrationStatus.Full &&
				authInfo.UserInfo.RegistrationStatus != ERegistrationStatus.AccountMigration))
			{
				SwitchToScene(_startScene);
			}
		}


		void OnTutorialStateUpdated(ServerApiData.GetTutorialState state)
		{			
			// The tutorial-played flag becomes the only argument of GameMenuState, and the splash
			// is hidden after the state change.
			_stateManager.SetState<GameMenuState>(
			    new object[] { state.TutorialInfo.IsTutorialPlayed }
			);				
			_splashScreen.HideLevelSplashScreen();
		}

		void OnRequestFailed(RequestErrorData requestErrorData)
		{			
			_appTools.MessageBox(requestErrorData.ErrorDescription);
			SplashScreen.HideSceneSplashScreen();			
		}

		void CheckUserDatabase(string userEmail, ERegistrationStatus registrationStatus)
		{
			var userMail = userEmail;
			// Tables are wiped when the database is not linked with this email, not linked with
			// the server, or the registration is Partial; the UserInfo rows are then rewritten so
			// the next start sees the link.
			if (!_databaseController.IsDatabaseLinkedWithUser(userMail) || 
			    !_databaseController.IsDatabaseLinkedWithServer(true) || 
				registrationStatus == ERegistrationStatus.Partial)
			{
				Debug.LogError("Clear all database");
				_databaseController.DeleteAllTables();
			}			
			if (!_databaseController.IsTableExist(typeof(UserInfo)))
			{
				_databaseController.CreateTable(typeof(UserInfo));
			}
			_databaseController.InsertData(typeof(UserInfo), cUserMailRowName, userEmail);
			_databaseController.InsertData(typeof(UserInfo), cServerRowName, Convert.ToString(true));
			UserGameDataController.LoadDataFromDatabase();
			// Loading hints are requested only when a cached "hints" row already exists.
			if (_databaseController.IsTableExist(typeof(ServerApiData.GetLoadingHints)) &&
			    _databaseController.IsDataExist(typeof(ServerApiData.GetLoadingHints), "hints"))
			{
				UserGameDataController.Authentication.GetLoadingHints(
					OnHintsUpdated, null
				);		
			}
		}			  

		void OnHintsUpdated(ServerApiData.GetLoadingHints getLoadingHints)
		{
			SplashScreen.InitializeHintText(getLoadingHints.Hints);
		}

		void OnFacebookSuccessAutologin(ILoginResult result, ServerApiData.AuthByDevice authInfo)
		{
			// Auto-login counts only when the Facebook token's user id matches the server's
			// FacebookId; a cancelled login arrives as a null result and takes the logout path,
			// and both paths still switch scenes.
			if (result != null && result.AccessToken != null && !string.IsNullOrEmpty(result.AccessToken.UserId) && result.AccessToken.UserId == authInfo.FacebookId)
			{
				SwitchToInitialScene();			
			}
			else
			{
				FB.LogOut();
				SwitchToInitialScene();
			}
		}
		
		void SwitchToInitialScene()
		{
			// The scene switch runs only once the fade-in effect completes.
			ShowFadingScreenEffect(true, cAnimationTime, () =>
				{
					SwitchToScene(_startScene);
				});
		}
	}
}
