/*
 * Wraps one career group table row for scrolling lists, copying the container's UI references
 * (rank, team name and image, two point texts, info button, background image) in its constructor.
 * The canvas group comes from GetComponent on the root object, so it is null when none is
 * attached. Offset starts at 0 and any caller can set it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementCareerGroup : IUIScrollingElement
	{
		public UiElementCareerGroup( UiElemContainerCareerGroup buttonObject )
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;

			Rank = buttonObject.Rank;
			TeamName = buttonObject.TeamName;
			Points1 = buttonObject.Points1;
			Points2 = buttonObject.Points2;
			TeamImage = buttonObject.TeamImage;
			InfoButton = buttonObject.InfoButton;
			UiImage = buttonObject.UiImage;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public Text Rank { get; private set; }
		public Text TeamName { get; private set; }
		public Image TeamImage { get; private set; }
		public Text Points1 { get; private set; }
		public Text Points2 { get; private set; }
		public float Offset { get; set; }
		public Image UiImage { get; private set; }
		public GameObject InfoButton { get; private set; }
	}
}
