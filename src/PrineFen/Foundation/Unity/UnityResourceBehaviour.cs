/*
 * Tags a pooled GameObject with a resource id, a type id and the layer it was authored with, and
 * returns itself to its manager on dispose. Awake records the original layer so ResetToDefaults
 * can restore it each time the manager hands the object out. Reset attaches the owning manager and
 * clears the disposed state, so a recycled instance can be used and disposed again.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Represents resource behaviour.
	/// </summary>
	public class UnityResourceBehaviour : UnityGameViewBehaviour, IUnityResource
	{

		#region IUnityResource Members

		/// <summary>
		/// Resets this instance .
		/// </summary>
		/// <param name="resourceManager">Parent resource manager instance.</param>
		internal void Reset(IUnityResourceManager resourceManager)
		{
			_resourceManager = resourceManager;
			ResetDisposed();
		}

		#endregion //IReource Members

		#region Monobehaviour Members

		protected int DefaultLayer
		{
			get { return _defaultLayer; }
		}

		#endregion //Monobehaviour Members

		#region Variables

		IUnityResourceManager _resourceManager;

		#endregion //Variables

		#region Inspector

		[SerializeField, ReadOnlyField]
		private int _resourceId;
		[SerializeField, ReadOnlyField]
		private int _resourceTypeId;
		/// <summary>
		/// Captured once in Awake; layer changes made while the resource is in use are undone by
		/// ResetToDefaults.
		/// </summary>
		[SerializeField, ReadOnlyField]
		private int _defaultLayer;

		#endregion //Inspector

		#region IUnityResource Members

		/// <inheritdoc />
		public int Id
		{
			get { return _resourceId; }
			internal set { _resourceId = value; }
		}

		/// <inheritdoc />
		public int TypeId
		{
			get { return _resourceTypeId; }
			internal set { _resourceTypeId = value; }
		}

		/// <inheritdoc />
		public virtual string TypeName
		{
			get { return "Resource"; }
		}

		/// <inheritdoc />
		public virtual bool IsReusable
		{
			get { return true; }
		}

		/// <summary>
		/// Resets all internal settings of resource(ex. GameObject.layer) to theirs default values.
		/// </summary>
		public virtual void ResetToDefaults()
		{
			// The manager calls Reset, which clears the disposed state, before calling this on
			// every hand-out, so this check passes for recycled instances.
			AssertNotDisposed();

			gameObject.layer = _defaultLayer;
		}

		#endregion //IUnityResource Members

		#region UnityGameViewBehaviour Members

		protected override void Dispose(bool disposing)
		{
			// Clearing the manager reference makes a repeated dispose do nothing until Reset
			// assigns a manager again; base Dispose is not called here.
			if (_resourceManager != null)
			{
				_resourceManager.ReleaseResource(this);
				_resourceManager = null;
			}
		}

		#endregion //UnityGameViewBehaviour Members

		#region Unity Monovehaviour Messages

		void Awake()
		{
			_defaultLayer = gameObject.layer;
			ResetToDefaults();
		}

		#endregion //Unity Monovehaviour Messages
	}
}
