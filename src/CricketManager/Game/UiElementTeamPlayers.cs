/*
 * Wraps one team player row for scrolling lists, copying the specialization item, level, name and
 * avatar references from the container and fetching the canvas group from the root object. Offset
 * is fixed at 0. AvatarUrl is not set here, and any caller can assign it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementTeamPlayers : IUIScrollingElement
	{
		public UiElementTeamPlayers( UiElemContainerTeamPlayers buttonObject )
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			Specialization = buttonObject.Specialization;
			Level = buttonObject.Level;
			PlayerName = buttonObject.PlayerName;
			Avatar = buttonObject.Avatar;
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public GameObject ElementGo { get; private set; }
		public SceneSpecializationItem Specialization { get; private set; }
		public Text Level { get; private set; }
		public Text PlayerName { get; private set; }
		public Image Avatar { get; private set; }
		public float Offset { get{ return 0f; } }
		public string AvatarUrl { get; set; }
	}
}
