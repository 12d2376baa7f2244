using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Base class for scene root game object.
	/// </summary>
	public class UnitySceneBehaviour : UnityMonoBehaviour
	{
		/// <summary>
		/// Callback invoked after the scene root has been added to the level content.
		/// </summary>
		public virtual void OnStart()
		{
		}
	}

	/// <summary>
	/// Scene script that finds its owning state, or builds the app root and state itself when the
	/// level is started alone in the editor.
	/// </summary>
	public abstract class UnitySceneBehaviour<TState, TAppRoot> : UnitySceneBehaviour
		where TState : UnityAppState
		where TAppRoot : UnityAppRoot
	{
		#region Properties

		public TState ParentState
		{
			get
			{
				// Looks upward for the state, including inactive objects; the result is not
				// cached, so every read walks the hierarchy again.
				TState state = transform.GetComponentInParent<TState>(true, true);

				if (state == null)
				{
					// A null result is expected for a standalone level, so this only logs a
					// warning and returns null.
					ResolveDependency<IConsole>().LogWarning("Failed to resolve parent state '{0}' for scene '{1}'. This may mean that current level is started as standalone. In that case ignore this warning.",
						typeof(TState).Name, gameObject.name);
				}

				return state;
			}
		}

		#endregion Properties

		#region Functions

		protected virtual void OnAwake() { }
		/// <summary>
		/// Declared but never called by this class.
		/// </summary>
		protected virtual void OnAwakeStandalone() { }

		private void Awake()
		{
			// Initialize state data manually if starting this level standalone in Unity Editor.
			if (Application.isEditor && !UnityAppRoot.IsCreated)
			{
				// Create AppRoot only.
				UnityAppRoot.CreateAppRoot<TAppRoot>(UnityAppModeId.StandaloneLevel);

				// Initialize UnityAppState and load other level scenes.
				StartCoroutine(InitState());
			}

			// Runs on both paths, and on the standalone path it runs before the state has been
			// activated.
			OnAwake();
		}

		/// <summary>
		/// Order matters: the state is pushed before scenes load, and activated only after they
		/// finish.
		/// </summary>
		private IEnumerator InitState()
		{
			// Create AppState instance and push new state data in its stack.
			UnityAppState state = UnityAppState.Create(null, typeof(TState), 0);
			// Keeps the state alive while the other level scenes are loaded.
			UnityEngine.Object.DontDestroyOnLoad(state.gameObject);
			state.Push();

			// Asynchronously load other level scenes.
			yield return state.SceneManager.LoadLevelScenes(name);

			// Now activate state.
			state.Activate();
		}

		#endregion Functions
	}
}
