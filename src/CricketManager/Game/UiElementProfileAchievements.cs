using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	/// <summary>
	/// Inspector-filled references for one achievement row, copied into
	/// UiElementProfileAchievements.
	/// </summary>
	[Serializable]
	public class UiElemContainerProfileAchievements
	{
		[SerializeField]
		private GameObject _elementGo;

		[SerializeField]
		private Image _level;

		[SerializeField]
		private Text _achievementName;

		[SerializeField]
		private Text _award;

		[SerializeField]
		private Image _progress;

		[SerializeField]
		private Button _collectButton;

		[SerializeField]
		private Image _coinImage;

		[SerializeField]
		private Text _progressText;


		public GameObject ElementGo
		{
			get
			{
				return _elementGo;
			}
		}

		public Image Level
		{
			get
			{
				return _level;
			}
		}

		public Text AchievementName
		{
			get
			{
				return _achievementName;
			}
		}

		public Text Award
		{
			get
			{
				return _award;
			}
		}

		public Image Progress
		{
			get
			{
				return _progress;
			}
		}

		public Image CoinImage
		{
			get
			{
				return _coinImage;
			}
		}

		public Button CollectButton
		{
			get
			{
				return _collectButton;
			}
		}

		public Text ProgressText
		{
			get
			{
				return _progressText;
			}
		}

	}
	
	/// <summary>
	/// Scrolling list entry built from a serialized achievement container.
	/// </summary>
	public class UiElementProfileAchievements : IUIScrollingElement
	{
		#region Properties
		/// <summary>
		/// Canvas group of Achievement slot UI.
		/// </summary>
		public CanvasGroup UiCanvasGroup
		{
			get;
			private set;
		}

		/// <summary>
		/// Game object of Achievement slot UI.
		/// </summary>
		public GameObject UiGameObject
		{
			get;
			private set;
		}

		/// <summary>
		/// Transform of Achievement slot UI.
		/// </summary>
		public Transform UiTransform
		{
			get;
			private set;
		}

		/// <summary>
		/// Image component of Level.
		/// </summary>
		public Image Level
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of Achievement slot UI to fill AchievementName.
		/// </summary>
		public Text AchievementName
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of Achievement slot UI to fill Award.
		/// </summary>
		public Text Award
		{
			get;
			private set;
		}

		/// <summary>
		/// Image component of progress.
		/// </summary>
		public Image Progress
		{
			get;
			private set;
		}

		/// <summary>
		/// Button that collects the achievement reward.
		/// </summary>
		public Button CollectButton
		{
			get;
			private set;
		}
		/// <summary>
		/// Coin icon next to the award.
		/// </summary>
		public Image CoinImage
		{
			get;
			private set;
		}

		/// <summary>
		/// Text component of progress.
		/// </summary>
		public Text ProgressText
		{
			get;
			private set;
		}



		/// <summary>
		/// Scrolling element offset.
		/// </summary>
		public float Offset
		{
			get;
			set;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor that initialize Achievement slot UI elements.
		/// </summary>
		public UiElementProfileAchievements(UiElemContainerProfileAchievements buttonObject)
		{
			UiGameObject = buttonObject.ElementGo;
			UiTransform = UiGameObject.transform;
			Level = buttonObject.Level;
			AchievementName = buttonObject.AchievementName;
			Award = buttonObject.Award;
			Progress = buttonObject.Progress;
			CollectButton = buttonObject.CollectButton;
			CoinImage = buttonObject.CoinImage;

			// The CanvasGroup must be on ElementGo itself, not a child.
			UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
			ProgressText = buttonObject.ProgressText;
		}
		#endregion
	}
}
