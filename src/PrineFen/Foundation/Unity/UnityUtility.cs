/*
 * Static helpers for main-thread dispatch through the app root, creating service managers, and
 * switching UI raycasting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrineFen.Foundation.Unity
{
	public static class UnityUtility
	{
		public const string MainCameraTag = "MainCamera";
		public const string ServiceManagerTag = "GameController";
		public const string UiLayerName = "UI";

		public static void RunOnMainThread (Action action)
		{
			UnityAppRoot.ExecuteOnMainThread (action);
		}

		/// <summary>
		/// By default the manager goes on a new child object, which is renamed from the manager's
		/// Name before Initialize runs.
		/// </summary>
		public static T CreateServiceManager<T>(this GameObject go, bool attachToChildGo = true) where T : UnityServiceManager
		{
			if (go != null) {
				var target = go;
				if (attachToChildGo) {
					target = new GameObject (string.Empty);
					target.transform.SetParent (go.transform, false);
				}

				var sm = target.AddComponent<T> ();
				target.name = sm.Name;
				sm.Initialize ();
				return sm;
			} else {
				throw new ArgumentNullException("go");
			}
		}

		public static void EnableUiInput(GameObject go, bool enable)
		{
			// Inactive children are included, so their raycasters are switched too.
			foreach (var raycaster in go.GetComponentsInChildren<GraphicRaycaster>(true)) {
				raycaster.enabled = enable;
			}
		}
	}
}
