/*
 * Wraps a QuickMatchUIElement component for scrolling lists. The root object is the component's
 * own GameObject, and the component itself stays reachable as UIObject. Offset starts at 0.
 */
using UnityEngine;

namespace CricketManager.Game
{
	public class UiElementQuickMatch : IUIScrollingElement
	{
		public UiElementQuickMatch( QuickMatchUIElement buttonObject )
		{ 
			UiGameObject = buttonObject.gameObject;
			UiTransform = UiGameObject.transform;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			UIObject = buttonObject;
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public QuickMatchUIElement UIObject { get; private set; }
		public float Offset { get; set; }
	}
}
