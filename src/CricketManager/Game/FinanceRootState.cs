/*
 * Owns the finance level. It keeps the list of four UI sub-scenes, maps each scene name to a
 * substate type and its push arguments, and swaps the active sub-scene. OnPush fills
 * StateUIScenes, whose order matches the index constants in the root behaviour. The behaviour then
 * calls AddSubstates and OnSceneStarted, and the latter polls until every sub-scene exists, hides
 * the level splash and runs InitializeScene. InitializeScene opens the report scene, builds the
 * type-to-behaviour map and starts the root behaviour's slide-in. A switch lets the open scene's
 * ISceneFinisher finish first, and only then changes which scene objects are active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
	public class FinanceRootState : CricketManagerState, ISubSceneSwitcher
	{
		private const string cBaseLevelScene = "FinanceRoot";
		private const float cAnimationTime = 1f;

		/// <summary>
		/// Maps a scene name to its substate type and push arguments. Every entry gets (this,
		/// tab-click callback) as its arguments, which is why FinanceStadiumState reads args[0] as
		/// ISubSceneSwitcher and args[1] as Action&lt;int&gt;.
		/// </summary>
		private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
		private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
		private string _currentUiScene;
		private IGraphicController _graphicController;

		private readonly string _startScene = "FinanceReport";

		public IUiAnimation UiAnimationController
		{
			get;
			private set;
		}

		public IUserGameData UserGameDataController
		{
			get;
			private set;
		}

		public override string Name
		{
			get
			{
				return cBaseLevelScene;
			}
		}

		public bool SceneInitialized
		{
			get;
			private set;
		}

		public IPdaStateSwitcher ParentStateSwitcher
		{
			get;
			private set;
		}

		public Camera LevelOverlayCamera
		{
			get;
			set;
		}

		public IAppTools AppTools
		{
			get
			{
				return _appTools;
			}
		}

		public FinanceRootState()
		{
		}

		public void SendParams(params object[] objs)
		{
		}

		public void SwitchToScene(int sceneIndex)
		{
			// The index follows StateUIScenes order: 0 report, 1 team, 2 stadium, 3 contracts.
			SwitchToScene(StateUIScenes[sceneIndex]);
		}

		public void SwitchToPreviousScene()
		{
		}

		public void OnSceneStarted(Action callback = null)
		{
			CheckScene(() =>
			{
				SplashScreen.HideLevelSplashScreen(InitializeScene);
			});
		}

		public void SwitchToScene(string sceneName, params object[] args)
		{
			// Asking for the scene already shown is ignored.
			if(_currentUiScene == sceneName)
			{
				return;
			}

			Action switchSceneAction = () =>
			{
				if(!string.IsNullOrEmpty(_currentUiScene))
				{
					GameObject currentScene = SceneManager.GetScene(_currentUiScene);
					if(currentScene != null)
					{
						currentScene.SetActive(false);
					}
				}

				((IPdaStateSwitcher)_substateManager).SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

				GameObject newScene = SceneManager.GetScene(sceneName);
				if(newScene != null)
				{
					newScene.SetActive(true);
				}

				// _currentUiScene changes only inside the action, so while a finisher is still
				// animating out, it still names the old scene.
				_currentUiScene = sceneName;
			};

			// When a scene is already open, its finisher runs the switch after its closing
			// animation. If that behaviour is not an ISceneFinisher, the switch runs at once.
			if(!string.IsNullOrEmpty(_currentUiScene))
			{
				ISceneFinisher sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
				if(sceneFinisher != null)
				{
					sceneFinisher.FinishScene(switchSceneAction);
				}
				else
				{
					switchSceneAction();
				}
			}
			else
			{
				switchSceneAction();
			}
		}

		public void SwitchToMainMenu()
		{
			// The level splash is shown first, and the state changes to the main menu in its
			// callback.
			SplashScreen.ShowLevelSplashScreen(() => ParentStateSwitcher.SetState<GameMenuState>(), true);
		}

		public void AddSubstates(Action<int> startSceneSwitching)
		{
			// Each call rebuilds the map from scratch, so a repeated call does not hit
			// duplicate-key errors from Add.
			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

			AddSubState("FinanceReport", typeof(FinanceReportState), this, startSceneSwitching);
			AddSubState("FinanceTeam", typeof(FinanceTeamState), this, startSceneSwitching);
			AddSubState("FinanceStadium", typeof(FinanceStadiumState), this, startSceneSwitching);
			AddSubState("FinanceContracts", typeof(FinanceContractsState), this, startSceneSwitching);
		}

		public void CheckStadiumTicketPrice()
		{
			((FinanceStadiumBehaviour)_sceneBehaviors[typeof(FinanceStadiumState)]).CheckTicketPrice(null);
		}

		public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters markCounters)
		{
			GetLevelBehaviour<FinanceRootBehaviour>().UpdateMarkCounters(markCounters);
		}

		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();
			UserGameDataController = ResolveDependency<IUserGameData>();
			_graphicController = ResolveDependency<IGraphicController>();
		}

		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			if(UiAnimationController == null)
			{
				// The animation controller is created only once and reused on later pushes.
				UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
			}
			ParentStateSwitcher = _stateManager;
			StateUIScenes = new string[]
			{
				"FinanceReport",
				"FinanceTeam",
				"FinanceStadium",
				"FinanceContracts",
			};
		}

		private void InitializeScene()
		{
			SceneInitialized = true;

			// This first switch runs while no scene is current, so it does not read
			// _sceneBehaviors, which is only filled below.
			SwitchToScene(_startScene);
			ShowFadingScreenEffect(true, cAnimationTime);
			_graphicController.LoadGraphicLevel();
			_sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>()
			{
				{ typeof(FinanceReportState), GetSceneBehaviour<FinanceReportBehaviour>() },
				{ typeof(FinanceTeamState), GetSceneBehaviour<FinanceTeamBehaviour>() },
				{ typeof(FinanceStadiumState), GetSceneBehaviour<FinanceStadiumBehaviour>() },
				{ typeof(FinanceContractsState), GetSceneBehaviour<FinanceContractsBehaviour>() },
			};
			GetLevelBehaviour<FinanceRootBehaviour>().StartScene();
		}

		private void AddSubState(string sceneName, Type stateType, params object[] args)
		{
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}

		private void CheckScene(Action callback)
		{
			StartCoroutine(SceneLoadingWaiter(callback, StateUIScenes));
		}

		private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
		{
			bool loaded = false;
			// Each pass assumes everything is loaded and clears the flag on any scene that is
			// missing. The yield means the callback runs at the earliest on the next frame, even
			// if all scenes already exist.
			while(!loaded)
			{
				loaded = true;
				foreach(string scene in scenes)
				{
					if(SceneManager.GetScene(scene) == null)
					{
						loaded = false;
					}
				}
				yield return null;
			}
			callback();
		}
	}
}
