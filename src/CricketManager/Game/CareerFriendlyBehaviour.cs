/*
 * Shows a scrolling list of other players or friends that the user can invite to a friendly match.
 * It is built on a shared scrolling controller that reuses a fixed set of element buttons.
 * Entering the scene fetches friends if none are cached and then team logos; ResetScene lays out
 * the empty list and StartScene applies the starting filter. Switching filters or refreshing hides
 * the list, snapshots the current list into _elementsData, rebuilds the element components and
 * shows them again. Play taps send or cancel invites over the web socket, and a refused-invite
 * event clears every pending flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Cricket.Messaging;

namespace CricketManager.Game
{
	public class CareerFriendlyBehaviour : CricketSceneBehaviour
	{
		private const string cCancelInviteMessage						= "Friendly match invitation for \"{0}\" is canceled.";
		private const string cCancelInviteTitle							= "Invitation canceled!";
		private const string cSendInviteMessage							= "You have sent friendly match invite for \"{0}\"";
		private const string cSendInviteTitle							= "Invitation sent!";
		private const string cPlayerOfflineMessage						= "Player \"{0}\" is currently offline.";
		private const string cPlayerOfflineTitle						= "Player is offline!";

		/// <summary>
		/// Local y of the element root when the user is not in a match. While in a match it sits at
		/// 0 and the match lock panel is shown.
		/// </summary>
		private const float cUiElementVerticalPos						= 116f;
		private const float cAnimationDelay								= 0.05f;
		private const float cAnimationTime								= 0.1f;
		private const float cLongAnimationTime							= 0.3f;
		private const float cHorizontalCenter							= 0.5f;
		private const float cMoveTime									= 0.3f;
		private const float cUiOverlapModifier							= 1.05f;
		private const float cShadowCoefficient							= 0.4f;
		private const float cBottomOffscreenPositionY					= -0.2f;
		
		private const int cFriendsSectionIndex							= 1;
		/// <summary>
		/// Players are fetched four per page; friends come in one request of up to 500.
		/// </summary>
		private const int cPlayerListLimit								= 4;
		private const int cFriendsListLimit								= 500;

		[SerializeField] private Canvas _canvas;
		[SerializeField] private CanvasScaler _canvasScaler;
		[SerializeField] private GameObject _fadingPanel;
		[SerializeField] private GameObject _topImage;
		[SerializeField] private ExtendedToggle _playersToggle;
		[SerializeField] private GameObject _shadowImage;
		[SerializeField] private UiElemContainerCareerFriendly[] _elemButtons;
		[SerializeField] private GameObject _panel;
		[SerializeField] private Sprite _playSprite;
		[SerializeField] private Sprite _cancelSprite;
		[SerializeField] private Sprite _offlineSprite;
		[SerializeField] private GameObject _refreshButton;
		[SerializeField] private GameObject _matchLockPanel;
		[SerializeField] private Transform _uiElementRoot;
		[SerializeField] private ToggleTab _toggleTab;

		private IUiScrolling _uiScrollingController;
		private List<IUIScrollingElement> _elementUiComponents;

		private CareerFriendlyState _parentSubState;

		private float[] _elementsPosition;
		private float _startPosForElements;
		private float _elementButtonHeight;

		private Color[] _colors;
		private bool _isIdleAnimation;

		/// <summary>
		/// Snapshot of the filtered list, taken when the list is rebuilt or an invite is sent.
		/// Element text is drawn from it, not from the live lists.
		/// </summary>
		private CareerFriendlyItem[] _elementsData;
		private int _selectedPlayerId;
		
		private int _currentFilterIndex;

		/// <summary>
		/// Spacing between element slots: button height plus 5%, so a height of 0.1 gives 0.105.
		/// </summary>
		private float DragLimit																								{ get { return _elementButtonHeight * cUiOverlapModifier; } }

		/// <summary>
		/// Taps that end a drag are ignored. Otherwise the tapped object is replaced by its
		/// enclosing UiElementComponent, so the controller sees the element and not the child that
		/// was hit. Non-pointer events pass through unchanged.
		/// </summary>
		public void OnClick(BaseEventData data)																				{ var pointerEventData = data as PointerEventData; if (pointerEventData != null) { if (pointerEventData.dragging) { return; } var go = pointerEventData.rawPointerPress; data.selectedObject = go.GetComponentInParent<UiElementComponent>().gameObject; } _uiScrollingController.OnUiElementClicked(data); }
		public override void FinishScene(Action callback)																	{ EndScene(callback); }
		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();

			_parentSubState = GetParentState<CareerFriendlyState>();
			_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
		}

		public void OnDragEnded()																							{ _uiScrollingController.OnDragEnded(); }
		public void OnElementButtonDown()																					{ _uiScrollingController.OnUiElementDown(); }
		public void OnElementButtonUp()																						{ _uiScrollingController.OnUiElementUp(); }
		
		/// <summary>
		/// Only a toggle being switched on counts. The friends tab reloads friends from page 1
		/// behind the splash screen before switching; any other tab switches straight to the cached
		/// players list.
		/// </summary>
		public void OnFilterToggleClicked(bool isCorrect, int index)
		{
			if (!isCorrect)
			{
				return;
			}

			_currentFilterIndex = index;

			if (index == cFriendsSectionIndex)
			{
				//	загружаем друзей и сразу же переключаемся на них
				_parentSubState.SplashScreen.ShowSceneSplashScreen();

				_parentSubState.UserGameDataController.Team.FindTeams(1, cFriendsListLimit, ETeamsSearchType.Friends, EPlayerStatus.Online, true, () => { OnFriendListUpdated(); });
			}
			else
			{
				//	переключаемся на игроков, загрузка не нужна
				SwitchElementFilter();
			}
		}

		/// <summary>
		/// Dragging an empty list is ignored.
		/// </summary>
		public void OnDrag(BaseEventData data)
		{
			if (GetFilteredElements().Count > 0)
			{
				_uiScrollingController.OnDrag(data);
			}
		}

		public void ProcessShadow(bool show)
		{
			var shadowOpacityNewState = show ? cShadowCoefficient : 0;
			_parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show, false);
			_parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, shadowOpacityNewState);
		}

		/// <summary>
		/// index is the on-screen slot and contentIndex is the position in _elementsData. Slots are
		/// reused, so every field is overwritten on each call.
		/// </summary>
		public void OnSetUiElementText(int index, int contentIndex)
		{
			if (_elementsData.Length == 0)
			{
				return;
			}

			var uiElementButton = _elementUiComponents[index] as UiElementCareerFriendly;
			if (uiElementButton != null)
			{
				uiElementButton.IsOnline.isOn = _elementsData[contentIndex].IsOnline;
				uiElementButton.UserName.text = _elementsData[contentIndex].PlayerName;
				uiElementButton.TeamName.text = _elementsData[contentIndex].TeamName;

				_parentSubState.UserGameDataController.GetSprite(_elementsData[contentIndex].TeamLogoUrl, (downloadedUrl, sprite) => { uiElementButton.TeamImage.sprite = sprite; });
				_parentSubState.UserGameDataController.GetSprite(_elementsData[contentIndex].UserLogoUrl, (downloadedUrl, sprite) => { uiElementButton.UserLogoImage.sprite = sprite; });

				// The play icon shows cancel for a pending invite, play only when the player is
				// online and the user is not already in a match, and the offline icon otherwise.
				if (_elementsData[contentIndex].RequestSent)
				{
					uiElementButton.Play.GetComponent<Image>().sprite = _cancelSprite;
				}
				else
				{
					var isReady = _elementsData[contentIndex].IsOnline && !_parentSubState.UserGameDataController.UserInfo.IsInGame;

					uiElementButton.Play.GetComponent<Image>().sprite = isReady ? _playSprite : _offlineSprite;
				}
			}
		}

		/// <summary>
		/// Users in a match cannot invite. The player is taken from the live filtered list by
		/// contentIndex, then looked up again by user id in OnPlayButtonClicked.
		/// </summary>
		private void OnUiElementClicked(int index, int contentIndex)
		{
			if (_parentSubState.UserGameDataController.UserInfo.IsInGame)
			{
				return;
			}
			
			var selectedPlayer = GetFilteredElements()[contentIndex];

			_selectedPlayerId = selectedPlayer.UserId;
			OnPlayButtonClicked(_selectedPlayerId);
		}

		/// <summary>
		/// While maintenance is pending, invites are refused with a message. A second tap on a
		/// player with a pending invite cancels it; otherwise SendInviteToPlayer runs, and it hides
		/// the splash shown here.
		/// </summary>
		public void OnPlayButtonClicked(int playerId)
		{
			if (_parentSubState.UserGameDataController.Maintenance != null && _parentSubState.UserGameDataController.Maintenance.IsWaitingForMaintenance)
			{
				_parentSubState.AppTools.MessageBox("Sorry, but friendly matches are currently unavailable due to maintenance. Please, try again after maintenance is finished.", null, MessageTypeId.Ok);
				return;
			}
			
			var selectedPlayer = GetSelectedPlayerInfo(playerId);

			if (selectedPlayer.RequestSent)
			{
				_parentSubState.WebSocketConnection.ProcessMatchInvite(selectedPlayer.TeamId, EInviteStatus.Canceled);

				selectedPlayer.RequestSent = false;
				_parentSubState.AppTools.MessageBox(string.Format(cCancelInviteMessage, selectedPlayer.TeamName), cCancelInviteTitle, MessageTypeId.Ok);
				_uiScrollingController.SetUiElementText(false);
			}
			else
			{
				_parentSubState.SplashScreen.ShowSceneSplashScreen();

				SendInviteToPlayer(selectedPlayer);
			}
		}

		/// <summary>
		/// Input stays locked until ReassignUiElementsData shows the rebuilt list. Friends are
		/// reloaded in full, while players move to the next page of four on each refresh.
		/// </summary>
		public void OnRefreshButtonClicked()
		{
			EnableInputLock(true);

			_parentSubState.SplashScreen.ShowSceneSplashScreen();

			if (_currentFilterIndex == cFriendsSectionIndex)
			{
				//	обновили список друзей и обновляем ui
				_parentSubState.UserGameDataController.Team.FindTeams(1, cFriendsListLimit, ETeamsSearchType.Friends, EPlayerStatus.Online, true, () => { OnFriendListUpdated(); });
			}
			else
			{
				//	обновили список юзеров и обновляем ui
				_parentSubState.UserGameDataController.Team.FindTeams(_parentSubState.IncrementTeamListPageIndex(), cPlayerListLimit, ETeamsSearchType.Friends, EPlayerStatus.Online, false,	() =>
				{
					SwitchElementFilter();
					_parentSubState.SplashScreen.HideSceneSplashScreen();
				});
			}
		}

		/// <summary>
		/// Drops and hides the logo sprites of every built element, then empties the controller's
		/// image cache. Nothing happens before the elements have been built.
		/// </summary>
		public void UnloadAssets()
		{
			if (_elementUiComponents == null)
			{
				return;
			}

			for (var i = 0; i < _elementUiComponents.Count; i++)
			{
				var uiElementButton = _elementUiComponents[i] as UiElementCareerFriendly;
				if (uiElementButton != null)
				{
					uiElementButton.TeamImage.sprite = null;
					uiElementButton.UserLogoImage.sprite = null;

					uiElementButton.TeamImage.enabled = false;
					uiElementButton.UserLogoImage.enabled = false;
				}
			}

			_parentSubState.UserGameDataController.ClearCachedImages();
		}

		/// <summary>
		/// Runs on entering the scene. If friends were never fetched, a first page of friends of
		/// any status is fetched before the logos; either way, OnTeamLogosDownloaded continues once
		/// the logos are ready.
		/// </summary>
		protected override void ResetSceneState()
		{
			base.ResetSceneState();

			_toggleTab.SubscribeOnToggleClick(OnFilterToggleClicked);

			_matchLockPanel.SetActive(_parentSubState.UserGameDataController.UserInfo.IsInGame);
			
			var elementPosition = _uiElementRoot.localPosition;
			elementPosition.y = _parentSubState.UserGameDataController.UserInfo.IsInGame ? 0 : cUiElementVerticalPos;
			_uiElementRoot.localPosition = elementPosition;

			_parentSubState.SplashScreen.ShowSceneSplashScreen();

			if (_parentSubState.UserGameDataController.CareerFriendlyFriends == null)
			{
				_parentSubState.UserGameDataController.Team.FindTeams(_parentSubState.IncrementTeamListPageIndex(), _parentSubState.PlayerLimitPerPage(), ETeamsSearchType.Friends, EPlayerStatus.Any, false, () =>
				{
					_parentSubState.DownloadTeamLogos(() => { OnTeamLogosDownloaded(); });
				});
			}
			else
			{
				//	если друзья уже были загружены до этого, то нужно пропустить загрузку для них
				_parentSubState.DownloadTeamLogos(() => { OnTeamLogosDownloaded(); });
			}
		}

		/// <summary>
		/// Locks input whenever the scrolling controller is neither idle nor showing opened
		/// content, and changes the panel only when that state flips.
		/// </summary>
		protected void Update()
		{
			var isIdleState = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle
				|| _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.OpenedElementContent;

			if (_isIdleAnimation != isIdleState)
			{
				_isIdleAnimation = isIdleState;
				EnableInputLock(!_isIdleAnimation);
			}
		}

		private void OnFriendListUpdated()
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen();
			
			SwitchElementFilter();
		}

		/// <summary>
		/// The refused-invite subscription is added here and removed in EndScene.
		/// </summary>
		private void OnTeamLogosDownloaded()
		{
			ResetScene(StartScene);

			_parentSubState.WebSocketConnection.SubscribeProcessor(_parentSubState.WebSocketConnection[EWebSocketEventType.Pub], "match_friendly_invite_refused", OnRefusedInviteCallback);
		}

		/// <summary>
		/// Any refusal clears the pending flag on every player and friend, whichever invite it
		/// concerns, and redraws the buttons. The friends list is checked for null because it may
		/// never have been fetched.
		/// </summary>
		private void OnRefusedInviteCallback(JSONNode dataNode)
		{
			foreach (var item in _parentSubState.UserGameDataController.CareerFriendlyPlayers)
			{
				item.RequestSent = false;
			}

			if (_parentSubState.UserGameDataController.CareerFriendlyFriends != null)
			{
				foreach (var item in _parentSubState.UserGameDataController.CareerFriendlyFriends)
				{
					item.RequestSent = false;
				}
			}

			_uiScrollingController.SetUiElementText(false);
		}

		/// <summary>
		/// Linear search of the current filter's list by user id; returns null when the id is
		/// absent.
		/// </summary>
		private CareerFriendlyItem GetSelectedPlayerInfo(int userId)
		{
			var filteredList = GetFilteredElements();

			foreach (var player in filteredList)
			{
				if (player.UserId == userId)
				{
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// Wires this behaviour's callbacks into the scrolling controller, using white and black
		/// for both colour sets; the last flag is true only on the friends tab. contentCount tells
		/// the controller how many data items it scrolls over.
		/// </summary>
		private void InitializeBehaviourData(int contentCount)
		{
			_colors = new[] { Color.white, Color.black };

			var eventProcessors = new EventProcessors
			{
				OnSetUiElementText = OnSetUiElementText,
				ProcessShadow = ProcessShadow,
				OnUiElementClicked = OnUiElementClicked,
			};

			var animationData = new InitAnimationData(cLongAnimationTime, cMoveTime, cAnimationDelay, cLongAnimationTime, cUiOverlapModifier);
			var colorData = new InitColorData(_colors, _colors);
			var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundsController, ScaledScreenSize);
			var uiElementData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);
			_uiScrollingController.InitUiScrollingController(animationData, uiElementData, scrollingData, colorData, eventProcessors, false, false, true, false, _currentFilterIndex == cFriendsSectionIndex);
		}

		/// <summary>
		/// Wraps the first buttons as element components, each moved to first sibling. With 2 items
		/// and 6 buttons it builds 3; with 10 items it builds all 6.
		/// </summary>
		private void FillElementData()
		{
			_elementUiComponents = new List<IUIScrollingElement>();

			var limit = GetFilteredElements().Count >= _elemButtons.Length ? _elemButtons.Length : GetFilteredElements().Count + 1;

			for (var i = 0; i < limit; i++)
			{
				var uiComponent = new UiElementCareerFriendly(_elemButtons[i]);
				uiComponent.UiGameObject.transform.SetAsFirstSibling();
				_elementUiComponents.Add(uiComponent);
			}
		}

		/// <summary>
		/// Index 1 is friends and anything else is players. A list not yet fetched comes back as a
		/// new empty list, so callers never see null.
		/// </summary>
		private List<CareerFriendlyItem> GetFilteredElements()
		{
			switch (_currentFilterIndex)
			{
				case cFriendsSectionIndex:
					return _parentSubState.UserGameDataController.CareerFriendlyFriends ?? new List<CareerFriendlyItem>(); 

				default:
					return _parentSubState.UserGameDataController.CareerFriendlyPlayers ?? new List<CareerFriendlyItem>(); 
			}
		}

		/// <summary>
		/// Locks input, slides the refresh button off the bottom and hides the elements, closing
		/// opened content first if needed. ReassignUiElementsData then rebuilds the list.
		/// </summary>
		private void SwitchElementFilter()
		{
			EnableInputLock(true);

			//	двигаем вниз кнопку, если она сейчас активна
			_parentSubState.UiAnimationControllerV2.MoveObject(_refreshButton,
				cAnimationTime,
				_parentSubState.UiAnimationControllerV2.GetObjectPosition(_refreshButton).x,
				cBottomOffscreenPositionY,
				null);

			Action callback = () => _uiScrollingController.ShowUiElements(false, true, true, true, () => { StartCoroutine(ReassignUiElementsData()); });

			if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.OpenedElementContent)
			{
				_uiScrollingController.CloseUiElementContent(callback);
			}
			else
			{
				callback();
			}
		}

		private IEnumerator ReassignUiElementsData()
		{
			// Waits cAnimationTime, 0.1 s, before restoring button scales and rebuilding.
			yield return new WaitForSeconds(cAnimationTime);

			foreach (var element in _elemButtons)
			{
				element.ElementGo.transform.localScale = Vector3.one;
			}

			var itemPos = _uiElementRoot.localPosition;
			itemPos.y = _parentSubState.UserGameDataController.UserInfo.IsInGame ? 0 : cUiElementVerticalPos;
			_uiElementRoot.localPosition = itemPos;
			
			// The snapshot is taken before the components are built, because both the element
			// count and the text come from it.
			_elementsData = GetFilteredElements().ToArray();

			FillElementData();
			InitializeBehaviourData(_elementsData.Length);

			_uiScrollingController.SetUiElementText(false);
			// Elements are faded to zero and then animated in. Input unlocks only when that show
			// animation calls back.
			_uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true));
			_uiScrollingController.ShowUiElements(true, true, false, true, () => { EnableInputLock(false); });

			if (!_parentSubState.UserGameDataController.UserInfo.IsInGame)
			{
				var x = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_refreshButton).x;
				_parentSubState.UiAnimationControllerBase.MoveObject(_refreshButton, cAnimationTime, x, 0, null);
			}

			if (_parentSubState.SplashScreen.IsSceneSplashScreenActive)
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
			}
			
			_matchLockPanel.SetActive(_parentSubState.UserGameDataController.UserInfo.IsInGame);
		}

		/// <summary>
		/// Lays out the scene before content arrives. The filter toggle is set from
		/// StartWithFriends, and the data is emptied so the controller starts with zero items.
		/// </summary>
		private void ResetScene(Action callback = null)
		{
			//	выставляем начальный фильтр
			_currentFilterIndex = _parentSubState.StartWithFriends ? cFriendsSectionIndex : 0;
			_toggleTab.SetToggleIndex(_currentFilterIndex);
			
			_elementsData = new CareerFriendlyItem[0];

			foreach (var element in _elemButtons)
			{
				element.ElementGo.transform.localScale = Vector3.one;
			}

			// The top image starts one of its heights above 1, out of view; ShowSceneObjects later
			// moves it to 1.
			var topImagePosY = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;

			_elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
			var topImageHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
			var playersToggleHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_playersToggle.gameObject).y;

			// Elements start below the top image and the toggle, spaced with 5% overlap. Heights
			// of 0.15 and 0.05 give 1 - 0.2 * 1.05 = 0.79.
			_startPosForElements = 1f - (topImageHeight + playersToggleHeight) * cUiOverlapModifier;

			FillElementData();
			_elementsPosition = new float[_elemButtons.Length];

			for (var i = 0; i < _elementsPosition.Length; i++)
			{
				_elementsPosition[i] = _startPosForElements - i * DragLimit;
			}

			InitializeBehaviourData(_elementsData.Length);

			_uiScrollingController.SetObjectPosition(_topImage.transform, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, topImagePosY);

			for (var i = 0; i < _elemButtons.Length; i++)
			{
				// Positions are relative to the first slot, so slot i sits at -i * DragLimit. With
				// a DragLimit of 0.105, slot 2 is at -0.21.
				var newElementPosY = _elementsPosition[i] - _startPosForElements;
				_uiScrollingController.SetObjectPosition(_elemButtons[i].ElementGo.transform, cHorizontalCenter, newElementPosY);
			}

			//	обновляем кнопку проигрывания для всех элементов
			_uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true));

			_uiScrollingController.SetUiElementText(false);

			// The refresh button waits below the screen until StartScene or ReassignUiElementsData
			// moves it up.
			_parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_refreshButton, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_refreshButton).x, cBottomOffscreenPositionY);

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Sets the controller to idle, brings in the top image and re-applies the current filter,
		/// which loads or switches the list. The refresh button appears only for users not in a
		/// match.
		/// </summary>
		private void StartScene()
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;

			ShowSceneObjects(true);
			
			//	установим фильтр и послеменно скроем, а потом и покажем контент
			OnFilterToggleClicked(true, _currentFilterIndex);

			if (!_parentSubState.UserGameDataController.UserInfo.IsInGame)
			{
				var x = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_refreshButton).x;
				_parentSubState.UiAnimationControllerBase.MoveObject(_refreshButton, cAnimationTime, x, 0, null);
			}

			AppRoot.LogScreen("Career_friendly_players");
		}

		private void StartSceneActions()
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
		}

		private void ShowSceneObjects(bool show)
		{
			if (show)
			{
				_parentSubState.UiAnimationControllerBase.MoveObject(_topImage, cAnimationTime, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, 1);
			}
			else
			{
				_parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_topImage, cAnimationTime, UiAnimationController.EMoveDirection.Up);
			}
		}

		/// <summary>
		/// Runs when the scene finishes. It unsubscribes from refused invites, marks the controller
		/// as ending and hands the callback to the hide animation while the top image and refresh
		/// button leave the screen.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			_matchLockPanel.SetActive(false);

			_parentSubState.WebSocketConnection.UnsubscribeProcessor(_parentSubState.WebSocketConnection[EWebSocketEventType.Pub], "match_friendly_invite_refused");

			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Ending;
			_uiScrollingController.ShowUiElements(false, true, true, true, callback);

			ShowSceneObjects(false);

			_parentSubState.UiAnimationControllerBase.MoveObject(_refreshButton, cAnimationTime, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_refreshButton).x, cBottomOffscreenPositionY);
		}

		/// <summary>
		/// When enabled, the fading panel moves to last sibling so it draws over the other
		/// children. When released, it goes back to first sibling.
		/// </summary>
		private void EnableInputLock(bool enable)
		{
			_fadingPanel.SetActive(enable);

			if (enable)
			{
				_fadingPanel.transform.SetAsLastSibling();
			}
			else
			{
				_fadingPanel.transform.SetAsFirstSibling();
			}
		}

		/// <summary>
		/// Refreshes the snapshot first so the redraw shows the new pending flag. An online player
		/// gets the invite: the user is recorded as match host with that player's team as rival,
		/// and closing the popup with Yes or No plays the disappear sound. An offline player only
		/// gets a message.
		/// </summary>
		private void SendInviteToPlayer(CareerFriendlyItem player)
		{
			_elementsData = GetFilteredElements().ToArray();

			_parentSubState.SplashScreen.HideSceneSplashScreen();

			if (player.IsOnline)
			{
				_parentSubState.WebSocketConnection.SendMatchInvite(player.TeamId);

				player.RequestSent = true;

				_parentSubState.UserGameDataController.Match.IsMatchHost = true;
				_parentSubState.UserGameDataController.Match.RivalTeamId = player.TeamId;

				_uiScrollingController.SetUiElementText(false);

				_parentSubState.AppTools.MessageBox(string.Format(cSendInviteMessage, player.TeamName), cSendInviteTitle, MessageTypeId.Ok, OnInviteWindowButtonClick);
				_parentSubState.SoundsController.PlayWindowAppearSound();
			}
			else
			{
				_parentSubState.AppTools.MessageBox(string.Format(cPlayerOfflineMessage, player.PlayerName), cPlayerOfflineTitle, MessageTypeId.Ok);
				_uiScrollingController.SetUiElementText(false);
			}
		}

		private void OnInviteWindowButtonClick(PopupButtonId popupButtonId)
		{
			switch (popupButtonId)
			{
				case PopupButtonId.Yes:
				case PopupButtonId.No:
					_parentSubState.SoundsController.PlayWindowDisappearSound();
					break;
			}
		}
	}
}
