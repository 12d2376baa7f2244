/*
 * Wraps one friends list row for scrolling lists; ElementGo and UiGameObject are the same object
 * from the container. The canvas group is fetched from that object and is null if it has none.
 * Offset is always 0 and cannot be set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementFriends : IUIScrollingElement
	{
		public UiElementFriends( UiElemContainerFriends buttonObject )
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			Level = buttonObject.Level;
			PlayerName = buttonObject.PlayerName;
			Avatar = buttonObject.Avatar;
			ElementGo = buttonObject.ElementGo;
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public GameObject ElementGo { get; private set; }
		public Text Level { get; private set; }
		public Text PlayerName { get; private set; }
		public Image Avatar { get; private set; }
		public float Offset { get { return 0f; } }
	}
}
