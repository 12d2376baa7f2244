/*
 * Manages the strategy screen's UI scenes. OnPush registers each scene name with its sub-state
 * type and arguments. OnSceneStarted waits until every UI scene is loaded, hides the splash, opens
 * the start scene and builds the scene-behaviour lookup. Switching to another scene first asks the
 * current scene's behaviour to finish, then hides the old scene, sets the new sub-state and shows
 * the new scene. SwitchToMainMenu finishes the current scene, shows the splash and then sets the
 * back state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CricketManager.Game;
using static CricketManager.Game.Constants;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	/// <summary>
	/// Strategy root state.
	/// This state contains methods and properties used for main tab selection and screen switching
	/// </summary>
	public class StrategyRootState : CricketManagerState, ISubSceneSwitcher
	{
		#region Editor Fields
		
		const string cBaseLevelScene = "StrategyRoot";
		const string cStrategyUiScene = "StrategyUi";
					 
		const float cAnimationTime = 1f;
		
		#endregion
		
		#region State Overrides
		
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
		
		#endregion
		
		readonly string _startScene = cStrategyUiScene;
		readonly Type _backScene = typeof(GameMenuState);
		
		/// <summary>
		/// Maps each scene name to the sub-state type and the arguments that are passed to SetState
		/// when that scene opens.
		/// </summary>
		Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
		/// <summary>
		/// Filled only after the splash hides, and used only when leaving a scene that is already
		/// current.
		/// </summary>
		Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
		string _currentUiScene;
		
		IGraphicController _graphicController;
		ISplashScreen _splashScreen;
		
		bool _isBattingStrategy;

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
		
		public void SendParams (params object[] objs)
		{
		}
		
		/// <summary>
		/// StateUIScenes holds one entry, so only index 0 is valid.
		/// </summary>
		public void SwitchToScene (int sceneIndex)
		{
			SwitchToScene(StateUIScenes[sceneIndex]);
		}
		
		public void SwitchToPreviousScene ()
		{
		}

		public void OnSceneStarted (System.Action callback = null)
		{
			CheckScene(()=> {
				_splashScreen.HideLevelSplashScreen(() => {
					SceneInitialized = true;
					
					// This call runs before _sceneBehaviors is built. It works because no scene is
					// current yet, so the switch runs at once without a lookup.
					SwitchToScene(_startScene);
					
					ShowFadingScreenEffect(true, cAnimationTime);

					_graphicController.LoadGraphicLevel();
					
					_sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>{
						{typeof(StrategyUiState), GetSceneBehaviour<StrategyUiBehaviour>()},
					};
					
					GetLevelBehaviour<StrategyRootBehaviour>().StartScene();
				});
			});
		}

		#region Scene Methods
		
		public void SwitchToScene (string sceneName, params object[] args)
		{	
			// Choosing the scene that is already showing does nothing.
			if (_currentUiScene == sceneName) return;
			
			System.Action switchToNewScene = () => {
				if (!string.IsNullOrEmpty(_currentUiScene))
				{
					GameObject scene = SceneManager.GetScene(_currentUiScene);
					if (scene != null) scene.SetActive(false);
				}
				
				// For the strategy scene, this sets StrategyUiState with this state, the animation
				// controller and the batting flag. An unregistered name throws
				// KeyNotFoundException.
				_substateManager.SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);
				
				GameObject sc = SceneManager.GetScene(sceneName);
				if (sc != null) sc.SetActive(true);
				
				_currentUiScene = sceneName;
			};
			
			// The switch runs only from FinishScene's callback, so it never happens if the current
			// behaviour does not implement ISceneFinisher.
			if (!string.IsNullOrEmpty(_currentUiScene))
			{
				ISceneFinisher currentScene = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
				if (currentScene != null) currentScene.FinishScene(switchToNewScene);
			}
			else
			{
				switchToNewScene();
			}
		}
		
		public void SwitchToMainMenu ()
		{
			// Uses _currentUiScene as the key, so a UI scene must already be active.
			ISceneFinisher currentScene = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
			if (currentScene != null) currentScene.FinishScene(()=> 
				_splashScreen.ShowLevelSplashScreen(() => {
					_stateManager.SetState(_backScene);
				}, false)
			);
		}
		
		#endregion
		
		#region Private Methods
		
		protected override void OnInitDependencies ()
		{
			base.OnInitDependencies();
			
			UserGameDataController = ResolveDependency<IUserGameData>();
			UiAnimationController = ResolveDependency<IUiAnimation>();
			_splashScreen = ResolveDependency<ISplashScreen>();
			_graphicController = ResolveDependency<IGraphicController>();
		}

		protected override void OnPush (object[] args)
		{
			base.OnPush(args);
			
			// When an argument is given, the first one must be a bool, and it selects the batting
			// strategy.
			if (args.Length > 0) _isBattingStrategy = (bool)args[0];
			
			ParentStateSwitcher = _stateManager;
			
			// These are the scenes that CheckScene waits for and that SwitchToScene(int) indexes.
			StateUIScenes = new string[]{
				cStrategyUiScene
			};

			_subStates = new Dictionary<string,KeyValuePair<Type,object[]>>();
			
			AddSubState(cStrategyUiScene, typeof(StrategyUiState), this, UiAnimationController, _isBattingStrategy);
		}
			
		void AddSubState (string sceneName, Type stateType, params object[] args)
		{
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}
		
		void CheckScene (System.Action callback)
		{
			StartCoroutine(SceneLoadingWaiter(callback, StateUIScenes));
		}
		
		/// <summary>
		/// Checks every frame until each named scene can be found. With no names, the callback
		/// still runs only after one frame.
		/// </summary>
		IEnumerator SceneLoadingWaiter (System.Action callback, params string[] scenes)
		{
			bool loaded = false;
			
			while (!loaded)
			{
				loaded = true;
				foreach (string scene in scenes)
				{
					if (SceneManager.GetScene(scene) == null) loaded = false;
				}
				yield return null;
			}
			
			callback();
		}

		#endregion
	}
}
