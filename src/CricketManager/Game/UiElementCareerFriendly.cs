/*
 * Wraps one career friendly row for scrolling lists. The constructor copies the container's UI
 * references once: online toggle, team and user names, play button, and team and user logo images.
 * The canvas group is fetched from the root object with GetComponent and is null if none is
 * attached. Offset starts at 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementCareerFriendly : IUIScrollingElement
	{
		public UiElementCareerFriendly( UiElemContainerCareerFriendly buttonObject )
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			IsOnline = buttonObject.IsOnline;
			TeamName = buttonObject.TeamName;
			UserName = buttonObject.UserName;
			Play = buttonObject.Play;
			TeamImage = buttonObject.TeamImage;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			UserLogoImage = buttonObject.UserLogoImage;
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public Text TeamName { get; private set; }
		public Text UserName { get; private set; }
		public ExtendedToggle IsOnline { get; private set; }
		public ExtendedButton Play { get; private set; }
		public float Offset { get; set; }
		public Image TeamImage { get; private set; }
		public Image UserLogoImage { get; private set; }
	}
}
