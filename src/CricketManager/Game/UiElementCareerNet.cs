/*
 * Wraps one career net row for scrolling lists, taking its UI references from the container once
 * in the constructor. The canvas group is looked up on the root object and is null if that object
 * has none. Unlike the other references, ScheduledMatchTime, PlayedMatchScore and ScheduledScore
 * have public setters, so outside code can swap them after construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class UiElementCareerNet : IUIScrollingElement
	{
		public UiElementCareerNet( UiElemContainerCareerNet buttonObject ) 
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			SecondTeamName = buttonObject.SecondTeamName;
			FirstTeamName = buttonObject.FirstTeamName;
			FirstToggle = buttonObject.FirstToggle;
			SecondToggle = buttonObject.SecondToggle;
			TopScore = buttonObject.TopScore;
			BotScore = buttonObject.BotScore;
			ScheduledMatchTime = buttonObject.ScheduledMatchTime;
			PlayedMatchScore = buttonObject.PlayedMatchScore;
			ScheduledScore = buttonObject.ScheduledScore;
			FirstTeamImage = buttonObject.FirstTeamImage;
			SecondTeamImage = buttonObject.SecondTeamImage;

			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
		}
		
		public CanvasGroup UiCanvasGroup { get; private set; }
		public GameObject UiGameObject { get; private set; }
		public Transform UiTransform { get; private set; }
		public Text SecondTeamName { get; private set; }
		public Text FirstTeamName { get; private set; }
		public Toggle FirstToggle { get; private set; }
		public Image FirstTeamImage { get; private set; }
		public Image SecondTeamImage { get; private set; }
		public Toggle SecondToggle { get; private set; }
		public Text TopScore { get; private set; }
		public Text BotScore { get; private set; }
		/// <summary>
		/// Offset starts at 0; it is not taken from the container.
		/// </summary>
		public float Offset { get; set; }
		public Text ScheduledMatchTime { get; set; }
		public GameObject PlayedMatchScore { get; set; }
		public GameObject ScheduledScore { get; set; }
	}
}
