/*
 * Runs the auction page of the transfer screen. Lots fetched through Transfers.GetAuctionLots are
 * split by first specialization into a batsmen list and a bowlers list, and shown two lots per row
 * in one scrolling controller. A selected lot opens an info panel, whose bid history runs in a
 * second scrolling controller. OnSceneEnabled resolves the parent state, then ResetSceneState
 * loads lots, InitSlotsData fills the lists and subscribes to auction socket events, ResetScene
 * measures the layout, and SceneStart shows the first filter and unlocks input. Socket handlers
 * change the shared AuctionItem objects in place, Update refreshes countdowns every frame, and
 * EndScene unsubscribes and animates everything out.
 */
using System;
using System.Collections.Generic;
using NativeAlert;
using PrineFen.Foundation;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CricketManager.Game
{
	public class TransfersAuctionBehaviour: CricketSceneBehaviour
	{
		/// <summary>
		/// Shown as the info panel's countdown once the selected lot's end time has passed or the
		/// lot is empty.
		/// </summary>
		private const string cOutOfDateText = "finished";

		/// <summary>
		/// Lots per row: row r shows list entries 2r and 2r+1, and the row count is the list size
		/// divided by this, rounded down.
		/// </summary>
		private const float cListSizeModifier       = 2f;
		/// <summary>
		/// Passed to MoveObject in place of cHorizontalCenter when the info panel is moved out,
		/// both in MovePlayerPanelOut and EndScene.
		/// </summary>
		private const float cOutOfScreenPosition    = 2f;

		private const float cAnimationDelay       = 0.05f;
		private const float cAnimationTime        = 0.1f;
		private const float cLongAnimationTime    = 0.3f;
		private const float cHorizontalCenter     = 0.5f;
		private const float cMoveTime             = 0.3f;
		/// <summary>
		/// Lot rows are placed DragLimit apart, the row height times this, so 200-unit rows sit 201
		/// units apart.
		/// </summary>
		private const float cUiOverlapModifier    = 1.005f;
		/// <summary>
		/// History rows are spaced at their height times this, so 40-unit rows sit 44 units apart.
		/// </summary>
		private const float cHistoryOverlapModifier = 1.1f;
		/// <summary>
		/// Gap taken off below the toggle tab, and below the history panel's top, when computing
		/// where the first row of each list starts.
		/// </summary>
		private const float cScrollPositionOffset = 0.005f;
		/// <summary>
		/// Used as the info panel's vertical factor both in ResetScene's initial placement and in
		/// every MoveObject call on that panel.
		/// </summary>
		private const float cLowerPanelModifier   = 0.81f;

		/// <summary>
		/// More trained skills than this turns the skill strip into a left-pivoted horizontal
		/// scroll; this many or fewer are centred with scrolling off.
		/// </summary>
		private const int cPlayerSkillsLimit            = 5;
		private const float cLeftBorderOffset           = 0.111f;
		/// <summary>
		/// GenerateSkills looks up a skill's SkillSpecializationType by its ToString name here, so
		/// a type without an entry gets no icon from the sprite tables.
		/// </summary>
		private readonly Dictionary<string, ESpecializationType> _playerSpecializations = new Dictionary<string, ESpecializationType>()
		{
			{"Bowling", ESpecializationType.Bowling},
			{"Batting", ESpecializationType.Batting},
			{"Fielding", ESpecializationType.Fielding},
			{"Keeping", ESpecializationType.Keeping},
		};

		/// <summary>
		/// EndScene receives the callback and hands it to its last animation.
		/// </summary>
		public override void FinishScene(Action callback)
		{
			base.FinishScene(callback);
			EndScene(callback);
		}

		/// <summary>
		/// Number of IsEmpty placeholder lots kept at the tail of _allItems, _batsmen and _bowlers;
		/// FilterPlayers and OnLotCreated insert before the last 3 using a literal, so that literal
		/// must match this value.
		/// </summary>
		private const int   cEmptySlotsCount            = 3;

		[SerializeField] private Canvas         _canvas;
		[SerializeField] private CanvasScaler   _canvasScaler;
		[SerializeField] private GameObject     _fadingPanel;
		/// <summary>
		/// Lot row objects, each with a left and a right lot panel that Update ticks and
		/// OnSetUiElementText fills.
		/// </summary>
		[SerializeField] private UiElemContainerAuctionPlayers[] _buttons;
		/// <summary>
		/// Bid history row objects for the info panel.
		/// </summary>
		[SerializeField] private UiElemContainerTeamPlayers[]    _historyButtons;
		[SerializeField] private ToggleTab                       _playerToggleTab;
		[SerializeField] private GameObject                      _panel;
		[SerializeField] private GameObject                      _playerInfoPanel;

		[SerializeField] private GameObject _referenceSkill;
		[SerializeField] private SkillsData _textureContainer;

		[SerializeField] private Image       _infoAvatar;
		[SerializeField] private SceneSpecializationItem _infoSpec;
		[SerializeField] private Text        _infoName;
		[SerializeField] private Text        _infoLevel;
		[SerializeField] private Text        _infoSpeed;
		[SerializeField] private Text        _infoAgility;
		[SerializeField] private Text        _infoStrength;
		[SerializeField] private Text        _infoSalary;
		[SerializeField] private Text        _infoBetText;
		[SerializeField] private Image       _infoHealthImage;
		[SerializeField] private Image       _infoMoralImage;
		[SerializeField] private Text        _infoTimeLeft;
		[SerializeField] private Button      _infoBidButton;
		[SerializeField] private Image       _skillContent;
		[SerializeField] private GameObject  _historyPanel;

		/// <summary>
		/// Index 1 is the sprite for an enabled bid button, index 0 the one for a disabled button.
		/// </summary>
		[SerializeField] private Sprite[]   _betButtonSprites;

		/// <summary>
		/// Copies of the list controller's visible content indexes and animation state, refreshed
		/// in Update each frame.
		/// </summary>
		public int[] Contents;
		public UiScrollingController.EUiAnimationState State;

		private IUiScrolling _uiScrollingController;
		private IUiScrolling _historyScrollingController;

		/// <summary>
		/// Wrapper lists rebuilt from scratch by FillElementData and FillHistoryData each time they
		/// run.
		/// </summary>
		private List<IUIScrollingElement>    _elementUiComponents;
		private List<IUIScrollingElement>    _historyUiComponents;

		private TransfersAuctionState		 _parentSubState;

		/// <summary>
		/// Lot panel under the last pointer press; SetPlayerInfo, the bid history rows, OnNewBid
		/// and Update's countdown all read its Item.
		/// </summary>
		private	AuctionPlayersPanel _selectedPanel;

		private float _startPosForElements;
		private float _elementButtonHeight;
		private float _startPosForHistory;
		private float _historyElementHeight;

		/// <summary>
		/// Row y positions, the start position minus i row spacings; ResetScene turns them into
		/// offsets from the start.
		/// </summary>
		private float[] _historyPosition;
		private float[] _elementPosition;

		/// <summary>
		/// Row count of the lot list, half the filtered list size rounded down.
		/// </summary>
		private int			_contentCount;
		/// <summary>
		/// History row count, at least 4 once an info panel has been filled.
		/// </summary>
		private int			_historyContentCount;
		/// <summary>
		/// 0 shows _batsmen, 1 shows _bowlers.
		/// </summary>
		private int			_playerFilterIndex;
		/// <summary>
		/// True while the info panel is shown or moving in; the socket handlers redraw the lot list
		/// only while it is false.
		/// </summary>
		private bool		_infoPanelShown;

		private Color[]		_colors;
		/// <summary>
		/// While true, Update skips the countdown refresh; UpdateAuction clears it when its redraw
		/// ends.
		/// </summary>
		private bool		_isUpdating = false;

		/// <summary>
		/// _allItems holds every lot; _batsmen and _bowlers hold the same AuctionItem objects, so
		/// changes made through _allItems show in them too.
		/// </summary>
		private List<AuctionItem> _allItems = new List<AuctionItem>();
		private List<AuctionItem> _batsmen  = new List<AuctionItem>();
		private List<AuctionItem> _bowlers  = new List<AuctionItem>();

		/// <summary>
		/// Refers to _batsmen or _bowlers itself rather than a copy, as chosen by
		/// ApplyPlayerFilter.
		/// </summary>
		private List<AuctionItem> _players  = new List<AuctionItem>();

		#region Input handlers

		/// <summary>
		/// Closing the info panel also redraws the lot list for the current filter through
		/// MovePlayerPanelOut.
		/// </summary>
		public void OnCloseClick()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			ShowPlayerInfoPanel(false);
		}

		/// <summary>
		/// Bids the lot's NextPrice for the panel's lot behind a splash screen. Success only hides
		/// the splash, since lot data on screen is changed by the socket handlers; a failure shows
		/// the error description.
		/// </summary>
		public void OnBetClicked(GameObject go)
		{
			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
			_parentSubState.SoundController.PlayButtonClickSound();

			var panel = go.GetComponent<AuctionPlayersPanel>();
			_parentSubState.UserGameDataController.Transfers.CreateBid(panel.Item.AuctionId, panel.Item.NextPrice, (bet) =>
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				
			}, (data) =>
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				_parentSubState.AppTools.MessageBox(data.ErrorDescription);
			});
		}

		/// <summary>
		/// OnLotClosed marks a closed lot IsEmpty, so an info panel left open on such a lot can no
		/// longer bid.
		/// </summary>
		public void OnInfoBetClicked()
		{
			if (_selectedPanel.Item.IsEmpty)
			{
				return;
			}

			OnBetClicked(_selectedPanel.gameObject);
		}

		/// <summary>
		/// A press that ends a drag is ignored; otherwise the pressed object's nearest
		/// AuctionPlayersPanel becomes _selectedPanel before the event goes to the list controller.
		/// </summary>
		public void OnClick(BaseEventData data)
		{
			if (data is PointerEventData pointerEventData)
			{
				if (pointerEventData.dragging)
				{
					return;
				}

				var go = pointerEventData.rawPointerPress;
				_selectedPanel = go.GetComponentInParent<AuctionPlayersPanel>();
			}

			// When the event's selected object lacks the scrolling-element tag, the transforms
			// from this behaviour upward are searched; the loop keeps overwriting, so the last
			// tagged transform in the returned array is used.
			if (data.selectedObject == null || (data.selectedObject != null && !string.Equals(data.selectedObject.tag,"UIScrollingElement")))
			{
				var parents = GetComponentsInParent<Transform>();
				foreach (var parent in parents)
				{
					if (string.Equals(parent.tag, "UIScrollingElement"))
					{
						data.selectedObject = parent.gameObject;
					}
				}
			}
			_uiScrollingController.OnUiElementClicked(data);
		}

		public void OnDragEnded()
		{
			_uiScrollingController.OnDragEnded();
		}

		public void OnElementButtonDown()
		{
			_uiScrollingController.OnUiElementDown();
		}

		public void OnElementButtonUp()
		{
			_uiScrollingController.OnUiElementUp();
		}

		/// <summary>
		/// Dragging is passed on only when the list has more than one row.
		/// </summary>
		public void OnDrag(BaseEventData data)
		{
			if (_contentCount > 1)
			{
				_uiScrollingController.OnDrag(data);
			}
		}

		// history
		public void OnHistoryDragEnded()
		{
			_historyScrollingController.OnDragEnded();
		}

		public void OnHistoryElementButtonDown()
		{
			_historyScrollingController.OnUiElementDown();
		}

		public void OnHistoryElementButtonUp()
		{
			_historyScrollingController.OnUiElementUp();
		}

		/// <summary>
		/// History counts are raised to at least 4 when set, so this only blocks drags before the
		/// first info panel is filled.
		/// </summary>
		public void OnHistoryDrag(BaseEventData data)
		{
			if (_historyContentCount > 0)
			{
				_historyScrollingController.OnDrag(data);
			}
		}
		// history

		#endregion

		#region Event processors

		public void OnUiElementClicked(int index, int contentIndex)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			// Fills the info panel for _selectedPanel, which OnClick set from the pressed panel,
			// then slides it in.
			SetPlayerInfo(contentIndex);
			ShowPlayerInfoPanel(true);
		}

		/// <summary>
		/// Fills list row index with entries 2*contentIndex and 2*contentIndex+1 of _players.
		/// Placeholder lots are still assigned to the panel, so Update can see they are empty, but
		/// are made transparent and unclickable.
		/// </summary>
		public void OnSetUiElementText(int index, int contentIndex)
		{
			// One row or fewer is left unfilled: with no batsmen the list holds just the 3
			// placeholders, giving floor(3 / 2) = 1 row.
			if (_contentCount <= 1)
			{
				return;
			}

			_parentSubState.SoundController.PlayButtonClickSound();

			var elementUi = _elementUiComponents[index] as UiElementAuctionPlayers;
			var leftIndex = contentIndex * Mathf.RoundToInt(cListSizeModifier);
			if (elementUi == null)
			{
				return;
			}

			// A row whose left index is past the list end is left as it is.
			if (leftIndex >= _players.Count)
			{
				return;
			}

			var auctionItem = _players[leftIndex];
			if (!auctionItem.IsEmpty)
			{
				elementUi.LeftPanel.UiCanvasGroup.alpha       = 1;
				elementUi.LeftPanel.UiCanvasGroup.blocksRaycasts = true;
				SetPanelData(auctionItem, elementUi.LeftPanel, leftIndex);
			}
			else
			{
				elementUi.LeftPanel.Item = auctionItem;
				elementUi.LeftPanel.UiCanvasGroup.alpha          = 0;
				elementUi.LeftPanel.UiCanvasGroup.blocksRaycasts = false;
			}
			
			// The right slot is hidden when its index is past the list end; otherwise it is filled
			// or hidden like the left one.
			var rightIndex = leftIndex + 1;
			var isActive = rightIndex < _players.Count;
			elementUi.RightPanel.UiCanvasGroup.alpha          = isActive ? 1 : 0;
			elementUi.RightPanel.UiCanvasGroup.blocksRaycasts = isActive;
			{
				if (isActive)
				{
					var item2 = _players[rightIndex];
					if (!item2.IsEmpty)
					{
						elementUi.RightPanel.UiCanvasGroup.alpha          = 1;
						elementUi.RightPanel.UiCanvasGroup.blocksRaycasts = true;
						SetPanelData(item2, elementUi.RightPanel, rightIndex);
					}
					else
					{
						elementUi.RightPanel.Item = item2;
						elementUi.RightPanel.UiCanvasGroup.alpha          = 0;
						elementUi.RightPanel.UiCanvasGroup.blocksRaycasts = false;
					}
				}
			}
		}

		/// <summary>
		/// Fills history row index with bet contentIndex of the selected lot, numbered from 1. Rows
		/// past the bet count still show, as '---' with level 0 and a transparent first child,
		/// which is how the minimum of 4 rows is padded.
		/// </summary>
		public void OnSetHistoryUiElementText(int index, int contentIndex)
		{
			var elementUi = _historyUiComponents[index] as UiElementTeamPlayers;
			if (elementUi == null || _selectedPanel == null)
			{
				return;
			}

			if (_selectedPanel.Item.Bets == null || _selectedPanel.Item.Bets.Length <= contentIndex)
			{
				elementUi.UiTransform.GetChild(0).GetComponent<CanvasGroup>().alpha = 0;

				elementUi.Level.text      = "0";
				elementUi.PlayerName.text = $"{contentIndex + 1}. {"---"}";

				return;
			}

			elementUi.UiTransform.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;

			elementUi.Level.text      = _selectedPanel.Item.Bets[contentIndex].CurrencyAmount.ToString();
			elementUi.PlayerName.text = $"{contentIndex + 1}. {_selectedPanel.Item.Bets[contentIndex].BetOwner}";
		}

		#endregion

		#region Input listeners

		public void OnAddCurrencyClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
		}
		#endregion

		#region Scene state methods

		/// <summary>
		/// Resolves the parent state that every other method reads, so it has to run before
		/// ResetSceneState.
		/// </summary>
		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();
			_parentSubState = GetParentState<TransfersAuctionState>();
			_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
			_historyScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
		}

		/// <summary>
		/// Fetches lots behind a splash; on success the lists are filled and the layout built, with
		/// SceneStart run as ResetScene's callback. On failure only the error is shown.
		/// </summary>
		protected override void ResetSceneState()
		{
			base.ResetSceneState();
			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
			_parentSubState.UserGameDataController.Transfers.GetAuctionLots((auction) =>
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				InitSlotsData(auction.Lots);
				ResetScene(SceneStart);
			}, (data) =>
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				_parentSubState.AppTools.MessageBox(data.ErrorDescription);
			});
		}
		
		#endregion

		#region Private
		
		/// <summary>
		/// Shows the batsmen filter (index 0), scales the toggle tabs in and logs the screen; input
		/// is unlocked and the list set to Listening only after the rows finish appearing.
		/// </summary>
		protected void SceneStart()
		{
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
			ShowFilteredPlayers(0, StartSceneActions);
			_parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime,cAnimationDelay,true,_playerToggleTab.ToggleGameObjects);
			AppRoot.LogScreen("Transfer_buy_auction");
		}

		/// <summary>
		/// Each list restarts as three placeholders, and the server lots go ahead of them in
		/// _allItems (at index 0, since the list then holds only the placeholders). FilterPlayers
		/// then copies batting and bowling lots into their lists before the placeholders.
		/// </summary>
		private void InitSlotsData(AuctionItem[] slots)
		{
			_allItems.Clear();
			_bowlers.Clear();
			_batsmen.Clear();
			for(int i = 0; i < cEmptySlotsCount; i++)
			{
				_allItems.Add(new AuctionItem{IsEmpty = true});
				_bowlers.Add(new AuctionItem{IsEmpty = true});
				_batsmen.Add(new AuctionItem{IsEmpty = true});
			}

			_allItems.InsertRange(_allItems.Count - cEmptySlotsCount, slots);
			FilterPlayers();

			// A no-op handler is registered for the whole channel, then each event name is routed
			// to its own processor; EndScene removes the subscription.
			_parentSubState.WebSocketConnection.Subscribe("auction.*", objects => { });
			_parentSubState.WebSocketConnection.SubscribeProcessor("auction.*", "lot_new_bid", OnNewBid);
			_parentSubState.WebSocketConnection.SubscribeProcessor("auction.*", "lot_closed", OnLotClosed);
			_parentSubState.WebSocketConnection.SubscribeProcessor("auction.*", "lot_created", OnLotCreated);
		}

		/// <summary>
		/// Copies the incoming lot's bets and next price into the stored AuctionItem with the same
		/// AuctionId, so every list holding it sees the change. Lots not in _allItems are ignored.
		/// </summary>
		private void OnNewBid(JSONNode data)
		{
			var item = JsonDeserializationHelper.GetsReferenceType<AuctionItem>(data);
			AuctionItem targetItem = null;
			foreach(var auctionItem in _allItems)
			{
				if(item.AuctionId == auctionItem.AuctionId)
				{
					targetItem = auctionItem;
					break;
				}
			}

			if (targetItem == null)
			{
				return;
			}

			targetItem.Bets      = item.Bets;
			targetItem.NextPrice = item.NextPrice;
			
			// With the list showing, redrawing its rows is all that is needed.
			if (!_infoPanelShown)
			{
				_uiScrollingController.SetUiElementText();
				return;
			}
			
			if (_selectedPanel.Item.AuctionId == targetItem.AuctionId)
			{
				_infoBetText.text = Convert.ToString(targetItem.NextPrice);
				
				// History shows at least 4 rows: 2 bets still give 4 rows, 6 bets give 6.
				_historyContentCount = Mathf.Clamp(item.Bets.Length, 4, int.MaxValue);
				var contentIndexes = _historyScrollingController.GetContentIndexes();
				// If the last visible history index is 0 while there are at least as many rows as
				// visible slots, it becomes the second-last index plus one, so {0, 1, 2, 0} turns
				// into {0, 1, 2, 3} before the new count is applied.
				if (contentIndexes[contentIndexes.Length-1] == 0 && _historyContentCount >= contentIndexes.Length)
				{
					contentIndexes[contentIndexes.Length - 1] = contentIndexes[contentIndexes.Length - 2] + 1;
				}

				_historyScrollingController.ChangeContentSource(out _, out _, _historyContentCount, contentIndexes);
				_historyScrollingController.SetUiElementText();
			}
		}

		/// <summary>
		/// Adds a lot not already known ahead of the three placeholders of _allItems and refilters.
		/// If the list is showing, its row count and scroll limit are recomputed and rows redrawn;
		/// e.g. 5 batsmen plus 3 placeholders give floor(8 * 0.5) = 4 rows and limit 3.
		/// </summary>
		private void OnLotCreated(JSONNode data)
		{
			var item = JsonDeserializationHelper.GetsReferenceType<AuctionItem>(data);
			AuctionItem targetItem = null;
			foreach(var auctionItem in _allItems)
			{
				if(item.AuctionId == auctionItem.AuctionId)
				{
					targetItem = auctionItem; break;
				}
			}

			if (targetItem != null)
			{
				return;
			}

			_allItems.Insert(_allItems.Count - 3, item);
			FilterPlayers();
			if (!_infoPanelShown)
			{
				_contentCount = _playerFilterIndex == 0 ? _batsmen.Count : _bowlers.Count;
				_contentCount = Mathf.FloorToInt(_contentCount * 0.5f);
				_uiScrollingController.SetContentCount(_contentCount);
				_uiScrollingController.ContentCountLimit = _contentCount - 1;
				_uiScrollingController.SetUiElementText();
			}
		}

		/// <summary>
		/// Removes a closed lot from _allItems, _batsmen and _bowlers. The stored object is first
		/// marked IsEmpty, so any panel or info view still holding it stops its countdown and bid.
		/// </summary>
		private void OnLotClosed(JSONNode data)
		{
			var lot = JsonDeserializationHelper.GetsReferenceType<AuctionItem>(data);

			AuctionItem slot = null;
			foreach(var i in _allItems)
			{
				if(lot.AuctionId == i.AuctionId)
				{
					slot = i;
					break;
				}
			}

			if (slot == null)
			{
				return;
			}

			slot.IsEmpty = true;

			_allItems.Remove(slot);

			// The lists hold the same object, so the match found here is the slot itself; removing
			// from a list that lacks it has no effect.
			foreach(var i in _batsmen)
			{
				if(i.AuctionId == slot.AuctionId)
				{
					slot = i;
				}
			}
			_batsmen.Remove(slot);

			foreach(var i in _bowlers)
			{
				if(i.AuctionId == slot.AuctionId)
				{
					slot = i;
				}
			}
			_bowlers.Remove(slot);

			if (!_infoPanelShown)
			{
				_contentCount = _playerFilterIndex == 0 ? _batsmen.Count : _bowlers.Count;
				_contentCount = Mathf.FloorToInt(_contentCount * 0.5f);
				_uiScrollingController.ContentCountLimit = _contentCount - 1;
				var indexes = _uiScrollingController.GetContentIndexes();
				var result = new int[indexes.Length];
				// With more than two rows, every visible index is shifted down by as much as the
				// last visible index (or the one before it when the last is 0) exceeds the new
				// highest row, never below 0. With 4 rows (limit 3), indexes {2, 3, 4} shift by -1
				// to {1, 2, 3}; indexes ending at 3 or less stay as they are.
				if (_contentCount > 2)
				{
					var isFirst = indexes[indexes.Length - 1] == 0;
					var i = isFirst ? -1 : 0;
					var firstDiff = _contentCount - 1 - indexes[indexes.Length - 1 + i];
					firstDiff = Mathf.Clamp(firstDiff, int.MinValue, 0);

					for (var t = 0; t < result.Length; t++)
					{
						result[t] = Mathf.Clamp(indexes[t] + firstDiff, 0, int.MaxValue);
					}	
				}
				else
				{
					// Two rows or fewer restart the list from the top.
					result = new[]{0, 1, 2};
				}
				
				_uiScrollingController.ChangeContentSource(out _, out _, _contentCount, result);
				_uiScrollingController.SetUiElementText();
			}
		}

		/// <summary>
		/// Requests lots again behind a splash, refilters _allItems and, with the list showing,
		/// hides and reshows the rows for the current filter; _isUpdating is cleared once that
		/// finishes, or at once when the info panel is open.
		/// </summary>
		private void UpdateAuction()
		{
			_parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
			_parentSubState.UserGameDataController.Transfers.GetAuctionLots((auction) =>
			{
				_parentSubState.SplashScreen.HideSceneSplashScreen();
				FilterPlayers();
				if (!_infoPanelShown)
				{
					_uiScrollingController.ShowUiElements(false, true, true, () =>
					{
						ShowFilteredPlayers(_playerFilterIndex, () =>{
							_isUpdating = false;
						});
					});
				}
				else
				{
					_isUpdating = false;
				}
			});
		}

		/// <summary>
		/// Fills the info panel from _players at _selectedPanel.ContentIndex, the list index
		/// SetPanelData stored on that panel. The bid history is rebuilt for the lot's bet count
		/// before its rows are filled.
		/// </summary>
		private void SetPlayerInfo(int playerIndex)
		{
			var auctionItem = _players[_selectedPanel.ContentIndex];
			var player = auctionItem.Player;
			_infoSpeed.text    = Convert.ToString(player.BodySkills.Speed);
			_infoAgility.text  = Convert.ToString(player.BodySkills.Agility);
			_infoStrength.text = Convert.ToString(player.BodySkills.Power);
			_infoName.text     = player.DynamicName;
			_infoLevel.text    = Convert.ToString(player.Level);
			_parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (s, sprite) =>
			{
				_infoAvatar.sprite = sprite;
			});
			_infoSalary.text   = Convert.ToString(player.Salary);
			_infoBetText.text = Convert.ToString(auctionItem.NextPrice);
			// Health and morale are divided by 100 for Image.fillAmount, so 75 fills three
			// quarters.
			_infoHealthImage.fillAmount = player.BodySkills.Health / 100f;
			_infoMoralImage.fillAmount = player.BodySkills.Morale / 100f;
			IntializeHistoryCount(auctionItem.Bets.Length);
			_historyScrollingController.SetUiElementText();
			_infoSpec.SetSpecialization(player.Specializations[0]);

			// Bidding is disabled on a lot the current user owns.
			SetButtonActive(_infoBidButton, auctionItem.OwnerId != _parentSubState.UserGameDataController.UserInfo.BaseInfo.UserId);

			GenerateSkills(player);
		}

		/// <summary>
		/// The row count is the bet count raised to at least 4, and the history wrappers and
		/// controller are rebuilt with it.
		/// </summary>
		private void IntializeHistoryCount(int count)
		{
			_historyContentCount = count;
			_historyContentCount = Mathf.Clamp(_historyContentCount, 4, int.MaxValue);
			FillHistoryData(_historyContentCount);
			InitializeHistoryData();
		}

		/// <summary>
		/// Fills one lot panel; index is the lot's place in _players and is stored so a later click
		/// can find the lot. The leading name is the first bet's owner, or empty when there are no
		/// bets.
		/// </summary>
		private void SetPanelData(AuctionItem item, AuctionPlayersPanel panel, int index)
		{
			var player  = item.Player;
			panel.ContentIndex        = index;
			panel.Level.text          = Convert.ToString(player.Level);
			panel.PlayerName.text     = player.DynamicName;
			
			_parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (s, sprite) =>
			{
				panel.Avatar.sprite = sprite;
			});
			
			panel.BetText.text               = Convert.ToString(item.NextPrice);
			panel.InitialPlayerName.text     = item.Bets.Length > 0 ? item.Bets[0].BetOwner : string.Empty;
			panel.Item = item;
			panel.Specialization.SetSpecialization(_players[index].Player.Specializations[0]);

			SetButtonActive(panel.BetButton, item.OwnerId != _parentSubState.UserGameDataController.UserInfo.BaseInfo.UserId);
		}

		/// <summary>
		/// Interactable state and sprite are always set together from the same flag.
		/// </summary>
		private void SetButtonActive(Button button, bool isActive)
		{
			button.interactable = isActive;
			button.image.sprite = isActive ? _betButtonSprites[1] : _betButtonSprites[0];
		}

		/// <summary>
		/// Rebuilds the skill strip: removes the old icons, then adds one copy of _referenceSkill
		/// per trained skill the game data returns, with a tooltip of name, blank line and
		/// description.
		/// </summary>
		private void GenerateSkills(PlayerInfo player)
		{
			var childCount = _skillContent.transform.childCount;
			// DestroyImmediate removes the child at once, so child 0 is always the next one; the
			// count is taken before the loop.
			for(var i = 0; i < childCount; i++)
			{
				Object.DestroyImmediate(_skillContent.transform.GetChild(0).gameObject);
			}

			var skills = new List<PlayerSkill>();

			foreach(var index in player.TrainedSkillIndexes)
			{
				skills.Add(_parentSubState.UserGameDataController.GetSkillByIndex(index));
			}

			for(var i = 0; i < skills.Count; i++)
			{
				if (skills[i] == null)
				{
					continue;
				}

				var skillObject = Object.Instantiate(_referenceSkill.gameObject);
				var button = skillObject.GetComponent<TooltipButton>();
				button.TooltipText = skills[i].Name + Environment.NewLine + Environment.NewLine + skills[i].Description;
				
				var image  = skillObject.GetComponent<Image>();

				// The icon comes from the sprite table of the skill's specialization; a type with
				// no entry in _playerSpecializations keeps the sprite copied from the reference
				// image.
				if (_playerSpecializations.ContainsKey(skills[i].SkillSpecializationType.ToString()))
				{
					switch (_playerSpecializations[skills[i].SkillSpecializationType.ToString()])
					{
						case ESpecializationType.Batting:
							ShowBattingSkillIcon(skills[i], image);
							break;
						case ESpecializationType.Bowling:
							ShowBowlingSkillIcon(skills[i], image);
							break;
						case ESpecializationType.Fielding:
							ShowFieldingSkillIcon(skills[i], image);
							break;
						case ESpecializationType.Keeping:
							ShowKeepingSkillIcon(skills[i], image);
							break;
					}
				}
				skillObject.transform.SetParent(_skillContent.transform);
				skillObject.transform.localScale = Vector3.one;
			}

			// localPosition is reset in both branches, clearing any scroll offset left from the
			// previous player.
			if (skills.Count <= cPlayerSkillsLimit)
			{
				_skillContent.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
				_skillContent.GetComponentInParent<ScrollRect>().horizontal = false;
				_skillContent.transform.localPosition = Vector3.zero;
			}
			else
			{
				_skillContent.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
				_skillContent.GetComponentInParent<ScrollRect>().horizontal = true;
				_skillContent.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// With the info panel open, the new filter is stored and closing the panel redraws the
		/// list with it. Otherwise the list is swapped only when correct is true, after the old
		/// rows have hidden.
		/// </summary>
		private void OnPlayerToggleClicked(bool correct, int index)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			if (_infoPanelShown)
			{
				_playerFilterIndex = index;
				ShowPlayerInfoPanel(false);
			}
			else
			{
				if (correct)
				{
					_uiScrollingController.ShowUiElements(false, true, true, () =>
					{
						ShowFilteredPlayers(index);
					});
				}
			}
		}

		/// <summary>
		/// Selects the list, sets every row to full scale and transparent, rebuilds the wrappers
		/// and reinitializes the list controller with the new row count before filling and showing
		/// rows; the toggle tab is unlocked once they have appeared.
		/// </summary>
		private void ShowFilteredPlayers(int index, Action callback = null)
		{
			ApplyPlayerFilter(index);
			foreach(var uiElement in _buttons)
			{
				uiElement.ElementGo.transform.localScale = Vector3.one;
				var canvasGroup = uiElement.ElementGo.GetComponent<CanvasGroup>();
				canvasGroup.alpha      = 0;
			}

			FillElementData();
			InitializeBehaviourData(_contentCount);
			_uiScrollingController.SetUiElementText();
			_uiScrollingController.ShowUiElements(true, true, false, () =>
			{
				_playerToggleTab.LockToggleTab(false);

				callback?.Invoke();
			});
		}

		/// <summary>
		/// Refilters first so that lots added since the last call are present. Indexes other than 0
		/// and 1 keep the current _players. E.g. 7 entries give floor(7 / 2) = 3 rows.
		/// </summary>
		private void ApplyPlayerFilter(int index)
		{
			FilterPlayers();
			_playerFilterIndex = index;
			switch (_playerFilterIndex)
			{
				case 0:
					_players = _batsmen;
					break;
				case 1:
					_players = _bowlers;
					break;
			}

			_contentCount = Mathf.FloorToInt(_players.Count / cListSizeModifier);
		}

		/// <summary>
		/// The flag is set before the animation starts, so socket handlers stop redrawing the list
		/// at once.
		/// </summary>
		private void ShowPlayerInfoPanel(bool show, Action callback = null)
		{
			if (show)
			{
				AppRoot.LogScreen("Transfer_buy_player_info");
				_infoPanelShown = true;
				MoveInfoPanelIn(callback);
			}
			else
			{
				AppRoot.LogScreen("Transfer_buy_auction");
				MovePlayerPanelOut(callback);
			}
		}

		/// <summary>
		/// Hides the lot rows, slides the info panel to the horizontal centre, then scales the
		/// history panel in and makes its rows transparent before showing them.
		/// </summary>
		private void MoveInfoPanelIn(Action callback)
		{
			_uiScrollingController.ShowUiElements(false, true, true, () =>
			{
				_parentSubState.UiAnimationControllerV2.MoveObject(_playerInfoPanel, cLongAnimationTime, cHorizontalCenter, cLowerPanelModifier, () =>
				{
					_parentSubState.UiAnimationControllerV2.ScaleObject(_historyPanel, cAnimationTime, true, true);
					_historyScrollingController.FadeUiElementGroup(0, 0, 0, callback, _historyScrollingController.GetUiElementsCanvasGroups(true,true));
					_historyScrollingController.ShowUiElements(true, true, false, callback);
				});
			});
		}

		/// <summary>
		/// Clears the flag first, scales the history panel out and hides its rows, slides the info
		/// panel away, then redraws the lot list for _playerFilterIndex.
		/// </summary>
		private void MovePlayerPanelOut(Action callback)
		{
			_infoPanelShown = false;
			_parentSubState.UiAnimationControllerV2.ScaleObject(_historyPanel, cAnimationTime, false, true);
			_historyScrollingController.ShowUiElements(false, true, true, () =>
			{
				_parentSubState.UiAnimationControllerV2.MoveObject(_playerInfoPanel, cLongAnimationTime, cOutOfScreenPosition, cLowerPanelModifier, () =>
				{
					ShowFilteredPlayers(_playerFilterIndex, callback);
				});
			});
		}

		/// <summary>
		/// Sets up the list controller with cUiOverlapModifier spacing and this file's click and
		/// fill handlers; the scroll limit is the highest row index, e.g. 4 rows give 3.
		/// </summary>
		private void InitializeBehaviourData(int contentCount)
		{
			_colors = new[] { Color.white, Color.black };

			var eventProcessors = new EventProcessors{OnUiElementClicked = OnUiElementClicked,
				OnSetUiElementText = OnSetUiElementText};

			var animationData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);

			var colorData = new InitColorData(_colors, _colors);

			var scrollingData = new InitScrollingData(_canvas, _canvasScaler,_parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);

			var uiElementData = new InitUiElementData(_elementUiComponents, _panel,null, _startPosForElements, _elementButtonHeight,
				contentCount);

			_uiScrollingController.InitUiScrollingController(animationData, uiElementData, scrollingData, colorData, eventProcessors);
			_uiScrollingController.ContentCountLimit = contentCount - 1;
		}

		/// <summary>
		/// Same setup for the bid history, with its own fill handler and the wider
		/// cHistoryOverlapModifier spacing.
		/// </summary>
		private void InitializeHistoryData()
		{
			_colors = new[] { Color.white, Color.black };

			var eventProcessors = new EventProcessors{OnUiElementClicked = OnUiElementClicked,
				OnSetUiElementText = OnSetHistoryUiElementText};

			var animationData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cMoveTime,
				cHistoryOverlapModifier);

			var colorData = new InitColorData(_colors, _colors);

			var scrollingData = new InitScrollingData(_canvas, _canvasScaler,_parentSubState.UiAnimationControllerV2,
				_parentSubState.SoundController, ScaledScreenSize);

			var uiElementData = new InitUiElementData(_historyUiComponents, _panel, null, _startPosForHistory,
				_historyElementHeight, _historyContentCount);

			_historyScrollingController.InitUiScrollingController(animationData, uiElementData, scrollingData, colorData, eventProcessors);
		}

		/// <summary>
		/// Builds fresh wrappers around the row objects and moves each row to the first sibling, so
		/// the last entry of _buttons ends up first in the hierarchy.
		/// </summary>
		private void FillElementData()
		{
			_elementUiComponents = new List<IUIScrollingElement>();
			for (var i = 0; i < _buttons.Length; i++)
			{
				var elementUi = new UiElementAuctionPlayers(_buttons[i]);
				elementUi.UiGameObject.transform.SetAsFirstSibling();
				_elementUiComponents.Add(elementUi);
			}
		}

		private void FillHistoryData(int lastIndex)
		{
			_historyUiComponents = new List<IUIScrollingElement>();
			for (var i = 0; i < _historyButtons.Length; i++)
			{
				var elementUi = new UiElementTeamPlayers(_historyButtons[i]);
				elementUi.UiGameObject.transform.SetAsFirstSibling();
				_historyUiComponents.Add(elementUi);
			}
		}

		/// <summary>
		/// Adds each non-empty lot whose first specialization is batting or bowling to that list,
		/// just before its three placeholders; the Contains check keeps repeated calls from adding
		/// duplicates. Lots with other specializations stay only in _allItems.
		/// </summary>
		private void FilterPlayers()
		{
			foreach(var item in _allItems)
			{
				if (item.IsEmpty)
				{
					continue;
				}

				var player = item.Player;
				switch(player.Specializations[0])
				{
					case ESpecializationType.Batting:
						if (!_batsmen.Contains(item))
						{
							_batsmen.Insert(_batsmen.Count - 3, item);
						}
						break;
					case ESpecializationType.Bowling:
						if (!_bowlers.Contains(item))
						{
							_bowlers.Insert(_bowlers.Count - 3, item);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Lays out both scrolling lists from measured sizes. The first lot row starts just below
		/// the toggle tab and the first history row just below the history panel's top, with row i
		/// sitting i spacings lower, e.g. 100-unit rows give offsets 0, -100.5, -201. Rows are then
		/// faded out at once, with callback handed to that fade.
		/// </summary>
		private void ResetScene(Action callback = null)
		{
			var vect       = _playerInfoPanel.transform.localPosition;
			vect.y         = Screen.height * cLowerPanelModifier * _canvasScaler.scaleFactor;
			_playerInfoPanel.transform.localPosition = vect;
			_infoPanelShown = false;
			_playerToggleTab.ResetTab(0);
			
			_playerToggleTab.SubscribeOnToggleClick(OnPlayerToggleClicked);

			foreach(var uiElement in _buttons)
			{
				uiElement.ElementGo.transform.localScale = Vector3.one;
			}

			_elementButtonHeight = _parentSubState.UiAnimationControllerV2.GetObjectSize(_buttons[0].ElementGo).y;
			_historyElementHeight = _parentSubState.UiAnimationControllerV2.GetObjectSize(_historyButtons[0].ElementGo).y;
			
			var topToggleTabPosition = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_playerToggleTab.gameObject);
			var topToggleTabSize = _parentSubState.UiAnimationControllerV2.GetObjectSize(_playerToggleTab.gameObject);
			_startPosForElements = topToggleTabPosition.y - topToggleTabSize.y - cScrollPositionOffset;

			var topHistoryPanelPosition = _parentSubState.UiAnimationControllerV2.GetObjectPosition(_historyPanel);
			_startPosForHistory = topHistoryPanelPosition.y - cScrollPositionOffset;
			
			FillElementData();
			FillHistoryData(_historyButtons.Length);

			_elementPosition = new float[_buttons.Length];
			_historyPosition = new float[_historyButtons.Length];
			for (var i = 0; i < _elementPosition.Length; i++)
			{
				_elementPosition[i] = _startPosForElements - i * DragLimit;
			}

			for (var i = 0; i < _historyPosition.Length; i++)
			{
				_historyPosition[i] = _startPosForHistory - i * _historyElementHeight * cHistoryOverlapModifier;
			}

			// This uses the row count left from any earlier filter, zero on first entry;
			// ShowFilteredPlayers reinitializes it with the real count.
			InitializeBehaviourData(_contentCount);
			InitializeHistoryData();
			var xPos = CalculatePosition(cLeftBorderOffset, cEmptySlotsCount);
			for (var i = 0; i < _buttons.Length; i++)
			{
				var placeholderPos = _elementPosition[i] - _startPosForElements;
				_uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, xPos, placeholderPos);
			}

			for (var i = 0; i < _historyButtons.Length; i++)
			{
				var historyPos = _historyPosition[i] - _startPosForHistory;
				_historyScrollingController.SetObjectPosition(_historyButtons[i].ElementGo.transform, xPos, historyPos);
			}

			_uiScrollingController.SetUiElementText();
			_uiScrollingController.FadeUiElementGroup(0, 0, 0, callback, _uiScrollingController.GetUiElementsCanvasGroups(true, true));
		}

		/// <summary>
		/// Runs once the first rows have appeared: removes the input blocker and lets the list
		/// controller react to input.
		/// </summary>
		private void StartSceneActions()
		{
			EnableInputLock(false);
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Listening;
		}

		/// <summary>
		/// Blocks input and drops the socket subscription before animating out, so no event redraws
		/// a closing screen. With the info panel open, the history and panel leave first and
		/// callback runs after the panel's move.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			EnableInputLock(true);
			_parentSubState.WebSocketConnection.Unsubscribe("auction.*");
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
			_parentSubState.UiAnimationControllerV2.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, _playerToggleTab.ToggleGameObjects);
			if (!_infoPanelShown)
			{
				_uiScrollingController.ShowUiElements(false, true, true, callback);
			}
			else
			{
				_infoPanelShown = false;
				_parentSubState.UiAnimationControllerV2.ScaleObject(_historyPanel, cAnimationTime, false, false);
				_historyScrollingController.ShowUiElements(false, true, true, () =>
				{
					_parentSubState.UiAnimationControllerV2.MoveObject(_playerInfoPanel, cLongAnimationTime, cOutOfScreenPosition, cLowerPanelModifier, callback);
				});	
			}
		}

		/// <summary>
		/// When locking, the fading panel is activated and moved to the last sibling so it draws
		/// over the other children; when unlocking it is deactivated and sent to the first sibling.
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
		/// Picks the bowling sprite whose SkillName, cast to int, equals the skill's SkillId; with
		/// no match the image is left unchanged. The three methods below do the same with their own
		/// tables.
		/// </summary>
		private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill)
		{
			foreach(var i in _textureContainer.PlayerBowlingSkills)
			{
				if((int)i.SkillName == skill.SkillId)
				{
					imageSkill.sprite = i.SkillSprite;
					break;
				}
			}
		}

		private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill)
		{
			foreach(var i in _textureContainer.PlayerBattingSkills)
			{
				if((int)i.SkillName == skill.SkillId)
				{
					imageSkill.sprite = i.SkillSprite;
					break;
				}
			}
		}

		private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill)
		{
			foreach(var i in _textureContainer.PlayerFieldingSkills)
			{
				if((int)i.SkillName == skill.SkillId)
				{
					imageSkill.sprite = i.SkillSprite;
					break;
				}
			}
		}

		private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill)
		{
			foreach(var i in _textureContainer.PlayerKeepingSkills)
			{
				if((int)i.SkillName == skill.SkillId)
				{
					imageSkill.sprite = i.SkillSprite;
					break;
				}
			}
		}

		/// <summary>
		/// Every frame, mirrors the list controller state, then, unless an update is running, ticks
		/// the countdown of each non-empty lot panel and of the info panel.
		/// </summary>
		private void Update()
		{
			if (_uiScrollingController != null)
			{
				Contents  = _uiScrollingController.GetContentIndexes();
				State     = _uiScrollingController.UiAnimationState;
			}

			if (_isUpdating)
			{
				return;
			}

			foreach(var item in _buttons)
			{
				if (item.LeftPanel.Item != null && !item.LeftPanel.Item.IsEmpty)
				{
					item.LeftPanel.UpdateTime();	
				}
				if (item.RightPanel.Item != null && !item.RightPanel.Item.IsEmpty)
				{	
					item.RightPanel.UpdateTime();
				}				
			}

			if (_selectedPanel != null && _selectedPanel.Item != null)
			{
				// A lot still running shows hh:mm:ss left and its current next price; an ended or
				// emptied lot shows the finished text and has its bid button disabled.
				if (_selectedPanel.Item.EndTime > DateTime.UtcNow && !_selectedPanel.Item.IsEmpty)
				{
					var ts = _selectedPanel.Item.EndTime - DateTime.UtcNow;
					_infoTimeLeft.text = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
					_infoBetText.text = Convert.ToString(_selectedPanel.Item.NextPrice);
				}
				else
				{
					_infoTimeLeft.text = cOutOfDateText;
					_infoBidButton.interactable = false;
				}	
			}
		}

		/// <summary>
		/// Spacing between lot rows: the row height times cUiOverlapModifier.
		/// </summary>
		private float DragLimit => _elementButtonHeight * cUiOverlapModifier;

		#endregion
	}
}
