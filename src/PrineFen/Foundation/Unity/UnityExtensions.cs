/*
 * Extension helpers for GameObject and Transform: localized strings through the app root, child
 * creation and removal, recursive layer setting, and component lookups up or down the hierarchy.
 * Those lookups can include inactive objects by walking transforms by hand.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	#region Unity extensions

	public static class UnityExtensions
	{

		public static string Localized (this string s)
		{
			return UnityAppRoot.GetLocalizedString (s);
		}

		public static GameObject CreateChild (this GameObject go, string name, params Type[] components)
		{
			// SetParent with false keeps the new object's default local transform, so it sits at
			// go's origin.
			GameObject childGo = new GameObject (name, components);
			childGo.transform.SetParent (go.transform, false);
			return childGo;
		}

		public static void DestroyChildren (this GameObject go)
		{
			// Walks backwards by index; Unity defers Destroy to the end of the frame, so
			// childCount does not shrink during the loop.
			for (int i = go.transform.childCount - 1; i >= 0; i--)
				UnityEngine.Object.Destroy (go.transform.GetChild (i).gameObject);
		}

		public static void SetLayer (this GameObject go, int layer, bool reqursively = true)
		{
			go.layer = layer;
			if (reqursively) {
				var t = go.transform;
				for (int i = 0; i < t.childCount; i++) {
					SetLayer (t.GetChild (i).gameObject, layer, reqursively);
				}
			}
		}

		/// <summary>
		/// With includeInactive it searches depth first: this transform, then each child's subtree
		/// in order. It returns the first match or null; otherwise it uses Unity's active-only
		/// lookup.
		/// </summary>
		public static Component GetComponentInChildren(this Transform t, Type componentType, bool includeInactive)
		{
			if (includeInactive) {
				var component = t.GetComponent (componentType);
				if (component != null) {
					return component;
				} else {
					int childCount = t.childCount;
					for (int i = 0; i < childCount; i++) {
						component = t.GetChild (i).GetComponentInChildren (componentType, includeInactive);
						if (component != null) {
							return component;
						}
					}
					return component;
				}
			} else {
				return t.GetComponentInChildren (componentType);
			}
		}
		
		public static T GetComponentInChildren<T>(this Transform t, bool includeInactive) where T : class
		{
			return t.GetComponentInChildren (typeof(T), includeInactive) as T;
		}

		/// <summary>
		/// With includeInactive it walks up parent links and checks each transform with
		/// GetComponent. startFromParent skips t itself, so a component can find an enclosing one
		/// of its own type.
		/// </summary>
		public static Component GetComponentInParent (this Transform t, Type componentType, bool includeInactive, bool startFromParent)
		{
			if (includeInactive) {
				Component component = null;
				if (startFromParent) {
					t = t.parent;
				}
				for (; t != null; t = t.parent) {
					component = t.GetComponent (componentType);
					if (component != null) {
						break;
					}
				}
				return component;
			} else {
				// Unity's own search starts at t, so the parent is taken first, and a root with no
				// parent returns null.
				if (startFromParent) {
					t = t.parent;
					if (t == null) {
						return null;
					}
				}
				return t.GetComponentInParent (componentType);
			}
		}

		public static Component GetComponentInParent(this Transform t, Type componentType, bool includeInactive)
		{
			return t.GetComponentInParent (componentType, includeInactive, false);
		}

		public static T GetComponentInParent<T>(this Transform t, bool includeInactive, bool startFromParent) where T : class
		{
			return t.GetComponentInParent (typeof(T), includeInactive, startFromParent) as T;
		}

		public static T GetComponentInParent<T>(this Transform t, bool includeInactive) where T : class
		{
			return t.GetComponentInParent (typeof(T), includeInactive, false) as T;
		}
	}
	#endregion
}
