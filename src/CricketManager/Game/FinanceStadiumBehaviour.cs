/*
 * Drives the stadium sub-scene. It has a ticket-price slider whose value recomputes an estimated
 * fan count and revenue, and a panel that slides in and out. On first start the object deactivates
 * itself, and each later enable waits until the substate has injected itself. It then loads the
 * minimum, maximum and current price from stored stadium data and animates the panel in. Leaving
 * through FinishScene slides the panel out and, if the price changed since opening, sends it to
 * the server before running the switch callback.
 */
using PrineFen.Foundation.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class FinanceStadiumBehaviour : UnitySceneBehaviour, ISceneFinisher
	{
		private const float cAnimationTime = 0.1f;
		private const float cFansIncreasePercent = 4f;
		private const float cTicketCostPercent = 5f;
		private const float cFansDecreasePercent = 6f;
		private const float cHundredPercent = 0.01f;
		/// <summary>
		/// The two limits are second rounding targets in GetFansCount: 40 is used when the price is
		/// above the ideal, and 60 when it is at or below.
		/// </summary>
		private const float cFansDecreasePercentLimit = 60f;
		private const float cFansIncreasePercentLimit = 40f;
		private const int cDefaultTicketPrice = 2;

		private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

		[SerializeField]
		private CanvasScaler _canvasScaler;
		[SerializeField]
		private GameObject _fadingPanel;
		[SerializeField]
		private GameObject _stadiumPanel;
		[SerializeField]
		private ExtendedSlider _ticketPriceSlider;
		[SerializeField]
		private Text _ticketPrice;
		[SerializeField]
		private Text _fans;
		[SerializeField]
		private Text _ticketRevenue;

		private FinanceStadiumState _parentSubState;
		/// <summary>
		/// This is false until OnStart runs. Unity calls OnEnable before Start on first activation,
		/// so that first SceneStarter exits at once and OnStart then hides the object. Later
		/// activations run the full start.
		/// </summary>
		private bool _sceneStarted;
		/// <summary>
		/// Holds the price when the scene opened, and is compared on exit to decide whether to send
		/// a price change.
		/// </summary>
		private int _previousTicketPrice;

		public void FinishScene(System.Action callback)
		{
			EndScene(callback);
		}

		public void OnTicketValueChanged()
		{
			int fansCount = GetFansCount((int)_ticketPriceSlider.value, (int)_ticketPriceSlider.minValue, (int)_ticketPriceSlider.maxValue);
			// Revenue is fans times price, truncated; for example, 1,200 fans at price 7 gives
			// 8,400.
			int revenue = (int)(fansCount * _ticketPriceSlider.value);

			// The pattern adds group separators, so 12345 displays as 12,345 using the current
			// culture's separator.
			_ticketPrice.text = string.Format("{0:#,###,##0}", _ticketPriceSlider.value);
			_fans.text = string.Format("{0:#,###,##0}", fansCount);
			_ticketRevenue.text = string.Format("{0:#,###,##0}", revenue);
		}

		public void InitializeParentState(FinanceStadiumState parentState)
		{
			_parentSubState = parentState;
		}

		public override void OnStart()
		{
			base.OnStart();
			_sceneStarted = true;
			gameObject.SetActive(false);
		}

		public void OnEnable()
		{
			StartCoroutine(SceneStarter());
		}

		public void CheckTicketPrice(System.Action callback)
		{
			if(_previousTicketPrice != _ticketPriceSlider.value)
			{
				_parentSubState.SplashScreen.ShowSceneSplashScreen();
				_parentSubState.UserGameDataController.UserFinance.ChangeStadiumTicketPrice((int)_ticketPriceSlider.value, (data) =>
				{
					_parentSubState.SplashScreen.HideSceneSplashScreen();
					_parentSubState.UserGameDataController.ProcessCallback(callback);
				});
			}
			else
			{
				_parentSubState.UserGameDataController.ProcessCallback(callback);
			}
		}

		private IEnumerator SceneStarter()
		{
			if(!_sceneStarted)
			{
				yield break;
			}

			// Waits until the substate has called InitializeParentState and resolved its animation
			// controller.
			while(_parentSubState == null || _parentSubState.UiAnimationController == null)
			{
				yield return null;
			}

			ResetScene(StartScene);
		}

		private void AdaptScaleCanvas()
		{
			float verticalScale = Screen.height / _referenceResolution.y;
			float horizontalScale = Screen.width / _referenceResolution.x;
			float uniformScale = Mathf.Min(verticalScale, horizontalScale);

			_canvasScaler.scaleFactor = uniformScale;
		}

		private void ResetScene(System.Action callback = null)
		{
			AdaptScaleCanvas();

			float objectXPos = _parentSubState.UiAnimationController.GetObjectPosition(_stadiumPanel).x;
			// Puts the panel at y -1, the same value ShowSceneObjects uses when hiding, so the
			// slide-in starts from the hidden position.
			_parentSubState.UiAnimationController.SetObjectViewportPos(_stadiumPanel, objectXPos, -1);

			_ticketPriceSlider.minValue = _parentSubState.UserGameDataController.FinanceStadiumData.MinTicketPrice;
			_ticketPriceSlider.maxValue = _parentSubState.UserGameDataController.FinanceStadiumData.MaxTicketPrice;
			// Min and max are set before the value, so the stored price is inside the new range
			// when it is assigned.
			_ticketPriceSlider.value = _parentSubState.UserGameDataController.FinanceStadiumData.TicketPrice;
			// This raw count is replaced by the estimate once StartScene calls
			// OnTicketValueChanged.
			_fans.text = System.Convert.ToString(_parentSubState.UserGameDataController.FinanceStadiumData.CurrentFansCount);

			if(callback != null)
			{
				callback();
			}
		}

		private void StartScene()
		{
			_previousTicketPrice = (int)_ticketPriceSlider.value;

			OnTicketValueChanged();
			ShowSceneObjects(true, () =>
				{
					// Input is unlocked only after the slide-in finishes.
					EnableInputLock(false);
				});

			if(!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Finance].IsTutorialPlayed)
			{
				object[] parameters = new object[] { ETutorialState.Finance, 3, _stadiumPanel, _ticketPrice.gameObject };
				_parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (type) =>
					{
						// After the tutorial popup, the tab callback, which is the root
						// behaviour's OnToggleClicked, is called with 3, the contracts tab.
						_parentSubState.SceneSwitcher(3);
					}, string.Empty, string.Empty, parameters);
			}

			AppRoot.LogScreen("Finance_stadium_screen");
		}

		private void ShowSceneObjects(bool show, System.Action callback = null)
		{
			float positionY = show ? 0 : -1;
			float objectXPos = _parentSubState.UiAnimationController.GetObjectPosition(_stadiumPanel).x;

			_parentSubState.UiAnimationController.MoveObject(_stadiumPanel, cAnimationTime, objectXPos, positionY, show, true, callback);
		}

		private void EndScene(System.Action callback = null)
		{
			ShowSceneObjects(false);
			// The slide-out and the price check start together, and the switch callback runs after
			// the save returns or at once if the price is unchanged.
			CheckTicketPrice(callback);
		}

		private void EnableInputLock(bool enable)
		{
			_fadingPanel.SetActive(enable);
			if(enable)
			{
				_fadingPanel.transform.SetAsLastSibling();
			}
			else
			{
				_fadingPanel.transform.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Ideal price is twice the league id, and the distance from it is taken as a percent of
		/// the slider range. Above the ideal, the percent rounds to 20 or 40, removing 20% or 30%
		/// of fans; at or below, it rounds to 20 or 60, adding 25% or 50%. For example, with id 3
		/// (ideal 6), range 2-20 and 1,000 fans: price 12 is 33.3%, which rounds to 40, giving 700
		/// fans; price 4 is 11.1%, which rounds to 20, giving 1,250 fans.
		/// </summary>
		private int GetFansCount(int sliderValue, int minSliderValue, int maxSliderValue)
		{
			float sliderMaxWidth = Mathf.Abs(maxSliderValue - minSliderValue);
			int idealValue = 2 * _parentSubState.UserGameDataController.CurrentTournamentInfo.TournamentInfo.LeagueInfo.Id;
			int difference = Mathf.Abs((int)(idealValue - sliderValue));
			float deltaPercent = difference / sliderMaxWidth * 100f;

			float fansCount = _parentSubState.UserGameDataController.FinanceStadiumData.CurrentFansCount;
			float onePercentFans = fansCount / 100f;

			if(sliderValue > idealValue)
			{
				int percentToDecrease = (int)GetRoundValue(deltaPercent, 20f, cFansIncreasePercentLimit);
				fansCount -= percentToDecrease == 20 ? (onePercentFans * 20f) : (onePercentFans * 30f);
			}
			else
			{
				int percentToDecrease = (int)GetRoundValue(deltaPercent, 20f, cFansDecreasePercentLimit);
				fansCount += percentToDecrease == 20 ? (onePercentFans * 25f) : (onePercentFans * 50f);
			}

			return (int)fansCount;
		}

		/// <summary>
		/// Returns the target nearest to value, with the earlier target winning ties; with no
		/// targets it returns value unchanged.
		/// </summary>
		private float GetRoundValue(float value, params float[] roundTo)
		{
			if(roundTo.Length == 0)
			{
				return value;
			}

			float roundedValue = roundTo[0];
			float minDifference = Mathf.Abs(value - roundTo[0]);
			for(int i = 0; i < roundTo.Length; ++i)
			{
				float difference = Mathf.Abs(value - roundTo[i]);
				if(difference < minDifference)
				{
					minDifference = difference;
					roundedValue = roundTo[i];
				}
			}
			return roundedValue;
		}
	}
}
