/*
 * Runs a scrolling list of friendly-match opponents with two tabs: the user's friends and club
 * teams. A tab click fetches data if needed, then OnFriendListUpdated hides the splash and
 * SwitchElementFilter animates the old list out. ReassignUiElementsData then snapshots the data
 * into _elementsData, rebuilds the element wrappers and re-initialises the scrolling controller.
 * The controller calls back into OnSetUiElementText to fill each visible row and
 * OnUiElementClicked when a row is tapped, which leads to OnPlayButtonClicked sending or
 * cancelling an invite. Initialize must run before anything else, because it sets _parentSubState
 * and the controller that almost every member uses, and StartPanel and EndPanel add and remove the
 * WebSocket handlers that keep online and invite flags current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using SimpleJSON;
using Cricket.Messaging;

namespace CricketManager.Game
{
	/// <summary>
	/// <c>QuickMatchPanel</c> represents the view responsible for interaction with quick friendly match UI
	/// </summary>
	public class QuickMatchPanel : UnityMonoBehaviour
	{
		/// <summary>
		/// Each message template is filled with string.Format, where {0} is the team or player
		/// name.
		/// </summary>
		private const string cCancelInviteMessage = "Friendly match invitation for \"{0}\" is canceled.";
		private const string cCancelInviteTitle = "Invitation canceled!";
		private const string cSendInviteMessage = "You have sent friendly match invite for \"{0}\"";
		private const string cSendInviteTitle = "Invitation sent!";
		private const string cPlayerOfflineMessage = "Player \"{0}\" is currently offline.";
		private const string cPlayerOfflineTitle = "Player is offline!";
		private const float cUiElementVerticalPos = 116f;

		/// <summary>
		/// Times are written as milliseconds divided by 1000, so they are seconds: 0.05, 0.1 and
		/// 0.3.
		/// </summary>
		private const float cAnimationDelay = 50f / 1000f;
		private const float cAnimationTime = 100f / 1000f;
		private const float cLongAnimationTime = 300f / 1000f;

		private const float cHorizontalCenter = 0.5f;
		private const float cMoveTime = 300f / 1000f;

		private const float cShadowCoefficient = 0.4f;

		private const float cBottomOffscreenPositionY = -200f / 1000f;
		private const int cFriendsSectionIndex = 0;
		private const int cPlayerListLimit = 4;
		private const int cFriendsListLimit = 500;

		/// <summary>
		/// _uiScrollingController represents the root view for the quick match UI animations and interactions.
		/// </summary>
		private IUiScrolling _uiScrollingController;

		/// <summary>
		/// _canvas represents Unity canvas component, which parents all UI elements
		/// </summary>
		[SerializeField]
		private Canvas _canvas;

		/// <summary>
		/// _canvasScaler represents Unity canvas scaler component
		/// </summary>
		[SerializeField]
		private CanvasScaler _canvasScaler;

		/// <summary>
		/// _fadingPanel represents game object, which is used as input lock during the animations
		/// </summary>
		[SerializeField]
		private GameObject _fadingPanel;

		/// <summary>
		/// _elemButtons represents the array of buttons of specified type
		/// </summary>
		[SerializeField]
		private QuickMatchUIElement[] _elemButtons;

		/// <summary>
		/// _panel represents game object, which is parent of the <see cref="_elemButtons"/>
		/// </summary>
		[SerializeField]
		private GameObject _panel;

		[SerializeField]
		private GameObject _inviteButton;

		/// <summary>
		/// _topButtonsPosition represents the <c>Transform</c> component of the gameobject, which is parent of the
		/// top buttons in UI. It is used as start position for UI elements.
		/// </summary>
		[SerializeField]
		private GameObject _topButtonsPosition; //top searched buttons position

		/// <summary>
		/// _toggleTab represents the toggle controller between friends/clubs categories
		/// </summary>
		[SerializeField]
		private ToggleTab _toggleTab;

		private List<IUIScrollingElement> _elementUiComponents;

		private GameMenuUIState _parentSubState;
		private List<CareerFriendlyItem> _friends = new List<CareerFriendlyItem> ();
		private Dictionary<object, CareerFriendlyItem> _shownItems = new Dictionary<object, CareerFriendlyItem> ();

		private float _startPosForElements;
		private float _elementButtonHeight;
		private Color[] _colors;
		private bool _isIdleAnimation;

		private CareerFriendlyItem[] _elementsData;
		private int _selectedPlayerId;
		private int _currentFilterIndex;

		private float[] _elementsPosition;

		private bool _subscribed;

		#region Button Handlers

		public void OnInviteButtonClicked ()
		{
			_parentSubState.SceneView.OnFriendsButtonClicked ();
		}

		public void OnClick (BaseEventData data)
		{
			// A pointer release at the end of a drag is not treated as a click. For a real tap,
			// the selected object is replaced by the UiElementComponent parent of the pressed
			// object, so the controller receives the row itself rather than a child graphic.
			var pd = data as PointerEventData;
			if (pd != null) {
				if (pd.dragging)
					return;
				data.selectedObject = pd.rawPointerPress.GetComponentInParent<UiElementComponent> ().gameObject;
			}

			_uiScrollingController.OnUiElementClicked (data);
		}

		/// <summary>
		/// Initialize the quick match panel with parent state
		/// </summary>
		/// <param name="parentSubState"><see cref="GameMenuUIState"/></param>
		public void Initialize (GameMenuUIState parentSubState)
		{
			_parentSubState = parentSubState;
			// The controller is created only on the first call, so calling Initialize again reuses
			// it.
			if (_uiScrollingController == null) {
				_uiScrollingController = GameControllerRoot.InitializeUiScrollingController (gameObject);
			}

			_toggleTab.SubscribeOnToggleClick (OnFilterToggleClicked);

			// AdaptCanvas must run before ResetScene, because ResetScene calls
			// InitializeBehaviourData, which reads ScaledScreenSize.
			AdaptCanvas ();

			ResetScene ();
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
		}

		public void ShowPanelElements ()
		{
			ResetScene ();
		}

		public void OnDragEnded ()
		{
			_uiScrollingController.OnDragEnded ();
		}

		public void OnElementButtonDown ()
		{
			_uiScrollingController.OnUiElementDown ();
		}

		public void OnElementButtonUp ()
		{
			_uiScrollingController.OnUiElementUp ();
		}

		public void OnFilterToggleClicked (bool isCorrect, int index)
		{
			_currentFilterIndex = index;
			// Index 0 is the friends tab, and every other index is treated as the clubs tab.
			if (index == cFriendsSectionIndex) { //Friends tab
				//Refresh the friends list
				if (_friends.Count == 0) {
					_parentSubState.SplashScreen.ShowSceneSplashScreen (string.Empty);
					// Both the success and error callbacks rebuild the list and hide the splash
					// through OnFriendListUpdated. The invite button is shown only when the user
					// has no friends to list.
					_parentSubState.UserGameDataController.UpdateFriendsList (delegate(ServerApiData.GetFriendsList list) {
						_friends.Clear ();
						foreach (var item in list.Friends) {
							_friends.Add(new CareerFriendlyItem(string.Empty, item.UserInfo.BaseInfo.DisplayName, item.IsOnline, item.UserInfo.TeamInfo.TeamId, item.Id, string.Empty, item.UserInfo.TeamInfo.UserInfo.LogoUrl, false, new TeamInfo()));
						}
						OnFriendListUpdated();
						_inviteButton.SetActive(_friends.Count == 0);
					}, delegate(RequestErrorData data) {
						_inviteButton.SetActive(_friends.Count == 0);
						OnFriendListUpdated();
					});
				}
				else {
					OnFriendListUpdated();
				}
			}
			else { //Clubs tab
				_inviteButton.SetActive(false);
				_parentSubState.SplashScreen.ShowSceneSplashScreen (string.Empty);
				// The result callback rebuilds the list the same way the friends fetch does. The
				// invite button stays hidden on this tab.
				_parentSubState.UserGameDataController.Team.FindTeams (1, 100, ETeamsSearchType.Rankings, EPlayerStatus.Online, false, OnFriendListUpdated);
			}
		}

		public void OnDrag(BaseEventData data)
		{
			if (GetFilteredElements ().Count > 0) {
				_uiScrollingController.OnDrag (data);
			}
		}

		#endregion


		public void OnSetUiElementText (int index, int contentIndex)
		{
			// The controller can call this method before any data is assigned, since ResetScene
			// initialises it with an empty array.
			if (_elementsData.Length == 0) {
				return;
			}	
			UiElementQuickMatch element = _elementUiComponents [index] as UiElementQuickMatch;
			if (element != null) {
				UiElementQuickMatch localElement = element;
				CareerFriendlyItem item = _elementsData[contentIndex];
				// The element-to-item map lets the asynchronous sprite callback confirm that a
				// recycled element still shows the same item before it applies the avatar. Without
				// the check, a slow download could put one player's logo on another player's row.
				_shownItems[localElement.UIObject] = item;
				// It is first drawn with no sprite, which shows the waiting placeholder. The
				// waiting state is shown only while an invite is pending and the user is not
				// already in a game.
				localElement.UIObject.SetData (null, item.PlayerName, item.IsOnline, item.RequestSent && !_parentSubState.UserGameDataController.UserInfo.IsInGame);
				_parentSubState.UserGameDataController.GetSprite (item.UserLogoUrl, delegate(string downloadedUrl, Sprite sprite) {
					CareerFriendlyItem shown;
					if (!_shownItems.TryGetValue (localElement.UIObject, out shown) || shown != item) {
						return;
					}
					localElement.UIObject.SetData (sprite, item.PlayerName, item.IsOnline, item.RequestSent && !_parentSubState.UserGameDataController.UserInfo.IsInGame);
				});
			}
		}

		private void OnUiElementClicked (int index, int contentIndex)
		{
			if (_parentSubState.UserGameDataController.UserInfo.IsInGame) {
				return;
			}
			// This relies on GetFilteredElements returning the same order as the _elementsData
			// snapshot that OnSetUiElementText used to draw the row at contentIndex.
			var elementsData = GetFilteredElements();
			CareerFriendlyItem data = elementsData [contentIndex];
			_selectedPlayerId = data.UserId;;
			OnPlayButtonClicked (_selectedPlayerId);
		}

		public void OnPlayButtonClicked (int playerId)
		{
			var maintenanceData = _parentSubState.UserGameDataController.Maintenance;
			// During pending maintenance, no invite is sent or cancelled.
			if (maintenanceData != null && maintenanceData.IsWaitingForMaintenance) {
				_parentSubState.AppTools.MessageBox("Sorry, but friendly matches are currently unavailable due to maintenance. Please, try again after maintenance is finished.", null, MessageTypeId.Message);
				return;
			}
			var player = GetSelectedPlayerInfo (playerId);
			// A second tap on a player with a pending invite cancels it by sending a Refused
			// status for that team. It then clears the flag locally and redraws the rows so the
			// invite button comes back.
			if (player.RequestSent) {
				_parentSubState.WebSocketConnection.ProcessMatchInvite (player.TeamId, EInviteStatus.Refused);
				player.RequestSent = false;
				_parentSubState.AppTools.MessageBox (string.Format (cCancelInviteMessage, player.TeamName), cCancelInviteTitle);
				_uiScrollingController.SetUiElementText (false);
			}
			else {
				// The splash shown here is hidden again inside SendInviteToPlayer.
				_parentSubState.SplashScreen.ShowSceneSplashScreen (string.Empty);
				SendInviteToPlayer (player);
			}
		}

		public void UnloadAssets ()
		{
			// Nothing needs clearing when no wrappers have been built yet. Otherwise, images are
			// cleared only on wrappers of type UiElementCareerFriendly, and then the controller's
			// image cache is cleared.
			if (_elementUiComponents == null) {
				return;
			}
			for (int i = 0; i < _elementUiComponents.Count; i++) {
				UiElementCareerFriendly element = _elementUiComponents [i] as UiElementCareerFriendly;
				if (element != null) {
					element.TeamImage.sprite = null;
                    element.UserLogoImage.sprite = null;
					element.TeamImage.enabled = false;
                    element.UserLogoImage.enabled = false;
				}
			}

			_parentSubState.UserGameDataController.ClearCachedImages ();
		}


		protected void ResetSceneState ()
		{
			_toggleTab.SubscribeOnToggleClick (OnFilterToggleClicked);
			
			_parentSubState.SplashScreen.ShowSceneSplashScreen (string.Empty);
		}

		protected void Update ()
		{
		}

		/// <summary>
		/// This is the common end point for every data fetch: the splash is hidden, and the list is
		/// then swapped with animation.
		/// </summary>
		private void OnFriendListUpdated ()
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen ();
			SwitchElementFilter ();
		}

		private void OnTeamLogosDownloaded ()
		{
			ResetScene (StartPanel);
		}

		//////////////////////////////////////////////////////////


		#region Canvas

		private void AdaptCanvas ()
		{
			// The reference resolution is 2048x1536, scaled by the smaller axis ratio. For
			// example, a 2560x1080 screen gives a height ratio of about 0.703 and a width ratio of
			// 1.25. With 0.703, the scaled size is about 3641x1536.
			Canvas canvas = gameObject.GetComponentInParent<Canvas> ();
			float heightScale = Screen.height / 1536f;
			float widthScale = Screen.width / 2048f;
			float scale = Mathf.Min (heightScale, widthScale);
			ScaledScreenSize = canvas.pixelRect.size / scale;
		}

		#endregion

		#region WebSockets

		private void OnRefusedInviteCallback (JSONNode dataNode)
		{
			// A refusal clears the pending flag on every listed team and friend, not just the one
			// that refused.
			foreach (CareerFriendlyItem item in _parentSubState.UserGameDataController.CareerFriendlyPlayers) {
				item.RequestSent = false;
			}
			foreach (CareerFriendlyItem item in _friends) {
				item.RequestSent = false;
			}
			_uiScrollingController.SetUiElementText (false);
		}

		#endregion

		/// <summary>
		/// The player is looked up in the current tab's list by UserId, and null is returned when
		/// no entry matches.
		/// </summary>
		private CareerFriendlyItem GetSelectedPlayerInfo (int userId)
		{
			var elementsData = GetFilteredElements();
			foreach (CareerFriendlyItem item in elementsData) {
				if (item.UserId == userId) {
					return item;
				}
			}
			return null;
		}

		private void InitializeBehaviourData (int contentCount)
		{
			Color[] elementColors = new[] {Color.white, Color.black};
			_colors = elementColors;

			// These callbacks are how the scrolling controller asks this panel to fill a row and
			// to handle a tap on a row.
			EventProcessors processors = new EventProcessors
			{
				OnSetUiElementText = OnSetUiElementText,
				OnUiElementClicked = OnUiElementClicked
			};

			InitAnimationData initAnimationData = new InitAnimationData (cLongAnimationTime, cLongAnimationTime, cAnimationDelay, cMoveTime, 1f);
			InitColorData initColorData = new InitColorData (_colors, _colors);
			InitScrollingData initScrollingData = new InitScrollingData (_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
			InitUiElementData initUiElementData = new InitUiElementData (_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);
			_uiScrollingController.InitUiScrollingController (initAnimationData, initUiElementData, initScrollingData, initColorData, processors, false, false, true, false, false, false, true);
		}

		private void FillElementData ()
		{
			_elementUiComponents = new List<IUIScrollingElement> ();

			// The number of wrappers is capped by the number of buttons. For example, with 6
			// buttons and 8 items there are 6 wrappers, but with 6 buttons and 2 items there are 3
			// wrappers.
			int iterationValue = GetFilteredElements ().Count >= _elemButtons.Length ? _elemButtons.Length : GetFilteredElements ().Count + 1;

			for (int i = 0; i < iterationValue; i++) {
				UiElementQuickMatch uiElement = new UiElementQuickMatch (_elemButtons [i]);
				// Each new wrapper's button is moved to the front of the sibling order, so later
				// buttons end up earlier in the hierarchy.
				uiElement.UiGameObject.transform.SetAsFirstSibling ();
				_elementUiComponents.Add (uiElement);
			}
		}


		/// <summary>
		/// Returns the players list for the current filter index: friends, or online teams followed by bot teams
		/// </summary>
		/// <returns>The filtered data.</returns>
		private List<CareerFriendlyItem> GetFilteredElements ()
		{
			switch (_currentFilterIndex) {
			case cFriendsSectionIndex:
				// The friends tab returns the live _friends list, so changes to its items, such as
				// RequestSent or IsOnline, are seen by any caller holding it.
				return _friends != null? _friends : new List<CareerFriendlyItem>();
			default:
				// The clubs tab builds a new list on every call. Non-bot teams come first, then
				// bot teams, and each group is sorted by PlayerName with string.CompareTo.
				List<CareerFriendlyItem> data = new List<CareerFriendlyItem>();
				if (_parentSubState.UserGameDataController.CareerFriendlyPlayers != null) {
					List<CareerFriendlyItem> onlineTeams = new List<CareerFriendlyItem>();
					List<CareerFriendlyItem> botTeams = new List<CareerFriendlyItem>();
					foreach (CareerFriendlyItem item in _parentSubState.UserGameDataController.CareerFriendlyPlayers) {
						if (item.Team.IsBot) {
							botTeams.Add(item);
						}
						else {
							onlineTeams.Add(item);
						}
					}
					Comparison<CareerFriendlyItem> comparer = delegate (CareerFriendlyItem item, CareerFriendlyItem friendlyItem) { return item.PlayerName.CompareTo(friendlyItem.PlayerName); };
					onlineTeams.Sort(comparer);
					botTeams.Sort(comparer);
					data.AddRange (onlineTeams);
					data.AddRange (botTeams);
				}
				return data;
			}
		}

		private void SwitchElementFilter ()
		{
			// Input stays locked from here until the new list finishes its show animation in
			// ReassignUiElementsData.
			EnableInputLock (true);
			Action hideContentCallback = delegate
			{
				_uiScrollingController.ShowUiElements (false, true, true, true, delegate
				{
					StartCoroutine (ReassignUiElementsData ());
				});
			};

			// Opened content is closed first, so that the hide animation starts from the plain
			// list state.
			if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Opened)
			{
				_uiScrollingController.CloseUiElementContent (hideContentCallback);
			}
			else
			{
				hideContentCallback.Invoke ();
			}

		}

		private IEnumerator ReassignUiElementsData ()
		{
			// The wait lets the hide animation settle before the buttons' scale is reset and the
			// rows are rebuilt.
			yield return new WaitForSeconds (cAnimationTime);
			foreach (QuickMatchUIElement button in _elemButtons) {
				button.transform.localScale = Vector3.one;
			}
			// This snapshot is what OnSetUiElementText reads, and it stays fixed until the next
			// rebuild or invite.
			_elementsData = GetFilteredElements ().ToArray ();
			FillElementData ();
			InitializeBehaviourData (_elementsData.Length);
			_uiScrollingController.SetUiElementText (false);
			// The rows are made fully transparent first, so that the show animation fades them in
			// from zero.
			_uiScrollingController.FadeUiElementGroup (0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups (true, true, false));
			_uiScrollingController.ShowUiElements (true, true, false, true, delegate {
				EnableInputLock(false);
			});

			// The splash is hidden here as well, in case it was shown again while the animation
			// ran.
			if (_parentSubState.SplashScreen.IsSceneSplashScreenActive) {
				_parentSubState.SplashScreen.HideSceneSplashScreen();
			}
		}

		/// <summary>
		/// Sets the UI elements to start position
		/// </summary>
		private void ResetScene (Action callback = null)
		{
			// A reset always goes back to the friends tab and starts with no data, so the
			// controller is initialised with a content count of zero.
			_currentFilterIndex = cFriendsSectionIndex;
			_toggleTab.SetToggleIndex (_currentFilterIndex);

			_elementsData = new CareerFriendlyItem[0];
			foreach (QuickMatchUIElement button in _elemButtons) {
				button.transform.localScale = Vector3.one;
			}
			// The height of the first button sets the row spacing, and the top-buttons anchor sets
			// the start position.
			_elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize (_elemButtons [0].gameObject).y;
			_startPosForElements = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topButtonsPosition).y;
			
			FillElementData ();
			_elementsPosition = new float[_elemButtons.Length];
			for (int i = 0; i < _elementsPosition.Length; i++) {
				// Rows are spaced one button height apart. For example, with a height of 116 and a
				// start of 500, the rows sit at 500, 384 and 268.
				_elementsPosition [i] = _startPosForElements - i * DragLimit;
			}
			InitializeBehaviourData (_elementsData.Length);
			
			for (int i = 0; i < _elemButtons.Length; i++) {
				// Positions are applied relative to the start, so button i ends up at -i times the
				// button height, centred horizontally.
				float y = _elementsPosition [i] - _startPosForElements;
				_uiScrollingController.SetObjectPosition (_elemButtons [i].transform, 0.5f, y);
			}
			_uiScrollingController.FadeUiElementGroup (0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups (true, true, false));
			
			_uiScrollingController.SetUiElementText (false);
			if (callback != null) {
				callback.Invoke ();
			}
		}

			#region Panel Methods

		public void Subscribe ()
		{
			if (!_subscribed) {
				IWebSocket webSocket = _parentSubState.WebSocketConnection;
				// Three handlers are registered: invite refusals, and friends going online or
				// offline.
				webSocket.SubscribeProcessor (webSocket [EWebSocketEventType.Match], "match_friendly_invite_refused", OnRefusedInviteCallback);
				webSocket.SubscribeProcessor (webSocket [EWebSocketEventType.Notification], "user_online", OnUserOnline);
				webSocket.SubscribeProcessor (webSocket [EWebSocketEventType.Notification], "user_offline", OnUserOffline);
			}
		}

		public void StartPanel ()
		{
			// Starting the panel re-subscribes and reloads whichever tab is current, through the
			// same path as a tab click.
			Subscribe ();
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;

				OnFilterToggleClicked(true, _currentFilterIndex);
		}

		public void EndPanel ()
		{
			// This removes all three handlers that Subscribe adds.
			IWebSocket webSocket = _parentSubState.WebSocketConnection;
			webSocket.UnsubscribeProcessor (webSocket [EWebSocketEventType.Match], "match_friendly_invite_refused");
			webSocket.UnsubscribeProcessor (webSocket [EWebSocketEventType.Notification], "user_online");
			webSocket.UnsubscribeProcessor (webSocket [EWebSocketEventType.Notification], "user_offline");
		}

		private void OnUserOnline (JSONNode node)
		{
			// Only the friends list is updated, so club-tab entries keep their previous online
			// flag. The visible rows are then redrawn from their items.
			int id = node.GetsValueType<int> ("userId");
			foreach(CareerFriendlyItem friend in _friends) {
				if (friend.UserId == id) {
					friend.IsOnline = true;
				}
			}
			
			_uiScrollingController.SetUiElementText(false);
		}

		private void OnUserOffline (JSONNode node)
		{
			int id = node.GetsValueType<int> ("userId");
			foreach(CareerFriendlyItem friend in _friends) {
				if (friend.UserId == id) {
					friend.IsOnline = false;
				}
			}
			
			_uiScrollingController.SetUiElementText(false);
		}

		private void StartSceneActions ()
		{
		}

		private void EndScene (Action callback = null)
		{
			// Only the invite-refused handler is removed here. The online and offline handlers
			// stay until EndPanel runs.
			IWebSocket webSocket = _parentSubState.WebSocketConnection;
			webSocket.UnsubscribeProcessor (webSocket [EWebSocketEventType.Match], "match_friendly_invite_refused");
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Closing;
			_uiScrollingController.ShowUiElements (false, true, true, true, callback);
		}

		private void EnableInputLock (bool enable)
		{
			// While the lock is active, the panel is moved to the last sibling so it draws over
			// the rows and catches input. When it is released, it is moved back to the first
			// sibling.
			_fadingPanel.SetActive (enable);
			if (enable)
				_fadingPanel.transform.SetAsLastSibling ();
			else {
				_fadingPanel.transform.SetAsFirstSibling ();
			}
		}

		private void SendInviteToPlayer (CareerFriendlyItem player)
		{
			// The snapshot is refreshed so the redrawn rows reflect the current tab's items.
			_elementsData = GetFilteredElements ().ToArray ();
			_parentSubState.SplashScreen.HideSceneSplashScreen ();
			// An invite goes out only to an online player. It marks the item as pending and
			// records this user as host, with the player's team as the rival.
			if (player.IsOnline) {
				_parentSubState.WebSocketConnection.SendMatchInvite (player.TeamId);
				player.RequestSent = true;
				_parentSubState.UserGameDataController.Match.IsMatchHost = true;
				_parentSubState.UserGameDataController.Match.RivalTeamId = player.TeamId;
				_uiScrollingController.SetUiElementText (false);
				_parentSubState.AppTools.MessageBox (string.Format (cSendInviteMessage, player.TeamName), cSendInviteTitle, MessageTypeId.Message);
			} else {
				_parentSubState.AppTools.MessageBox(string.Format(cPlayerOfflineMessage, player.PlayerName), cPlayerOfflineTitle);
				_uiScrollingController.SetUiElementText (false);
			}
		}

			#endregion

			#region Private fields

		private float DragLimit
		{
			get
			{
				// The drag step equals one row height.
				return _elementButtonHeight * 1f ;
			}
		}

		private Vector2 ScaledScreenSize { get; set; }

			#endregion


	}

}
