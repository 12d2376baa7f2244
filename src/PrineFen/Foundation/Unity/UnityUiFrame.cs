using System;
using System.Linq;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityUiFrame: IUnityUiControl
	{
		Transform Anchor { get; set; }

		void UpdateFrame();
	}

	/// <summary>
	/// UI element that is repositioned each update to follow a world anchor.
	/// </summary>
	public abstract class UnityUiFrame: UnityUiControl, IUnityUiFrame
	{
		#region Fields

		[SerializeField]
		[ReadOnlyField]
		private Transform _anchor;
		[SerializeField]
		[ReadOnlyField]
		private Camera _camera;
		[SerializeField]
		[ReadOnlyField]
		private Canvas _canvas;

		#endregion Fields

		#region Functions

		/// <summary>
		/// Parent must be non-null; the exception names uiManager even though it is thrown for a
		/// null parent.
		/// </summary>
		protected void Initialize(UnityUiController uiManager, Transform parent, Transform anchor)
		{
			Initialize(uiManager);

			if (parent != null)
			{
				// Passing false keeps local layout, so the rect is not offset by the parent's
				// world transform.
				transform.SetParent(parent, false);

				// Notify game UI manager that new frame is created.
				uiManager.AddFrame(this);

				// Set frame state properties.
				_camera = uiManager.MainCamera;
				// Stored without triggering an update, unlike the Anchor setter.
				_anchor = anchor;

				// Cache frame's canvas root.
				_canvas = transform.GetComponentInParent<Canvas>();
			}
			else
			{
				throw new ArgumentNullException("uiManager");
			}
		}

		protected abstract void OnUpdateFrame(Transform anchorTransform);

		protected void SetAnchorPosition(Vector3 worldPosition)
		{
			// Delegate work to protected method.
			SetAnchorPosition(transform, worldPosition);
		}

		protected void SetAnchorPosition(Transform t, Vector3 worldPosition)
		{
			// Calculate anchored position.
			t.GetComponent<RectTransform>().anchoredPosition = CalcAnchorPosition(worldPosition);
		}

		/// <summary>
		/// Maps the viewport point onto canvas size; viewport (0.5, 0.25) on an 800x600 canvas
		/// gives (400, 150). That result matches the element's position only if it is anchored at
		/// the canvas's bottom-left corner.
		/// </summary>
		protected Vector2 CalcAnchorPosition(Vector3 worldPosition)
		{
			// Get parent canvas as reference.
			Vector2 canvasSize = _canvas.GetComponent<RectTransform>().sizeDelta;

			// Calculate viewport point of prefab position from world position.
			Vector3 viewportPoint = _camera.WorldToViewportPoint(worldPosition);

			// Return result as anchored position of canvas.
			return new Vector2(viewportPoint.x * canvasSize.x, viewportPoint.y * canvasSize.y);
		}

		#endregion Functions

		//
		// IUnityUiFrame impl.
		//

		#region IUnityUiFrame impl.

		public Transform Anchor
		{
			get { return _anchor; }

			set
			{
				// Assigning the same anchor again does not trigger an update.
				if (_anchor != value)
				{
					_anchor = value;

					UpdateFrame();
				}
			}
		}

		public void UpdateFrame()
		{
			AssertNotDisposed();

			// With no anchor set, the frame stays where it is.
			if (_anchor != null)
			{
				OnUpdateFrame(_anchor);
			}
		}

		#endregion IUnityUiFrame impl.
	}
}
