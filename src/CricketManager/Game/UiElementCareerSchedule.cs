/*
 * Wraps one career schedule row for scrolling lists, copying references and the current Offset
 * from its UiElemContainerCareerSchedule in the constructor. The container's DateText is exposed
 * here as Date. The canvas group is fetched from the root object, while ObjectsGroup and DateGroup
 * are separate groups taken from the container.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementCareerSchedule : IUIScrollingElement
	{
		public UiElementCareerSchedule( UiElemContainerCareerSchedule buttonObject )
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			Time = buttonObject.Time;
			SecondTeamName = buttonObject.SecondTeamName;
			FirstTeamName = buttonObject.FirstTeamName;
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			Date = buttonObject.DateText;
			ObjectsGroup = buttonObject.ObjectsGroup;
			DateGroup = buttonObject.DateGroup;
			// Offset is copied by value, so the two Offsets are independent after this line.
			Offset = buttonObject.Offset;
			FirstTeamImage = buttonObject.FirstTeamImage;
			SecondTeamImage = buttonObject.SecondTeamImage;
		}

		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public Text SecondTeamName { get; private set; }
		public Text FirstTeamName { get; private set; }
		public Image SecondTeamImage { get; private set; }
		public Image FirstTeamImage { get; private set; }
		public Text Time { get; private set; }
		public Text Date { get; private set; }
		public CanvasGroup ObjectsGroup { get; private set; }
		public CanvasGroup DateGroup { get; private set; }
		public float Offset { get; set; }
	}
}
