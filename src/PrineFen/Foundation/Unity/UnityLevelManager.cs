/*
 * Loads a level once: the level scene (unless in Search mode), then the scenes its root's
 * ILevelRoot lists, then the scenes passed in, each additively. Each scene's root is found as a
 * top-level GameObject named after the scene and parented under the content root. Found roots are
 * tracked in a list, and the Initialize callbacks report the level root, each scene and the
 * finished level. Initialize must run before loading, because AddScene parents into the content
 * root. Reset destroys the tracked scenes and allows another load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace PrineFen.Foundation.Unity
{
	public sealed class UnityLevelManager : MonoBehaviour, IEnumerable<GameObject>
	{
		#region Nested types

		enum StateId
		{
			Default,
			Loading,
			Done
		}

		enum LoadModeId
		{
			Default,
			Additive,
			Search
		}
		#endregion
		#region Public Data

		/// <summary>
		/// Exception indicating errors during scene loading.
		/// </summary>
		public class SceneLoadException : Exception
		{
			public readonly string LevelName;
			public readonly string SceneName;

			public SceneLoadException(string levelName, string sceneName) 
				: base(ComposeErrorMessage(levelName, sceneName))
			{
				LevelName = levelName;
				SceneName = sceneName;
			}

			public SceneLoadException(string levelName, string sceneName, Exception innerException) 
				: base(ComposeErrorMessage(levelName, sceneName), innerException)
			{
				LevelName = levelName;
				SceneName = sceneName;
			}

			/// <summary>
			/// Level name is argument {0} and scene name {1}, so the message names the scene first.
			/// </summary>
			static string ComposeErrorMessage(string levelName, string sceneName)
			{
				return string.Format ("Failed to load scene '{1}' for level '{0}'. Make sure name of the scene root GameObject matches scene name.",
				                      levelName, sceneName);
			}
		}
		#endregion
		#region Private Fields

		/// <summary>
		/// Set by Initialize; the three actions may be null and are checked before each call.
		/// </summary>
		GameObject _contentRootGo;
		GameObject _levelRootGo = null;
		Action<GameObject> _levelRootLoaded;
		Action<GameObject> _levelSceneLoaded;
		Action _levelLoaded;

		/// <summary>
		/// Default until a load starts, Loading during it, Done after all scenes are added.
		/// </summary>
		StateId _state = StateId.Default;
		List<GameObject> _scenes = new List<GameObject>();
		#endregion

		#region Public Properties

		public string LevelName
		{
			get { return _levelRootGo != null ? _levelRootGo.name : string.Empty; }
		}

		public GameObject LevelRootGo
		{
			get { return _levelRootGo; }
		}

		public bool IsLevelLoaded
		{
			get { return _levelRootGo != null && _state == StateId.Done; }
		}

		public bool IsLevelLoading
		{
			get { return _state == StateId.Loading; }
		}

		#endregion

		#region Internal interface

		internal void Initialize(GameObject contentRoot, 
		                         Action<GameObject> levelRootLoaded, 
		                         Action<GameObject> levelSceneLoaded, 
		                         Action levelLoaded)
		{
			_contentRootGo = contentRoot;
			_levelRootLoaded = levelRootLoaded;
			_levelSceneLoaded = levelSceneLoaded;
			_levelLoaded = levelLoaded;
		}
		#endregion

		#region Core methods

		public Coroutine LoadLevel(string levelName, params string[] sceneNames)
		{
			return StartCoroutine (LoadLevelEx (levelName, sceneNames, LoadModeId.Default));
		}
		
		public Coroutine LoadLevelAdditive(string levelName, params string[] sceneNames)
		{
			return StartCoroutine (LoadLevelEx (levelName, sceneNames, LoadModeId.Additive));
		}

		internal Coroutine LoadLevelScenes(string levelName, params string[] sceneNames)
		{
			return StartCoroutine (LoadLevelEx (levelName, sceneNames, LoadModeId.Search));
		}

		public Coroutine LoadScenes(string[] sceneNames)
		{
			return StartCoroutine (LoadScenesPro (sceneNames));
		}

		public void UnloadScene(string sceneName)
		{
			// The level root cannot be unloaded here, and nothing is unloaded while no level root
			// is set.
			if (_levelRootGo != null && sceneName != _levelRootGo.name) {
				var scene = GetScene (sceneName);
				if (scene != null) {
					_scenes.Remove (scene);
					Destroy (scene);
				}
			}
		}

		public GameObject GetScene(string sceneName)
		{
			foreach (var scene in _scenes) {
				if (scene.name == sceneName) {
					return scene;
				}
			}
			return null;
		}

		/// <summary>
		/// Moves the root under the content root at zero local position and rotation, then calls
		/// OnStart on its UnitySceneBehaviour. A root already tracked is not added again, but the
		/// scene callback still fires. A second level root is added as a scene and then throws.
		/// </summary>
		public void AddScene(GameObject sceneRoot, bool isLevelRoot)
		{
			if (sceneRoot != null) {
				// sceneRoot node must have a name
				if (!string.IsNullOrEmpty (sceneRoot.name)) {
					if (!_scenes.Contains (sceneRoot)) {
						var sceneBehavior = sceneRoot.GetComponent<UnitySceneBehaviour>();
						// parent scene to the content root
						sceneRoot.transform.SetParent (_contentRootGo.transform, false);
						sceneRoot.transform.localPosition = Vector3.zero;
						sceneRoot.transform.localRotation = Quaternion.identity;
						_scenes.Add (sceneRoot);
						if (sceneBehavior != null) {
							sceneBehavior.OnStart();
						}
					}
				} else {
					throw new ArgumentException("Name of the scene root node cannot be an empty string", "sceneRoot");
				}
						
				// notify of the content loading
				if (_levelSceneLoaded != null) {
					_levelSceneLoaded (sceneRoot);
				}

				// if this is a level root, notify of the level load and make sure 
				// it is currently not set
				if (isLevelRoot) {
					if (_levelRootGo == null) {
						_levelRootGo = sceneRoot;
						if (_levelRootLoaded != null) {
							_levelRootLoaded(sceneRoot);
						}
					} else {
						throw new InvalidOperationException("Cannot assign new level root");
					}
				}
			} else {
				throw new ArgumentNullException("sceneRoot");
			}
		}

		public bool IsSceneLoaded(string sceneName)
		{
			foreach (var scene in _scenes) {
				if (scene.name == sceneName) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unity defers Destroy, so the list is cleared right away; the return to Default lets
		/// LoadLevel run again.
		/// </summary>
		public void Reset()
		{
			foreach (var scene in _scenes) {
				Destroy (scene);
			}
			_scenes.Clear ();
			_levelRootGo = null;
			_state = StateId.Default;
		}
		#endregion

		#region Internal helpers
		GameObject AddScene(string sceneName, bool isLevelRoot)
		{
			// The leading slash restricts Find to top-level objects named exactly like the scene;
			// on null nothing is added.
			var level = GameObject.Find("/" + sceneName);
			if (level != null) {
				AddScene (level, isLevelRoot);
			}
			return level;
		}

		/// <summary>
		/// Not an iterator, so the once-only check throws at the call, before StartCoroutine gets
		/// the enumerator.
		/// </summary>
		System.Collections.IEnumerator LoadLevelEx(string levelName, string[] sceneNames, LoadModeId loadMode)
		{
			if (_state == StateId.Default && _scenes.Count == 0) {
				return LoadLevelPro(levelName, sceneNames, loadMode);
			} else {
				throw new InvalidOperationException("Level can only be loaded once");
			}
		}
		
		/// <summary>
		/// An empty levelName does nothing. Search mode loads nothing for the level and expects its
		/// root to exist already. The root's listed scenes load before the caller's, and empty or
		/// already loaded names are skipped. If the root is not found, its list is skipped, but the
		/// given scenes still load and the state still becomes Done.
		/// </summary>
		System.Collections.IEnumerator LoadLevelPro(string levelName, string[] sceneNames, LoadModeId loadMode)
		{
			if (!string.IsNullOrEmpty(levelName)) {
				_levelRootGo = null;
				_state = StateId.Loading;

				if (loadMode == LoadModeId.Search) {
				} else if (loadMode == LoadModeId.Additive) {
					yield return Application.LoadLevelAdditiveAsync (levelName);
				} else {
          yield return Application.LoadLevelAsync(levelName);
				}

				var go = AddScene (levelName, true);

				if (go != null) {
					var levelData = go.GetComponent<UnitySceneBehaviour>() as ILevelRoot;
					if (levelData != null && levelData.Scenes != null) {
						foreach (var sceneName in levelData.Scenes) {
							if (!string.IsNullOrEmpty(sceneName) && !IsSceneLoaded(sceneName)) {
								yield return Application.LoadLevelAdditiveAsync(sceneName);
								AddScene(sceneName, false);
							}
						}
					}
				}
				foreach (var sceneName in sceneNames) {
					if (!string.IsNullOrEmpty(sceneName) && !IsSceneLoaded(sceneName)) {
						yield return Application.LoadLevelAdditiveAsync(sceneName);
						AddScene(sceneName, false);
					}
				}
				
				_state = StateId.Done;
				
				if (_levelLoaded != null) {
					_levelLoaded ();
				}
			}
		}

		/// <summary>
		/// Loads extra scenes additively without touching the level state; a null array is ignored.
		/// </summary>
		System.Collections.IEnumerator LoadScenesPro(string[] sceneNames)
		{
			if (sceneNames != null) {
				foreach (var sceneName in sceneNames) {
					if (!string.IsNullOrEmpty(sceneName) && !IsSceneLoaded(sceneName)) {
						yield return Application.LoadLevelAdditiveAsync(sceneName);
						AddScene(sceneName, false);
					}
				}
			}
		}
		#endregion

		#region IEnumerable<GameObject> Members

		/// <summary>
		/// Returns the List struct enumerator, so foreach over the manager does not allocate.
		/// </summary>
		public List<GameObject>.Enumerator GetEnumerator()
		{
			return _scenes.GetEnumerator ();
		}

		IEnumerator<GameObject> IEnumerable<GameObject>.GetEnumerator()
		{
			return _scenes.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _scenes.GetEnumerator ();
		}

		#endregion
	}
}
