using UnityEngine;
using System;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Base PrineFen game view class for Unity3D.
	/// </summary>
	public abstract class UnityGameViewBehaviour : UnityDisposableBehaviour, IUnityGameView, IDisposable
	{
		#region IUnityGameView Members

		/// <summary>
		/// Gets game object transform.
		/// </summary>
		/// <value>Transform component of this game object.</value>
		public Transform RootTransform
		{
			get { return transform; }
		}

		/// <summary>
		/// Gets or sets parent view.
		/// </summary>
		/// <value>Transform component of the parent game object.</value>
		public Transform ParentTransform
		{
			get { return transform.parent; }
			// Passing false keeps the local position, rotation and scale, so the world pose
			// changes with the new parent.
			set { transform.SetParent(value, false); }
		}

		/// <summary>
		/// Gets or sets local view position.
		/// </summary>
		/// <value>Local position vector.</value>
		public Vector3 Position
		{
			// Local values are relative to ParentTransform; use WorldPosition and WorldRotation
			// for scene space.
			get { return transform.localPosition; }
			set { transform.localPosition = value; }
		}

		/// <summary>
		/// Gets or sets world position of the view.
		/// </summary>
		/// <value>World position vector.</value>
		public Vector3 WorldPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>
		/// Gets or sets local view rotation.
		/// </summary>
		/// <value>Local rotation quaternion.</value>
		public Quaternion Rotation
		{
			get { return transform.localRotation; }
			set { transform.localRotation = value; }
		}

		/// <summary>
		/// Gets or sets view world rotation.
		/// </summary>
		/// <value>World rotation quaternion.</value>
		public Quaternion WorldRotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Gets or sets local scale.
		/// </summary>
		/// <value>Local scale vector.</value>
		public Vector3 Scale
		{
			get { return transform.localScale; }
			set { transform.localScale = value; }
		}

		/// <summary>
		/// Gets / sets whether the game object of this view is active.
		/// </summary>
		/// <value>
		/// true if enabled, false otherwise.
		/// </value>
		public bool Enabled
		{
			// activeSelf reports only this object's own flag; it can be true while an inactive
			// parent still hides the view.
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		#endregion
	}
}
