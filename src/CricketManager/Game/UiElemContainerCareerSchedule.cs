/*
 * Inspector-filled set of references for one career schedule row: its root object, both team names
 * and images, the time and date texts, and two canvas groups. Offset is the only value code can
 * change. UiElementCareerSchedule copies it, together with the references, when it is constructed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	[System.Serializable]
	public class UiElemContainerCareerSchedule
	{
		[SerializeField]
		private GameObject _elementGo;

		[SerializeField]
		private Text _firstTeamName;

		[SerializeField]
		private Text _secondTeamName;

		[SerializeField]
		private Image _firstTeamImage;

		[SerializeField]
		private Image _secondTeamImage;

		[SerializeField]
		private Text _time;

		[SerializeField]
		private Text _dateText;

		[SerializeField]
		private CanvasGroup _objectsGroup;

		[SerializeField]
		private CanvasGroup _dateGroup;

		public GameObject ElementGo
		{
			get { return _elementGo; }
		}

		public Text FirstTeamName
		{
			get { return _firstTeamName; }
		}

		public Text SecondTeamName
		{
			get { return _secondTeamName; }
		}

		public Image FirstTeamImage
		{
			get { return _firstTeamImage; }
		}

		public Image SecondTeamImage
		{
			get { return _secondTeamImage; }
		}

		public Text Time
		{
			get { return _time; }
		}

		public Text DateText
		{
			get { return _dateText; }
		}

		public CanvasGroup ObjectsGroup
		{
			get { return _objectsGroup; }
		}

		public CanvasGroup DateGroup
		{
			get { return _dateGroup; }
		}

		/// <summary>
		/// Offset is a float, so later changes here do not reach an already built
		/// UiElementCareerSchedule.
		/// </summary>
		public float Offset { get; set; }
	}
}
