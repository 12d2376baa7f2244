/*
 * Runs the stadium hub screen. It switches between the StadiumUi and Settings sub-states and
 * builds the 3D stadium, hospital and training base from level prefabs loaded from asset bundles.
 * OnPush registers the sub-states. OnSceneStarted waits until every UI scene can be found, then
 * selects StadiumUi and starts the SetupBuildings coroutine, which places instances under the root
 * behaviour's spawn points. Upgrades are shown with tinted transparent copies of building levels
 * that fade in or out in coroutines, and the real prefab then takes their place. The spawn point
 * map must be filled by SetupBuildingLevels before any instantiation or clearing, and
 * InstantiateBuilding reads a one-entry preload cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    /// <summary>
    /// The stadium root state.
    /// </summary>
    public class StadiumRootState : CricketManagerState, ISubSceneSwitcher
    {
        private const string cStadiumRootSceneName = "StadiumRoot";
        /// <summary>
        /// Duration in seconds of each fade in or out of a building level.
        /// </summary>
        private const float cAnimationTime = 1.0f;
        /// <summary>
        /// Stadium level thresholds that SetupStadiumBuilding uses to choose how many levels to
        /// load and which ones to animate.
        /// </summary>
        private const int cStadiumLevel2 = 2;
        private const int cStadiumLevel7 = 7;
        private const int cStadiumLevel8 = 8;
        private const int cStadiumLevel12 = 12;
        private const int cStadiumLevel13 = 13;
        private const int cStadiumLevel14 = 14;
        /// <summary>
        /// Tinted copies get this scale so they sit just outside the real building instantiated at
        /// the same spawn point with scale one.
        /// </summary>
        private const float cBuildingScaleMultiplier = 1.001f;
        private const string cBasementTransformName = "Basement_Part1";
        /// <summary>
        /// Unity names an instantiated copy after its prefab with "(Clone)" appended, so this finds
        /// the level 1 stadium instance under the stadium spawn point.
        /// </summary>
        private const string cStadiumlevel1TransformName = "Stadium_lvl_1(Clone)";

        private const string cStadiumPrefabNameFormat = "Stadium_lvl_{0}";
        private const string cHospitalPrefabNameFormat = "Hospital_lvl_{0}";
        private const string cTrainingbasePrefabNameFormat = "TB_lvl_{0}";
        private const string cStadiumMeshesAssetPath = "meshes/prefabs/buildings/stadium";
        private const string cHospitalMeshesAssetPath = "meshes/prefabs/buildings/hospital";
        private const string cTrainingBaseMeshesAssetPath = "meshes/prefabs/buildings/trainingbase";
        private const string cStadiumEnvironmentName = "Cr_Env_fix4";

        /// <summary>
        /// Maps a UI scene name to the sub-state type started for it and the arguments registered
        /// with AddSubState.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        /// <summary>
        /// Maps a sub-state type to its scene behaviour, so SwitchToScene can ask the outgoing
        /// scene to finish.
        /// </summary>
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
        private string _currentUiScene;

        private IGraphicController _graphicController;
        private StadiumRootBehaviour _rootBehaviour;
        private GameObject _preloadedBuilding;
        /// <summary>
        /// Section and level of _preloadedBuilding. InstantiateBuilding uses the cached prefab only
        /// when both match.
        /// </summary>
        private EStadiumSection _preloadedSection;
        private int _preloadedLevel;

        /// <summary>
        /// Filled once by SetupBuildingLevels. Every instantiation and clear looks up its parent
        /// transform here.
        /// </summary>
        private readonly Dictionary<EStadiumSection, Transform> _spawnPoints = new Dictionary<EStadiumSection, Transform>();

        // #region IUserGameDataProvider implementation

        /// <see cref="Foundation.IUserGameDataProvider.UserGameData"/>
        public IUserGameData UserGameData { get; private set; }

        // #endregion IUserGameDataProvider implementation

        // #region ISubSceneSwitcher implementation

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.ParentStateSwitcher"/>
        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.StateUiScenes"/>
        public string[] StateUiScenes { get; private set; }

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.SceneInitialized"/>
        public bool SceneInitialized { get; private set; }

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.SendParams(object[])"/>
        public void SendParams(params object[] objs)
        {
        }

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.SwitchToScene(int)"/>
        public void SwitchToScene(int sceneIndex)
        {
            // Index 0 selects StadiumUi and index 1 selects Settings, in the order OnPush lists
            // them.
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        /// <see cref="Foundation.Unity.ISubSceneSwitcher.OnSceneStarted"/>
        public void OnSceneStarted(Action callback = null)
        {
			// The callback runs only after every scene in StateUiScenes can be found.
			CheckScene(delegate
			{
				SceneInitialized = true;

                // _currentUiScene is still empty here, so the switch runs at once and does not
                // need _sceneBehaviors, which is only filled below.
                SwitchToScene("StadiumUi");

                ShowFadingScreenEffect(true, cAnimationTime);
                _graphicController.LoadGraphicLevel();

				_sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
				{
					{ typeof(StadiumUiState), GetSceneBehaviour<StadiumUiBehaviour>() },
					{ typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>() },
				};

				_rootBehaviour = GetSceneBehaviour<StadiumRootBehaviour>();
				// Building setup needs _rootBehaviour for its spawn points, so it starts only
				// after that is assigned.
				StartCoroutine(SetupBuildings());
			});
        }

        // #endregion ISubSceneSwitcher implementation

        // #region IStateSettingsMediator implementation

        /// <see cref="Foundation.Unity.IStateSettingsMediator.SwitchToScene(string, object[])"/>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Check that we are not switching to the scene we are currently in the state for.
            if (_currentUiScene == sceneName)
            {
                return;
            }

            // Deactivates the old scene, starts the sub-state for the new scene and activates that
            // scene, in that order.
            var onCurrentSceneEndedSwitchingScene = new Action(delegate
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    // Deactivate the prev scene.
                    var prevScene = SceneManager.GetScene(_currentUiScene);
                    if (prevScene != null)
                    {
                        prevScene.SetActive(false);
                    }
                }

				// Prepare arguments for the nested state.
				var argsForSubState = new List<object>(_subStates[sceneName].Value);
				if (args != null)
				{
					argsForSubState.AddRange(args);
				}

				// Start the nested state.
				_substateManager.SetState(_subStates[sceneName].Key, argsForSubState.ToArray());

				// Activate the new scene and remember which UI scene we are in.
				var scene = SceneManager.GetScene(sceneName);
				if (scene != null)
				{
					scene.SetActive(true);
				}
                // Recorded last, so the early return above and the finisher lookup below always
                // refer to the scene that is fully active.
                _currentUiScene = sceneName;
            });

            // Check that we are currently in some state and whether it implemented ISceneFinisher.
            if (!String.IsNullOrEmpty(_currentUiScene))
            {
                // Looks up the outgoing scene's behaviour by its sub-state type. A finisher plays
                // its exit and then calls the switch action.
                var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (finisher != null)
                {
                    // Play animation before exiting the scene.
                    finisher.FinishScene(onCurrentSceneEndedSwitchingScene);
                }
            }
            else
            {
                // Otherwise just begin graceful scene transition.
                onCurrentSceneEndedSwitchingScene.Invoke();
            }
        }

        // #endregion IStateSettingsMediator implementation

		/// <summary>
		/// Gets or sets the level overlay camera.
		/// </summary>
		public Camera LevelOverlayCamera { get; set; }

		/// <see cref="CricketManager.Game.CricketManagerState.Name"/>
		public override string Name
		{
			get { return cStadiumRootSceneName; }
		}

		/// <see cref="CricketManager.Game.CricketManagerState.OnInitDependencies"/>
		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();

			_graphicController = ResolveDependency<IGraphicController>();

			UserGameData = ResolveDependency<IUserGameData>();
		}

		/// <see cref="CricketManager.Game.CricketManagerState.OnPush"/>
		protected override void OnPush(object[] args)
		{
			base.OnPush(args);

			// Sub-states receive this state as their first argument, so they can switch scenes
			// through it.
			ParentStateSwitcher = _stateManager;

			// Initialize the list of scenes this state can switch to.
			StateUiScenes = new string[]
			{
				"StadiumUi",
				"Settings",
			};

			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
			// AddSubState uses Dictionary.Add, so registering the same scene name twice throws.
			AddSubState("StadiumUi", typeof(StadiumUiState), this);
			AddSubState("Settings", typeof(SettingsState), this,
				new SettingsData
				{
					SceneName = "StadiumUi",
					ShowBackButton = true,
					ShowLoginButton = true
				});
		}

        private IEnumerator SetupStadiumGround()
        {
            // By default the shadows means building of lvl8
            int stadiumLevel = UserGameData.StadiumInfo.Level;
            // Levels 8 and above use the shadowed basement texture. For example, level 7 gets the
            // no-shadow texture.
            string basementTextureName = stadiumLevel >= cStadiumLevel8 ? "Stadium_Basement_Shadows" : "Stadium_Basement_NoShadows";

            var textureLoadOperation = ResourceManager.LoadOperation<Texture2D>();
            yield return StartCoroutine(textureLoadOperation.GetAsset(cStadiumMeshesAssetPath, basementTextureName));

            Transform baseLevel = _rootBehaviour.StadiumSpawnPoint.Find(cStadiumlevel1TransformName);
            // GetComponentsInChildren also returns the root transform. Only the first transform
            // whose name contains the basement name gets the texture.
            Transform[] baseLevelTransforms = baseLevel.GetComponentsInChildren<Transform>();
            foreach (Transform level in baseLevelTransforms)
            {
                if (level.name.Contains(cBasementTransformName))
                {
                    level.GetComponent<MeshRenderer>().material.mainTexture = textureLoadOperation.LoadedAsset;
                    break;
                }
            }
        }

        /// <summary>
        /// Starts a coroutine that waits for all StateUiScenes and then runs the callback.
        /// </summary>
        private void CheckScene(Action callback)
		{
			StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
		}

		private void AddSubState(string sceneName, Type stateType, params object[] args)
		{
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}

		private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
		{
			bool loaded = false;
			while (!loaded)
			{
				// Each pass assumes every scene is loaded and clears the flag when any GetScene
				// lookup returns null.
				loaded = true;
				foreach (var scene in scenes)
				{
					if (SceneManager.GetScene(scene) == null)
					{
						loaded = false;
					}
				}

				// Yields even after the last check succeeds, so the callback always runs at least
				// one frame later.
				yield return null;
			}
			callback.Invoke();
		}

		private void SetupBuildingLevels()
		{		
			// Dictionary.Add throws on a duplicate key, so this must run once per state instance
			// before any building is placed.
			_spawnPoints.Add(EStadiumSection.Stadium, _rootBehaviour.StadiumSpawnPoint);
			_spawnPoints.Add(EStadiumSection.Hospital, _rootBehaviour.HospitalSpawnPoint);
			_spawnPoints.Add(EStadiumSection.Training, _rootBehaviour.TrainingSpawnPoint);
		}

		private IEnumerator AnimateLevelFade(bool fadeIn, GameObject levelGameObject, float animationTime = 1.0f, 
            Action callback = null)
        {
            var lerpDelta = 0.0f;
			var startTime = Time.time;
			// Turns the duration into a rate. With 1 second, lerpDelta reaches 1 after 1 second,
			// and with 0.5 seconds it reaches 1 after 0.5 seconds.
			animationTime = 1.0f / animationTime;

			MeshRenderer[] buildingRenderers = levelGameObject.GetComponentsInChildren<MeshRenderer>();
			List<Material> buildingMaterials = new List<Material>();
			for (int i = 0; i < buildingRenderers.Length; ++i)
			{
				// Renderer.materials gives per-renderer material instances, so changing alpha
				// affects only this building.
				buildingMaterials.AddRange(buildingRenderers[i].materials);
			}

			// The visible state is alpha 0.75, not 1. Fading in goes from 0 to 0.75 and fading out
			// goes back to 0.
			float startValue = fadeIn ? 0.0f : 0.75f;
			float endValue = fadeIn ? 0.75f : 0.0f;

			while (lerpDelta < 1.0f)
			{
				lerpDelta = (Time.time - startTime)*animationTime;
				foreach (var material in buildingMaterials)
				{
					var materialColor = material.color;
					// Mathf.Lerp clamps its factor to [0,1], so the last frame lands exactly on
					// endValue even when lerpDelta overshoots. Example: fading in at 0.5 seconds
					// of a 1 second fade gives alpha 0.375.
					materialColor.a = Mathf.Lerp(startValue, endValue, lerpDelta);
					material.SetColor("_Color", materialColor);
				}

				yield return 0;
			}

			if (callback != null)
			{
				callback.Invoke();
			}
		}

		private void SetBuildingMaterial(GameObject levelGameObject)
		{
			// The base upgrade material is transparent diffuse, tinted with the root behaviour's
			// upgrade colour and with no texture, so the building shows as a flat coloured shape.
			var upgradeMaterial = new Material(Shader.Find("Legacy Shaders/Transparent/Diffuse"));
			var renderersInChildren = levelGameObject.GetComponentsInChildren<MeshRenderer>();
			upgradeMaterial.color = _rootBehaviour.UpgradeColor;
			upgradeMaterial.mainTexture = null;

			List<Material> upgradeMaterials = new List<Material>();
			for (int i = 0; i < renderersInChildren.Length; ++i)
			{
				upgradeMaterials.AddRange(renderersInChildren[i].materials);
			}
			for (int i = 0; i < upgradeMaterials.Count; ++i)
			{
				// Each slot gets its own copy of the upgrade material, so later fades can change
				// alpha per copy.
				upgradeMaterials[i] = new Material(upgradeMaterial);
			}
			for (int i = 0; i < renderersInChildren.Length; ++i)
			{
				// The array holds the total material count across all renderers, and every
				// renderer receives that same full array.
				renderersInChildren[i].sharedMaterials = upgradeMaterials.ToArray();
			}
		}

		private void ProcessBuildingClear(Transform buildingPoint, params string[] objectsToSkip)
		{
			// Object.Destroy is deferred to the end of the frame, so childCount and the child
			// indices stay stable during this loop.
			for (int i = 0; i < buildingPoint.childCount; ++i)
			{
				bool objectNeedsToBeSkipped = false;
				foreach (string objectToSkip in objectsToSkip)
				{
					// Skip names are compared exactly, including any "(Clone)" suffix.
					if (String.Equals(objectToSkip, buildingPoint.GetChild(i).name))
					{
						objectNeedsToBeSkipped = true;
						break;
					}
				}

				if (!objectNeedsToBeSkipped)
				{
					UnityEngine.Object.Destroy(buildingPoint.GetChild(i).gameObject);
				}
			}
		}

        /// <summary>
        /// Shows an upgrade from an existing middle stadium level. The current level's instance is
        /// tinted and fades out, the levels above it appear as tinted previews, and a plain copy of
        /// the current level is placed under them.
        /// </summary>
        private void OnStadiumMiddleLevelLoaded(GameObject building, int startLevel, int endLevel, 
            GameObject[] loadedLevels, params int[] levelsToSkip)
        {
			SetBuildingMaterial(building);
			var upgradedLevel = building;
            StartCoroutine(AnimateLevelFade(false, building, cAnimationTime, delegate
			{
                UnityEngine.Object.Destroy(upgradedLevel);
			}));
		    upgradedLevel.transform.localScale = Vector3.one * cBuildingScaleMultiplier;

			// Example: at stadium level 4, startLevel 5 and endLevel 7 give preview indices 5 and
			// 6. At level 10 with skip 12, they give 11 and 13.
			var levelsIndex = SetupLevelsIndex(startLevel, endLevel, levelsToSkip);
			foreach (int levelIndex in levelsIndex)
			{
                OnBuildingLoaded(loadedLevels[levelIndex], EStadiumSection.Stadium, SetBuildingMaterial);
			}

            // The real current level is instantiated last, at scale one and inside the enlarged
            // copy that is fading out.
            OnBuildingLoaded(loadedLevels[UserGameData.StadiumInfo.Level], EStadiumSection.Stadium);
        }

        /// <summary>
        /// Instantiates each level from startLevel up to, but not including, endLevel, minus
        /// levelsToSkip. Each one gets the fade-in treatment of OnStadiumHighLevelLoaded.
        /// </summary>
        private void SetupStadiumHighLevel(int startLevel, int endLevel, GameObject[] loadedLevels, 
            params int[] levelsToSkip)
        {
			var levelsIndex = SetupLevelsIndex(startLevel, endLevel, levelsToSkip);
			foreach (int levelIndex in levelsIndex)
			{
				// Copies the loop value so each callback sees its own level.
				var tempLevel = levelIndex;
                OnBuildingLoaded(loadedLevels[levelIndex], EStadiumSection.Stadium, delegate(GameObject prefab)
				{
					OnStadiumHighLevelLoaded(prefab, startLevel, tempLevel);
				});
			}

		}

		private void OnStadiumHighLevelLoaded(GameObject building, int startLevel, int level)
		{
			Action callback = null;
			// Only the start level's copy is enlarged and followed by the upgrade animation. The
			// other levels stay as tinted previews after they fade in.
			if (level == startLevel)
			{
			    var upgradedLevel = building;
                upgradedLevel.transform.localScale = Vector3.one * cBuildingScaleMultiplier;
                callback = delegate
				{
                    StartCoroutine(ProcessLevelAnimation(startLevel, upgradedLevel, EStadiumSection.Stadium));
				};
			}

			SetBuildingMaterial(building);
			StartCoroutine(AnimateLevelFade(true, building, cAnimationTime, callback));
		}

		private List<int> SetupLevelsIndex(int startLevel, int endLevel, params int[] levelsToSkip)
		{
			var levelsIndex = new List<int>();
			// The end is exclusive. For example, (2, 7) gives 2, 3, 4, 5 and 6, and skip values
			// outside that range have no effect.
			for (int i = startLevel; i < endLevel; ++i)
			{
				levelsIndex.Add(i);	
			}

			foreach (int level in levelsToSkip)
			{
				if (levelsIndex.Contains(level))
				{
					levelsIndex.Remove(level);
				}
			}

			return levelsIndex;
		}

		/// <summary>
		/// Plays the fanfare, places the real building for the level, then fades out the tinted
		/// copy and destroys it once the fade ends.
		/// </summary>
		private IEnumerator ProcessLevelAnimation(int level, GameObject upgradedLevel, EStadiumSection section)
		{
			SoundController.PlayFanfares();
			// The real building may come from the preload cache or from an asynchronous load, so
			// it can appear after the fade has started.
			InstantiateBuilding(section, level);
			yield return StartCoroutine(AnimateLevelFade(false, upgradedLevel, cAnimationTime));
			UnityEngine.Object.Destroy(upgradedLevel);
		}

		private IEnumerator SetupBuildings()
		{
			SplashScreen.ShowLevelSplashScreen();
			
			SetupBuildingLevels();

			// Hospital levels 1 through the current level are loaded one after another and all
			// stay under the hospital spawn point. For example, level 3 loads Hospital_lvl_1,
			// Hospital_lvl_2 and Hospital_lvl_3.
			for (int i = 0; i < UserGameData.HospitalInfo.Level; ++i)
			{
				var loadHospitalOperation = ResourceManager.LoadOperation<GameObject>();
				yield return StartCoroutine(loadHospitalOperation.GetAsset(
						GetBuildingAssetBundle(EStadiumSection.Hospital),
						GetBuildingAssetName(EStadiumSection.Hospital, i + 1)));
                OnBuildingLoaded(loadHospitalOperation.LoadedAsset, EStadiumSection.Hospital);
			}

			// The stadium is built before the training base and environment. The splash screen
			// stays visible until the environment is placed.
			yield return StartCoroutine(SetupStadiumBuilding());

			var loadTrainingBaseOperation = ResourceManager.LoadOperation<GameObject>();
			yield return StartCoroutine(loadTrainingBaseOperation.GetAsset(
					GetBuildingAssetBundle(EStadiumSection.Training),
					GetBuildingAssetName(EStadiumSection.Training, UserGameData.TrainingInfo.Level)));
            OnBuildingLoaded(loadTrainingBaseOperation.LoadedAsset, EStadiumSection.Training);

			var loadMainLevelOperation = ResourceManager.LoadOperation<GameObject>();
			yield return StartCoroutine(loadMainLevelOperation.GetAsset(cStadiumMeshesAssetPath, cStadiumEnvironmentName));
			SetupEnvironment(loadMainLevelOperation.LoadedAsset);

			SplashScreen.HideLevelSplashScreen();
		}

		private void SetupEnvironment(GameObject prefab)
		{
			// The environment is parented with local position, rotation and scale reset, so it
			// follows the root behaviour's pivot.
			GameObject environmentObject = Instantiate(prefab);
			environmentObject.transform.SetParent(_rootBehaviour.EnvironmentPivot);
			environmentObject.transform.localScale = Vector3.one;
			environmentObject.transform.localPosition = Vector3.zero;
			environmentObject.transform.localEulerAngles = Vector3.zero;
		}

		private void OnTrainingBuildingLoaded(GameObject building)
        {
            SetBuildingMaterial(building);
            // The tinted training base copy is not faded in. ProcessLevelAnimation places the real
            // level and fades the copy out.
            StartCoroutine(ProcessLevelAnimation(UserGameData.TrainingInfo.Level, building, 
                EStadiumSection.Training));
        }

		private void OnHospitalBuildingLoaded(GameObject building)
        {
            SetBuildingMaterial(building);
            // The hospital copy fades in first, and only then is the real level placed while the
            // copy fades out.
            StartCoroutine(AnimateLevelFade(true, building, cAnimationTime, delegate
            {
                StartCoroutine(ProcessLevelAnimation(UserGameData.HospitalInfo.Level, building, 
                    EStadiumSection.Hospital));
            }));
        }

		private void OnBuildingLoaded(GameObject prefab, EStadiumSection stadiumSection, Action<GameObject> callback = null)
        {
            // Throws KeyNotFoundException if SetupBuildingLevels has not run yet.
            var buildingPoint = _spawnPoints[stadiumSection];
            var stadiumLevelGo = Instantiate(prefab);
            // Local position, rotation and scale are reset after parenting, so every level sits
            // exactly on its spawn point.
            stadiumLevelGo.transform.parent = buildingPoint;
            stadiumLevelGo.transform.localPosition = Vector3.zero;
            stadiumLevelGo.transform.localEulerAngles = Vector3.zero;
            stadiumLevelGo.transform.localScale = Vector3.one;
            // Passes the new instance, not the prefab, to the callback, so callbacks can tint or
            // animate it.
            Helper.Callback.Invoke(callback, stadiumLevelGo);
        }

		private string GetBuildingAssetName(EStadiumSection section, int levelIndex)
		{
			switch (section)
			{
				case EStadiumSection.Stadium:
					// Example: the stadium at level 5 gives "Stadium_lvl_5". Unknown sections fall
					// back to the stadium name format.
					return String.Format(cStadiumPrefabNameFormat, levelIndex);
				case EStadiumSection.Training:
					return String.Format(cTrainingbasePrefabNameFormat, levelIndex);
				case EStadiumSection.Hospital:
					return String.Format(cHospitalPrefabNameFormat, levelIndex);
				default:
					return String.Format(cStadiumPrefabNameFormat, levelIndex);
			}
		}

		private string GetBuildingAssetBundle(EStadiumSection section)
		{
			switch (section)
			{
				case EStadiumSection.Stadium:
					return cStadiumMeshesAssetPath;
				case EStadiumSection.Training:
					return cTrainingBaseMeshesAssetPath;
				case EStadiumSection.Hospital:
					return cHospitalMeshesAssetPath;
				// Unknown sections fall back to the stadium bundle, matching GetBuildingAssetName.
				default:
					return cStadiumMeshesAssetPath;
			}
		}

        public void InstantiateBuilding(EStadiumSection stadiumSection, int level, Action<GameObject> callback = null)
        {
			// A prefab cached by PreloadBuilding is used when it matches the requested section
			// and level.
			if (_preloadedBuilding != null && _preloadedSection == stadiumSection && _preloadedLevel == level)
			{
				OnBuildingLoaded(_preloadedBuilding, stadiumSection, callback);
			}
			else
			{
	            // Otherwise the prefab is loaded asynchronously, and placement plus the callback
	            // happen once it arrives.
	            ResourceManager.GetAsset<GameObject>(GetBuildingAssetBundle(stadiumSection),
	                GetBuildingAssetName(stadiumSection, level), delegate(GameObject prefab)
	            {
                    OnBuildingLoaded(prefab, stadiumSection, callback);
	            });
			}
        }

		public IEnumerator PreloadBuilding(EStadiumSection stadiumSection, int level)
		{
			var loadOperation = ResourceManager.LoadOperation<GameObject>();
			yield return StartCoroutine(loadOperation.GetAsset(
				GetBuildingAssetBundle(stadiumSection),
				GetBuildingAssetName(stadiumSection, level)));

			// A failed load keeps the previous cache entry.
			if (loadOperation.LoadedAsset != null)
			{
				_preloadedBuilding = loadOperation.LoadedAsset;
				_preloadedSection = stadiumSection;
				_preloadedLevel = level;
			}
		}

        public IEnumerator SetupStadiumBuilding()
        {
            int stadiumLevel = UserGameData.StadiumInfo.Level;
            // Below level 7, levels 1 to 7 are loaded. From level 7 upward, levels 1 to 13 are
            // loaded.
            int stadiumLevelsToLoad = stadiumLevel < cStadiumLevel7 ? cStadiumLevel7 : cStadiumLevel13;
            // Sized one larger so the array can be indexed directly by level number. Index 0 stays
            // empty.
            GameObject[] loadedStadiumLevels = new GameObject[stadiumLevelsToLoad + 1];
            for (int i = 1; i < loadedStadiumLevels.Length; ++i)
            {
                var loadOperation = ResourceManager.LoadOperation<GameObject>();
                yield return loadOperation.GetAsset(GetBuildingAssetBundle(EStadiumSection.Stadium),
                    GetBuildingAssetName(EStadiumSection.Stadium, i));
                loadedStadiumLevels[i] = loadOperation.LoadedAsset;
            }

			// Existing stadium instances are removed only after all prefabs have loaded, so the
			// old stadium stays visible during loading.
			ClearBuildingLevels(EStadiumSection.Stadium);

            if (stadiumLevel == 1)
            {
                OnBuildingLoaded(loadedStadiumLevels[stadiumLevel], EStadiumSection.Stadium);
            }
            else
            {
                // Every level below the current one is stacked plain. For example, level 4 places
                // levels 1, 2 and 3.
                for (int i = 1; i < stadiumLevel; ++i)
                {
                    OnBuildingLoaded(loadedStadiumLevels[i], EStadiumSection.Stadium);
                }

                if (stadiumLevel == cStadiumLevel7)
                {
                    // At level 7 only level 7 itself is animated, since the range ends at 8.
                    SetupStadiumHighLevel(stadiumLevel, cStadiumLevel8, loadedStadiumLevels);
                }
                else if (stadiumLevel == cStadiumLevel12)
                {
                    SetupStadiumHighLevel(stadiumLevel, cStadiumLevel13, loadedStadiumLevels);
					// At level 12, level 13 is also placed as a tinted preview and stays tinted.
					OnBuildingLoaded(loadedStadiumLevels[cStadiumLevel13],
						EStadiumSection.Stadium, SetBuildingMaterial);
                }
                else
                {
					// Previews run up to level 6 below level 7, otherwise up to level 13. Level 12
					// is skipped in both of the calls below.
					var endLevel = (stadiumLevel < cStadiumLevel7) ? cStadiumLevel7 : cStadiumLevel14;
					// Levels 2 and 8 start a new block, so their own level plays the upgrade
					// animation. For example, level 8 animates level 8 and previews 9, 10, 11 and
					// 13.
					if (stadiumLevel == cStadiumLevel2 || stadiumLevel == cStadiumLevel8)
					{
						SetupStadiumHighLevel(stadiumLevel, endLevel, loadedStadiumLevels,
							cStadiumLevel12);
					}
					else
					{
                        // Other levels start from a plain instance of the current level, which
                        // OnStadiumMiddleLevelLoaded turns into the fading copy.
                        OnBuildingLoaded(loadedStadiumLevels[UserGameData.StadiumInfo.Level], 
                            EStadiumSection.Stadium, delegate(GameObject prefab)
					    {
						    OnStadiumMiddleLevelLoaded(prefab, stadiumLevel + 1, endLevel, 
                                loadedStadiumLevels, cStadiumLevel12);
					    });
					}

                    // Only this branch sets the basement texture and ground. Levels 1, 7 and 12
                    // leave both unchanged.
                    StartCoroutine(SetupStadiumGround());
                    // The separate ground object is shown only below level 8.
                    _rootBehaviour.StadiumGround.SetActive(stadiumLevel < cStadiumLevel8);
                }
            }
        }

		public void SetupHospitalBuilding()
		{
            // Hospital levels are not cleared first, so the new level is added on top of the
            // stacked lower levels.
            InstantiateBuilding(EStadiumSection.Hospital, UserGameData.HospitalInfo.Level, OnHospitalBuildingLoaded);
		}

		public void SetupTrainingBuilding()
		{
			// The training base shows a single level, so earlier instances are removed before the
			// new one is placed.
			ClearBuildingLevels(EStadiumSection.Training);
            InstantiateBuilding(EStadiumSection.Training, UserGameData.TrainingInfo.Level, OnTrainingBuildingLoaded);
		}

        public void ClearBuildingLevels(EStadiumSection stadiumSection, params string[] objectsToSkip)
        {
			// Returns early when the spawn point is missing or has no children. The lookup still
			// throws if the section was never registered.
			if (_spawnPoints[stadiumSection] == null || _spawnPoints[stadiumSection].childCount == 0)
			{
				return;
			}

            ProcessBuildingClear(_spawnPoints[stadiumSection], objectsToSkip);
        }
	}
}
