/*
 * Base controller that owns the UI cameras and three layer roots, and tracks frames for batch
 * updates. Frames join the list through AddFrame when they initialize, and leave it through
 * ReleaseControl when a control is disposed. UpdateFrames then asks every tracked frame to
 * reposition against its anchor. Layers are switched by toggling the active flag of the root
 * GetLayerRoot picks for a layer id; an id with no root reads as disabled and ignores enable
 * requests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// GameUi interface which all game interface managers have to implement.
	/// </summary>
	public interface IUnityUiController
	{
		Camera MainCamera { get; set; }
		Camera UiCamera { get; }

		bool IsLayerEnabled(UiLayerId layer);
		void EnableLayer(UiLayerId layer, bool enabled);

		void UpdateFrames();

		/// <summary>
		/// Close all popups.
		/// </summary>
		void CloseAllPopups();
	}

	/// <summary>
	/// GameUi class which can be extended to provide in-game user interface system.
	/// </summary>
	public abstract class UnityUiController: MonoBehaviour, IUnityUiController
	{
		#region Fields

		[Header("Data")]
		[SerializeField]
		private Camera _mainCamera;
		[SerializeField]
		private Camera _uiCamera;

		[Header("Layers")]
		[SerializeField]
		private Transform _framesLayerRoot;
		[SerializeField]
		private Transform _hudLayerRoot;
		[SerializeField]
		private Transform _menuLayerRoot;

		/// <summary>
		/// Tracked frames in registration order; the same frame added twice is held twice.
		/// </summary>
		private List<IUnityUiFrame> _frames = new List<IUnityUiFrame>();

		#endregion Fields

		#region Functions

		internal void AddFrame(UnityUiFrame frame)
		{
			_frames.Add(frame);
		}

		/// <summary>
		/// A control that is not a frame casts to null, so nothing is removed unless a null was
		/// added.
		/// </summary>
		internal void ReleaseControl(UnityUiControl control)
		{
			_frames.Remove(control as IUnityUiFrame);
		}

		//
		// IUnityUiController impl.
		//

		#region IUnityUiController impl.

		public Camera MainCamera
		{
			get { return _mainCamera; }
			set { _mainCamera = value; }
		}

		public Camera UiCamera
		{
			get { return _uiCamera; }
		}

		/// <summary>
		/// A missing or unassigned layer root counts as disabled rather than raising an error.
		/// </summary>
		public bool IsLayerEnabled(UiLayerId layer)
		{
			Transform layerRoot = GetLayerRoot(layer);

			if (layerRoot != null)
			{
				return layerRoot.gameObject.activeSelf;
			}

			return false;
		}

		public void EnableLayer(UiLayerId layer, bool enabled)
		{
			Transform layerRoot = GetLayerRoot(layer);

			if (layerRoot != null)
			{
				layerRoot.gameObject.SetActive(enabled);
			}
		}

		/// <summary>
		/// A frame's update must not add or release frames here, since changing a List during
		/// foreach throws.
		/// </summary>
		public void UpdateFrames()
		{
			foreach (IUnityUiFrame frame in _frames)
			{
				frame.UpdateFrame();
			}
		}

		public void CloseAllPopups()
		{
		}

		#endregion IUnityUiController impl.

		/// <summary>
		/// Only Frames, Hud and Menu map to roots; any other value, including Default, yields null.
		/// </summary>
		protected Transform GetLayerRoot(UiLayerId layer)
		{
			switch (layer)
			{
			case UiLayerId.Frames:
				return _framesLayerRoot;
			case UiLayerId.Hud:
				return _hudLayerRoot;
			case UiLayerId.Menu:
				return _menuLayerRoot;
			}

			return null;
		}

		#endregion Functions
	}
}
