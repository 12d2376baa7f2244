/*
 * Drives the training screen where a player is picked for a training slot and then a
 * characteristic or a skill is queued for them. The roster is split by primary specialization, and
 * the current filter is shown as rows of panels in a scrolling list handled by a shared UI
 * scrolling controller, which calls back into this class to fill rows and report clicks. Clicking
 * a panel sets _selectedPanel, whose ContentIndex then indexes _players for every later action,
 * and slides in an info panel with stats and skills for one specialization. Training requests go
 * to the user data controller, mark the slot as waiting, and animate the scene out. ResetScene
 * must run before SceneStart, because it measures buttons and prepares the controller that the
 * show animations use.
 */
using static CricketManager.Game.ServerApiData;
using static CricketManager.Game.Helper;
using PrineFen.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class TrainingPlayersBehaviour : CricketSceneBehaviour
	{
		/// <summary>
		/// Three-line label for a skill item: name, then effect, then description, written into the
		/// reference template before it is cloned.
		/// </summary>
		private const string cSkillFormat = "{0}\nEffect: {1}\nDescription: {2}";

		/// <summary>
		/// Mirrors the left switch button horizontally when it is scaled in.
		/// </summary>
		private readonly Vector3 _invertButtonScale = new Vector3(-1f, 1f, 1f);
		/// <summary>
		/// Keyed by the enum name as a string, because skill types are matched through ToString;
		/// the order of Values also maps skill tab indexes to specializations in GenerateSkills.
		/// </summary>
		private readonly Dictionary<string, ESpecializationType> _playerSpecializations = new Dictionary<string, ESpecializationType>
		{
			{ "Batting", ESpecializationType.Batting },
			{ "Bowling", ESpecializationType.Bowling },
			{ "Fielding", ESpecializationType.Fielding },
			{ "Keeping", ESpecializationType.Keeping }
		};

		/// <summary>
		/// Number of end-of-frame waits between creating skill items and sliding the info panel in.
		/// </summary>
		private const int cFrameWaitCount = 4;
		/// <summary>
		/// Skill list scrolls only when the player has at least this many available skills.
		/// </summary>
		private const int cPlayerSkillLimit = 2;
		/// <summary>
		/// Viewport x used to park the info panel off to the right, and also the value written to
		/// the skill scroll position.
		/// </summary>
		private const float cOutOfScreenPosition = 2f;
		private const float cAnimationDelay = 0.05f;
		private const float cAnimationTime = 0.1f;
		private const float cLongAnimationTime = 0.3f;
		/// <summary>
		/// Viewport centre coordinate, used for x and y of the info panel and x of list rows; its
		/// negative is the left off-screen spot.
		/// </summary>
		private const float cHorizontalCenter = 0.5f;
		private const float cMoveTime = 0.3f;
		/// <summary>
		/// Scales the row height into the vertical spacing between rows (DragLimit).
		/// </summary>
		private const float cUiOverlapModifier = 1.2f;
		/// <summary>
		/// Viewport gap between the bottom of the filter toggle tab and the first row.
		/// </summary>
		private const float cScrollPositionOffset = 0.04f;

		/// <summary>
		/// Created once in OnSceneEnabled and kept across later enables.
		/// </summary>
		private IUiScrolling _uiScrollingController;

		[SerializeField]
		private Canvas _canvas;
		[SerializeField]
		private CanvasScaler _canvasScaler;
		[SerializeField]
		private GameObject _fadingPanel;
		[SerializeField]
		private MoneyPanel _moneyPanel;
		[SerializeField]
		private UiElemContainerTrainingPlayers[] _buttons;
		[SerializeField]
		private ToggleTab _playerToggleTab;
		[SerializeField]
		private GameObject _panel;
		[SerializeField]
		//parent of whole info panel stuff
		private GameObject _playerInfoPanel;
		[SerializeField]
		private ToggleTab _skillSpecTab;
		[SerializeField]
		private Image _playerInfoSpec;
		[SerializeField]
		private Text _playerInfoLevel;
		[SerializeField]
		private Text _playerInfoName;
		[SerializeField]
		private Text _playerInfoStrength;
		[SerializeField]
		private Text _playerInfoAgility;
		[SerializeField]
		private Text _playerInfoSpeed;
		[SerializeField]
		private Text _battingPoints;
		[SerializeField]
		private Text _bowlingPoints;
		[SerializeField]
		private Text _fiendingPoints;
		[SerializeField]
		private Text _keepingPoints;
		[SerializeField]
		private GameObject _fieldingPointsRoot;
		[SerializeField]
		private GameObject _keepingPointsRoot;
		[SerializeField]
		// parent of fielding iamge and text
		private GameObject _fieldingToggle;
		[SerializeField]
		// parent of keeping iamge and text
		private GameObject _keepingToggle;
		[SerializeField]
		private ScrollRect _skillScrollRect;
		[SerializeField]
		private CanvasGroup _contentCanvasGroup;
		[SerializeField]
		private Image _playerAvatar;
		[SerializeField]
		private Image _playerInfoExperience;
		[SerializeField]
		private GameObject _referenceSkill;
		[SerializeField]
		private Text _referenceDescription;
		[SerializeField]
		private Text _referenceSkillCost;
		[SerializeField]
		private Image _referenceSkillCostCurrencyImage;
		[SerializeField]
		//skill icon
		private Image _referenceSkillImage;
		[SerializeField]
		//skill spec icon
		private Image[] _referenceSkillPoints;
		[SerializeField]
		private Sprite[] _specSprites;
		[SerializeField]
		private Sprite _softCurrencySprite;
		[SerializeField]
		private Sprite _hardCurrencySprite;
		[SerializeField]
		private SkillsData _textureContainer;
		[SerializeField]
		private Button _switchPlayerLeftButton;
		[SerializeField]
		private Button _switchPlayerRightButton;

		/// <summary>
		/// Row wrappers handed to the scrolling controller; rebuilt by FillElementData whenever the
		/// filter changes.
		/// </summary>
		private List<IUIScrollingElement> _elementUiComponents;
		private TrainingPlayersState _parentSubState;

		/// <summary>
		/// Viewport y of each row button, spaced by DragLimit below _startPosForElements.
		/// </summary>
		private float[] _elementPosition;
		private float _startPosForElements;
		private float _elementButtonHeight;
		private Color[] _colors;
		/// <summary>
		/// Number of rows needed for _players, not the number of players.
		/// </summary>
		private int _contentCount;

		/// <summary>
		/// Full roster and its two role subsets, all refreshed together by FilterPlayersByRoles.
		/// </summary>
		private PlayerInfo[] _allPlayers;
		private PlayerInfo[] _batsmen;
		private PlayerInfo[] _bowlers;
		private int _playerFilterIndex;
		/// <summary>
		/// Current filtered view; every ContentIndex on a panel indexes into this array.
		/// </summary>
		private PlayerInfo[] _players;
		private bool _infoPanelShown;
		/// <summary>
		/// Panel last clicked or switched to; its ContentIndex decides which player the info panel
		/// and training buttons act on.
		/// </summary>
		private TrainingPlayersPanel _selectedPanel;

		/// <summary>
		/// Tutorial targets: the first skill item created while the training tutorial is unplayed,
		/// its button and the action that sends the training.
		/// </summary>
		private GameObject _skillObject;
		private GameObject _skillButtonObject;
		private Action _tutorialLearnSkill;

		/// <summary>
		/// Snapshot copy of the info panel that slides out during a player switch; destroyed on the
		/// next switch.
		/// </summary>
		private GameObject _tempPlayerInfoPanel;
		/// <summary>
		/// Blocks a new switch until the slide of the real panel has finished.
		/// </summary>
		private bool _canSwitchPlayerPanel;

		/// <summary>
		/// Per-transform layout snapshot filled each frame by Update.
		/// </summary>
		[Serializable] 
		public class PositionData
		{
			public string Name;
			public Vector3 Position;
			public Vector3 Localposition;
			public Vector3 AnchoredPosition;
			public Vector2 Pivot;
			public Vector2 AnchorMin;
			public Vector2 AnchorMax;
			public Vector2 SizeDelta;
			public Vector2 Size;
			public Vector3 scale;
			public Transform Obj;
		}
		/// <summary>
		/// Must hold at least as many entries as Transforms, because Update writes Data[i] for each
		/// transform index.
		/// </summary>
		public List<PositionData> Data = new List<PositionData>();
		public List<Transform> Transforms;

		/// <summary>
		/// Index is cast to EPlayerCharacteristicType; types other than Strength, Agility and Speed
		/// leave the current points at 0.
		/// </summary>
		public void OnTrainCharacteristicClicked(int index)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			EPlayerCharacteristicType type = (EPlayerCharacteristicType)index;
			PlayerInfo player = _players[_selectedPanel.ContentIndex];
			int currentCharacteristicPoints = 0;
			switch (type)
			{
			case EPlayerCharacteristicType.Strength:
				currentCharacteristicPoints = player.BodySkills.Power;
				break;
			case EPlayerCharacteristicType.Agility:
				currentCharacteristicPoints = player.BodySkills.Agility;
				break;
			case EPlayerCharacteristicType.Speed:
				currentCharacteristicPoints = player.BodySkills.Speed;
				break;
			}

			// Cost grows with the current value: Power 3 costs 50 * 3 = 150 coins, and a value of
			// 0 costs nothing.
			float requiredCurrency = 50 * currentCharacteristicPoints;

			if (player.IsOnTraining)
			{
				_parentSubState.AppTools.MessageBox("Player is already in Training Camp");
				return;
			}

			// Caps a characteristic at the player's level, so a level 5 player with Agility 5 is
			// refused.
			if (currentCharacteristicPoints >= player.Level)
			{
				_parentSubState.AppTools.MessageBox("You can not increase the characteristic value above the level of the Player");
				return;
			}

			if (_parentSubState.UserGameDataController.UserBalance.Coins < requiredCurrency)
			{
				_parentSubState.AppTools.MessageBox("Not enough soft currency");
				return;
			}

			// The success callback is empty; the screen leaves through ProcessAddTraining right
			// away, and only the error callback clears the waiting flag and shows the server
			// message.
			_parentSubState.UserGameDataController.Training.AddCharacteristicTraining(_players[_selectedPanel.ContentIndex].PlayerId, type, _parentSubState.SelectedSlotIndex, (AddCharacteristicTraining data) =>
			{
			}, (RequestErrorData d) =>
			{
				// SelectedSlotIndex counts slots from 1, so slot 1 uses entry 0.
				TrainingSlot.SlotsMetaInfo[_parentSubState.SelectedSlotIndex - 1].IsWaitingForTrainer = false;
				OnAddTrainingError(d);
			});

			// Marks the slot as waiting for the request's outcome before the scene starts closing.
			TrainingSlot.SlotsMetaInfo[_parentSubState.SelectedSlotIndex - 1].IsWaitingForTrainer = true;
			ProcessAddTraining();
		}

		/// <summary>
		/// skillIndex is the SkillId captured by the item's button in GenerateSkills; checks run in
		/// order skill points, training state, then coins, and the first failure shows a message
		/// and stops.
		/// </summary>
		public void OnTrainSkillClicked(int skillIndex, PlayerSkill playerSkill)
		{
			_parentSubState.SoundController.PlayButtonClickSound();

			// Each specialization in the cost must be covered separately by the matching points;
			// one shortfall refuses the whole skill.
			foreach (ESpecializationType specType in playerSkill.CostSkillPoints.Keys)
			{
				int skillPointsCost = playerSkill.CostSkillPoints[specType];
				int playerSkillPoints = GetSkillAvailableSkillPointsBySpecialization(specType);
				if (skillPointsCost > playerSkillPoints)
				{
					_parentSubState.AppTools.MessageBox("Not enough skill points");
					return;
				}
			}

			if (_players[_selectedPanel.ContentIndex].IsOnTraining)
			{
				_parentSubState.AppTools.MessageBox("Player is already in Training Camp");
				return;
			}

			// Only the soft currency cost is compared with the coin balance here.
			if (_parentSubState.UserGameDataController.UserBalance.Coins < playerSkill.CostSoftCurrency)
			{
				_parentSubState.AppTools.MessageBox("Not enough soft currency");
				return;
			}

			_parentSubState.UserGameDataController.Training.AddSkillTraining(_players[_selectedPanel.ContentIndex].PlayerId, skillIndex, _parentSubState.SelectedSlotIndex, (AddSkillTraining data) =>
			{
			}, (RequestErrorData d) =>
			{
				TrainingSlot.SlotsMetaInfo[_parentSubState.SelectedSlotIndex - 1].IsWaitingForTrainer = false;
				OnAddTrainingError(d);
			});

			TrainingSlot.SlotsMetaInfo[_parentSubState.SelectedSlotIndex - 1].IsWaitingForTrainer = true;
			ProcessAddTraining();
		}

		public void InitializeParentState(TrainingPlayersState parentState)
		{
			_parentSubState = parentState;
			// Sets the default duration and stagger for animations run through this controller.
			_parentSubState.UiAnimationControllerV2.SetDefaultTimers(cAnimationTime, cAnimationDelay);
		}

		/// <summary>
		/// Passes event to current subscribed scroll. MUST be called from events.
		/// </summary>
		public void OnClick(BaseEventData data)
		{
			// Non-pointer events skip panel selection and keep the previous _selectedPanel.
			PointerEventData pointerData = data as PointerEventData;
			if (pointerData != null)
			{
				// A release that ends a drag is not treated as a click.
				if (pointerData.dragging)
				{
					return;
				}

				// The panel is found from the pressed object upward, so a press on any child of a
				// panel selects that panel.
				GameObject pointer = pointerData.rawPointerPress;
				_selectedPanel = pointer.GetComponentInParent<TrainingPlayersPanel>();
			}

			// Gives the controller a tagged object when the event has none; GetComponentsInParent
			// lists this object first and then each ancestor, and the loop does not stop, so the
			// highest tagged ancestor wins.
			if (data.selectedObject == null || (data.selectedObject != null && data.selectedObject.tag != "UIScrollingElement"))
			{
				foreach (Transform transform in this.GetComponentsInParent<Transform>())
				{
					if (transform.tag == "UIScrollingElement")
					{
						data.selectedObject = transform.gameObject;
					}
				}
			}

			_uiScrollingController.OnUiElementClicked(data);
		}

		/// <summary>
		/// Passes event to current subscribed scroll. MUST be called from events.
		/// </summary>
		public void OnDragEnded()
		{
			_uiScrollingController.OnDragEnded();
		}

		/// <summary>
		/// Passes event to current subscribed scroll. MUST be called from events.
		/// </summary>
		public void OnElementButtonDown()
		{
			_uiScrollingController.OnUiElementDown();
		}

		/// <summary>
		/// Passes event to current subscribed scroll. MUST be called from events.
		/// </summary>
		public void OnElementButtonUp()
		{
			_uiScrollingController.OnUiElementUp();
		}

		/// <summary>
		/// Passes event to current subscribed scroll. MUST be called from events.
		/// </summary>
		public void OnDrag(BaseEventData data)
		{
			// No rows means nothing to scroll, so drags are ignored.
			if (_contentCount > 0)
			{
				_uiScrollingController.OnDrag(data);
			}
		}

		/// <summary>
		/// Callback function for element clicked. 
		/// Index is index of UiGameObject of clicked element.
		/// ContentIndex is index of content that is currently shown.
		/// </summary>
		public void OnUiElementClicked(int index, int contentIndex)
		{
			// Panels of players already in training do not open the info panel.
			if (_selectedPanel.IsOnTraining)
			{
				return;
			}

			_parentSubState.SoundController.PlayButtonClickSound();
			int playerId = _parentSubState.UserGameDataController.UserPlayers[_selectedPanel.ContentIndex].PlayerId;
			ShowPlayerInfoPanel(true);
			AppRoot.LogScreen("Training_player");
		}

		/// <summary>
		/// Occurs when element must display new value.
		/// Callback function for set ui element text.
		/// Index is index of UiGameObject of clicked element.
		/// ContentIndex is index of content that is currently shown.
		/// </summary>
		public void OnSetUiElementText(int index, int contentIndex)
		{
			// Called by the scrolling controller for each row; index picks the row wrapper and
			// contentIndex the row of data.
			if (_contentCount == 0)
			{
				return;
			}

			UiElementTrainingPlayers uiElement = _elementUiComponents[index] as UiElementTrainingPlayers;
			if (uiElement == null)
			{
				return;
			}

			for (int i = 0; i < uiElement.Panels.Length; i++)
			{
				// Row contentIndex covers players contentIndex * panelsPerRow onward: with 2
				// panels per row, row 3 shows players 6 and 7, and with 7 players the second panel
				// is hidden and ignores raycasts.
				index = contentIndex * uiElement.Panels.Length + i;
				bool isActive = index < _players.Length;
				uiElement.Panels[i].UiCanvasGroup.alpha = isActive ? 1 : 0;
				uiElement.Panels[i].UiCanvasGroup.blocksRaycasts = isActive;
				if (isActive)
				{
					PlayerInfo player = _players[index];
					SetPanelData(player, uiElement.Panels[i], index);
				}
			}
		}

		public void OnAddCurrencyClicked(ECurrencyType type)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			// Leaves for the shop after the out animation, giving TrainingRootState as the state
			// to return to.
			EndScene(() =>
			{
				_parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(typeof(TrainingRootState), type);
			});
		}

		public void OnBackButtonClicked()
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			// Back first closes the info panel, and only leaves to the slot screen when the list
			// is showing.
			if (_infoPanelShown)
			{
				ShowPlayerInfoPanel(false);
			}
			else
			{
				EndScene(() =>
				{
					_parentSubState.SubSceneSwitcher.SwitchToScene("TrainingSlots");
				});
			}
		}

		/// <summary>
		/// Swaps the player shown in the info panel with a slide: a clone keeps showing the old
		/// player and slides out while the real panel is refilled and slides in from the other
		/// side.
		/// </summary>
		public void OnSwitchPlayerButtonClicked(bool isLeft)
		{
			if (!_canSwitchPlayerPanel)
			{
				return;
			}
			if (_tempPlayerInfoPanel != null)
			{
				Destroy(_tempPlayerInfoPanel);
			}
			_canSwitchPlayerPanel = false;
			_tempPlayerInfoPanel = Instantiate(_playerInfoPanel, _playerInfoPanel.transform.position, _playerInfoPanel.transform.rotation);
			// The clone shares the parent and sits just above the real panel so it draws over it
			// while both move.
			_tempPlayerInfoPanel.transform.parent = _playerInfoPanel.transform.parent; 
			_tempPlayerInfoPanel.transform.localScale = Vector3.one;
			_tempPlayerInfoPanel.transform.SetSiblingIndex(_playerInfoPanel.transform.GetSiblingIndex() + 1);

			Vector2 panelInitPoz = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_playerInfoPanel);
			// Parks the real panel off-screen on the side it will enter from, at viewport x -0.5
			// for left and 1.5 for right.
			_parentSubState.UiAnimationControllerBase.SetObjectViewportPos(_playerInfoPanel, isLeft ? -cHorizontalCenter : 1.5f, panelInitPoz.y);

			// Wraps around the current list: left from index 0 goes to the last player, right from
			// the last goes to 0.
			_selectedPanel.ContentIndex += isLeft ? -1 : 1;
			_selectedPanel.ContentIndex = _selectedPanel.ContentIndex >= _players.Length ? 0 : _selectedPanel.ContentIndex;
			_selectedPanel.ContentIndex = _selectedPanel.ContentIndex < 0 ? _players.Length - 1 : _selectedPanel.ContentIndex;

			PlayerInfo player = _players[_selectedPanel.ContentIndex];
			SetPlayerData(player);

			// Only the real panel's arrival re-enables switching; the clone moves out to the
			// opposite side over the same time.
			_parentSubState.UiAnimationControllerBase.MoveObject(_playerInfoPanel, cAnimationTime, panelInitPoz.x, panelInitPoz.y, AllowSwitchPlayerPanelInfo);
			_parentSubState.UiAnimationControllerBase.MoveObject(_tempPlayerInfoPanel, cAnimationTime, isLeft ? 1.5f : -cHorizontalCenter, panelInitPoz.y);
		}

		public override void OnSceneEnabled()
		{
			base.OnSceneEnabled();
			// Fetches the parent state again each time the scene is enabled.
			_parentSubState = GetParentState<TrainingPlayersState>();
			if (_uiScrollingController == null)
			{
				_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
			}
		}

		protected override void ResetSceneState()
		{
			base.ResetSceneState();
			// Brings the money panel up with currency clicks routed to the shop, and draws it
			// above sibling UI.
			_moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
			_moneyPanel.ShowMoneyPanel();
			_moneyPanel.transform.SetAsLastSibling();
			// SceneStart runs as the callback when ResetScene's instant fade completes.
			ResetScene(SceneStart);
		}

		/// <summary>
		/// Set panel data using player information
		/// </summary>
		private void SetPanelData(PlayerInfo player, TrainingPlayersPanel panel, int index)
		{
			// Also copies the player's training flag to the panel, which OnUiElementClicked
			// checks.
			panel.IsOnTraining = player.IsOnTraining;
			panel.Arrow.SetActive(player.IsOnTraining);
			panel.TrainingInProgress.SetActive(player.IsOnTraining);
			panel.ContentIndex = index;
			panel.LevelFiller.fillAmount = player.ExperienceInfo.CurrentExperiencePercent;
			panel.Level.text = Convert.ToString(player.Level);
			Helper.Gui.SetTextWithEllipsisByPreferredWith(panel.PlayerName, player.ShortName);
			// Avatar is loaded asynchronously and assigned to this panel when it arrives.
			_parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (string s, Sprite sprite) =>
			{
				panel.Avatar.sprite = sprite;
			});
			// The primary specialization (first entry) picks the icon by its enum value.
			panel.Specialization.sprite = _specSprites[(int)_players[index].Specializations[0]];
		}

		/// <summary>
		/// correct comes from the toggle tab; when the info panel is open the new filter is only
		/// stored, because closing the panel rebuilds the list with _playerFilterIndex.
		/// </summary>
		private void OnPlayerToggleClicked(bool correct, int index)
		{
			_parentSubState.SoundController.PlayButtonClickSound();
			if (_infoPanelShown)
			{
				_playerFilterIndex = index;
				ShowPlayerInfoPanel(false);
			}
			else if (correct)
			{
				// Locks the tab until ShowFilteredPlayers has finished its show animation, so
				// filters cannot stack.
				_playerToggleTab.LockToggleTab(true);
				_uiScrollingController.ShowUiElements(false, true, true, true, () =>
				{
					ShowFilteredPlayers(index);
				});
			}
		}

		/// <summary>
		/// Rebuilds the list for a filter and animates it in; callback runs after the show
		/// animation and the tab unlock.
		/// </summary>
		private void ShowFilteredPlayers(int index, Action callback = null)
		{
			ApplyPlayerFilter(index);
			foreach (UiElemContainerTrainingPlayers button in _buttons)
			{
				// Rows start at full scale but invisible so the show animation fades them in.
				button.ElementGo.transform.localScale = Vector3.one;
				button.ElementGo.GetComponent<CanvasGroup>().alpha = 0;
			}

			// Row wrappers must be rebuilt before the controller is initialized with the new row
			// count.
			FillElementData();
			InitializeBehaviourData(_contentCount);
			_uiScrollingController.SetUiElementText(false, false);
			_uiScrollingController.ShowUiElements(true, true, false, true, () =>
			{
				_playerToggleTab.LockToggleTab(false);
				if (callback != null)
				{
					callback();
				}
			});
		}

		private void ApplyPlayerFilter(int index)
		{
			// Indexes 0, 1 and 2 mean all, batsmen and bowlers; any other index leaves _players
			// unchanged.
			_playerFilterIndex = index;
			FilterPlayersByRoles();
			switch (_playerFilterIndex)
			{
			case 0:
				_players = _allPlayers;
				break;
			case 1:
				_players = _batsmen;
				break;
			case 2:
				_players = _bowlers;
				break;
			}

			// Rows needed to show all players, rounded up. 7 players over 2 panels per row gives 4 rows.
			// An empty list gives 0, which the drag and text handlers check for.
			int panelsPerRow = new UiElementTrainingPlayers(_buttons[0]).Panels.Length;
			_contentCount = Mathf.CeilToInt((float)_players.Length / panelsPerRow);
		}

		/// <summary>
		/// Showing hides the list first and then slides the panel in; hiding moves the panel off to
		/// the right and then rebuilds the list, running callback at the end of either path.
		/// </summary>
		private void ShowPlayerInfoPanel(bool show, Action callback = null)
		{
			if (show)
			{
				// Switching is allowed as soon as the panel starts opening.
				_canSwitchPlayerPanel = true;
				_infoPanelShown = true;

				PlayerInfo player = _players[_selectedPanel.ContentIndex];
				SetPlayerData(player);
				_uiScrollingController.ShowUiElements(false, true, true, false, () =>
				{
					StartCoroutine(PlayerSkillsUpdateAnimation(callback));
				});

				_parentSubState.SoundController.PlayWindowAppearSound();
			}
			else
			{
				_infoPanelShown = false;
				_parentSubState.UiAnimationControllerBase.MoveObject(_playerInfoPanel, cAnimationTime, cOutOfScreenPosition, cHorizontalCenter, () =>
				{
					ShowFilteredPlayers(_playerFilterIndex, callback);
				});
			}
			
			// The left switch button scales to the mirrored scale, while the right one uses the
			// bool overload.
			_parentSubState.UiAnimationControllerV2.ScaleObject(_switchPlayerLeftButton.gameObject, cAnimationTime, show ? _invertButtonScale : Vector3.zero);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_switchPlayerRightButton.gameObject, cAnimationTime, show);
		}

		/// <summary>
		/// Coroutine started once the list has hidden; the skill items for the first specialization
		/// are created and four end-of-frame waits pass before the panel slides to the centre.
		/// </summary>
		private IEnumerator PlayerSkillsUpdateAnimation(Action callback)
		{
			ProcessSkillsGeneration(0);
			WaitForEndOfFrame waiter = new WaitForEndOfFrame();
			for (int i = 0; i < cFrameWaitCount; i++)
			{
				yield return waiter;
			}
			_parentSubState.UiAnimationControllerBase.MoveObject(_playerInfoPanel, cAnimationTime, cHorizontalCenter, cHorizontalCenter, () =>
			{
				// While the training tutorial is unplayed, step 3 points at the first generated
				// skill and its button, with an action that sends the training.
				if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed)
				{
					object[] data = new object[] { ETutorialState.Training, 3, _skillObject, _skillButtonObject, _tutorialLearnSkill };
					_parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type => { },
					string.Empty, string.Empty, data);
				}
				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// The argument is the tab index passed to GenerateSkills as a specialization index, not a
		/// player index.
		/// </summary>
		private void ProcessSkillsGeneration(int playerIndex)
		{
			GenerateSkills(_players[_selectedPanel.ContentIndex], playerIndex);
			_skillScrollRect.StopMovement();
			// In a Unity ScrollRect a vertical normalized position of 1 is the top; this writes
			// the off-screen constant instead of a value from the 0 to 1 range.
			_skillScrollRect.verticalNormalizedPosition = cOutOfScreenPosition;
		}

		private void SetPlayerData(PlayerInfo player)
		{
			// Fills the info panel; only one of the fielding and keeping toggles is shown, chosen
			// by IsFielder.
			_playerInfoSpec.sprite = _specSprites[(int)player.Specializations[0]];
			_playerInfoLevel.text = Convert.ToString(player.Level);
			_playerInfoName.text = player.DynamicName;
			_playerInfoExperience.fillAmount = player.ExperienceInfo.CurrentExperiencePercent;
			_parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (string s, Sprite sprite) =>
			{
				_playerAvatar.sprite = sprite;
			});
			_playerInfoStrength.text = Convert.ToString(player.BodySkills.Power);
			_playerInfoAgility.text = Convert.ToString(player.BodySkills.Agility);
			_playerInfoSpeed.text = Convert.ToString(player.BodySkills.Speed);
			_battingPoints.text = Convert.ToString(player.ExperienceInfo.BattingSkillPoints);
			_bowlingPoints.text = Convert.ToString(player.ExperienceInfo.BowlingSkillPoints);
			_fiendingPoints.text = Convert.ToString(player.ExperienceInfo.FieldingSkillPoints);
			_keepingPoints.text = Convert.ToString(player.ExperienceInfo.KeepingSkillPoints);
			_fieldingToggle.SetActive(player.IsFielder);
			_keepingToggle.SetActive(!player.IsFielder);
			// Skills restart at the first specialization and the tab is reset so tab and list
			// match.
			ProcessSkillsGeneration(0);
			_skillSpecTab.ResetTab();
		}

		private void OnSkillTabClicked(bool correct, int index)
		{
			if (correct)
			{
				_parentSubState.SoundController.PlayButtonClickSound();
				// Fades the skill content out, rebuilds it for the chosen tab while invisible,
				// then fades it back in.
				_uiScrollingController.FadeUiElement(_contentCanvasGroup, cAnimationTime, 0f, () =>
				{
					ProcessSkillsGeneration(index);
					_uiScrollingController.FadeUiElement(_contentCanvasGroup, cAnimationTime, 1f);
				});
			}
		}

		/// <summary>
		/// Registers this class's row callbacks and passes layout, timing and the white/black
		/// colour pair to the scrolling controller.
		/// </summary>
		private void InitializeBehaviourData(int contentCount)
		{
			_colors = new[] { Color.white, Color.black };
			EventProcessors initVal = new EventProcessors()
			{
				OnUiElementClicked = OnUiElementClicked,
				OnSetUiElementText = OnSetUiElementText
			};
			InitAnimationData anim = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay, cLongAnimationTime, cUiOverlapModifier);
			InitColorData color = new InitColorData(_colors, _colors);
			InitScrollingData behaviourData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
			InitUiElementData uiData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);
			_uiScrollingController.InitUiScrollingController(anim, uiData, behaviourData, color, initVal);
		}

		private void FillElementData()
		{
			_elementUiComponents = new List<IUIScrollingElement>();
			// Uses every button when rows are at least the button count, else one more than the
			// row count: 5 buttons and 2 rows give 3 wrappers, 0 rows gives 1.
			int buttonCount = _contentCount >= _buttons.Length ? _buttons.Length : _contentCount + 1;
			for (int i = 0; i < buttonCount; i++)
			{
				UiElementTrainingPlayers element = new UiElementTrainingPlayers(_buttons[i]);
				// Each wrapper moves to first sibling in turn, so the order ends reversed and
				// wrapper 0 is the last of them, drawn on top.
				element.UiGameObject.transform.SetAsFirstSibling();
				_elementUiComponents.Add(element);
			}
		}

		/// <summary>
		/// Vertical spacing between rows: a row height of 0.1 gives 0.12.
		/// </summary>
		private float DragLimit
		{ get { return _elementButtonHeight * cUiOverlapModifier; } }

		/// <summary>
		/// Sorts by primary specialization only; fielding and keeping players appear only in
		/// _allPlayers.
		/// </summary>
		private void FilterPlayersByRoles()
		{
			_allPlayers = _parentSubState.UserGameDataController.UserPlayers;
			List<PlayerInfo> batsmenList = new List<PlayerInfo>();
			List<PlayerInfo> bowlersList = new List<PlayerInfo>();
			foreach (PlayerInfo player in _allPlayers)
			{
				switch (player.Specializations[0])
				{
				case ESpecializationType.Batting:
					batsmenList.Add(player);
					break;
				case ESpecializationType.Bowling:
					bowlersList.Add(player);
					break;
				}
			}
			_batsmen = batsmenList.ToArray();
			_bowlers = bowlersList.ToArray();
		}

		/// <summary>
		/// Sets the scene to its start layout; toggles are subscribed, rows measured and placed,
		/// and all rows hidden instantly before callback runs.
		/// </summary>
		private void ResetScene(Action callback = null)
		{
			_infoPanelShown = false;
			// Keeps the info panel's x but sets local y to 0.
			Vector3 locPos = _playerInfoPanel.transform.localPosition;
			locPos.y = 0;
			_playerInfoPanel.transform.localPosition = locPos;
			// Toggles...
			_playerToggleTab.ResetTab();
			_playerToggleTab.SubscribeOnToggleClick(OnPlayerToggleClicked);

			_skillSpecTab.ResetTab();
			_skillSpecTab.SubscribeOnToggleClick(OnSkillTabClicked);

			// Filter...
			FilterPlayersByRoles();

			foreach (UiElemContainerTrainingPlayers button in _buttons)
			{
				button.ElementGo.transform.localScale = Vector3.one;
			}
			// Buttons are set to scale one before measuring so the height is not read from a
			// shrunk button.
			_elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;

			Vector2 buttonPosition = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_playerToggleTab.gameObject);
			Vector2 buttonSize = _parentSubState.UiAnimationControllerBase.GetObjectSize(_playerToggleTab.gameObject);
			// First row sits below the toggle tab: tab at y 0.8 with height 0.06 gives 0.8 - 0.06
			// - 0.04 = 0.7.
			_startPosForElements = buttonPosition.y - buttonSize.y - cScrollPositionOffset;
			FillElementData();
			_elementPosition = new float[_buttons.Length];
			for (int i = 0; i < _elementPosition.Length; i++)
			{
				// With start 0.7 and DragLimit 0.12, rows sit at 0.7, 0.58, 0.46 and so on.
				_elementPosition[i] = _startPosForElements - (i * DragLimit);
			}
			InitializeBehaviourData(_contentCount);

			for (int i = 0; i < _buttons.Length; i++)
			{
				// Positions are passed as offsets from the first row, so row 0 gets 0 and row 1
				// gets -0.12.
				float offset = _elementPosition[i] - _startPosForElements;
				_uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, offset);
			}
			_uiScrollingController.SetUiElementText(false, false);
			// Zero durations and delay make the rows invisible at once, then the callback starts
			// the scene.
			_uiScrollingController.FadeUiElementGroup(0, 0, 0, callback, 
				_uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
			_switchPlayerLeftButton.transform.localScale = Vector3.zero;
			_switchPlayerRightButton.transform.localScale = Vector3.zero;
		}

		protected void SceneStart()
		{
			// Marks the controller as animating during the intro; StartSceneActions marks it
			// inactive when the list is shown.
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Active;
			ShowFilteredPlayers(0, StartSceneActions);
			_parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, _playerToggleTab.ToggleGameObjects);
			AppRoot.LogScreen("Training_players_all");
		}

		/// <summary>
		/// Runs after the list has animated in; releases the input lock and may start the tutorial.
		/// </summary>
		private void StartSceneActions()
		{
			EnableInputLock(false);
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.InActive;
			if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed)
			{
				// For the tutorial the first panel is forced to look and act as not in training,
				// so it can be selected and clicked.
				_buttons[0].LeftPanel.TrainingInProgress.SetActive(false);
				_buttons[0].LeftPanel.IsOnTraining = false;
				_buttons[0].LeftPanel.Arrow.SetActive(true);
				_selectedPanel = _buttons[0].LeftPanel;
				// Tutorial step 2 points at that panel, and its action opens the info panel for
				// it.
				object[] data = new object[] { ETutorialState.Training, 2, _buttons[0].LeftPanel.gameObject, (Action)(() => 
				{
					OnUiElementClicked(0, 0);
				}) };
				_parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type => { },
				string.Empty, string.Empty, data);
			}
		}

		/// <summary>
		/// Locks input and animates every part of the screen out; callback runs when the list has
		/// hidden.
		/// </summary>
		private void EndScene(Action callback = null)
		{
			EnableInputLock(true);
			_uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Active;
			_uiScrollingController.ShowUiElements(false, true, true, true, callback);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_switchPlayerLeftButton.gameObject, cAnimationTime, false);
			_parentSubState.UiAnimationControllerV2.ScaleObject(_switchPlayerRightButton.gameObject, cAnimationTime, false);
			_parentSubState.UiAnimationControllerBase.MoveObject(_playerInfoPanel, cAnimationTime, cOutOfScreenPosition, cHorizontalCenter);
			_parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, _playerToggleTab.ToggleGameObjects);
		}

		private void ProcessAddTraining()
		{
			EndScene(() =>
			{
				// Leaves through the parent state's back handling once the out animation ends.
				_parentSubState.ProcessBackClick();
			});
		}

		private void OnAddTrainingError(RequestErrorData error)
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen();
			_parentSubState.AppTools.MessageBox(error.ErrorDescription);
		}

		private void EnableInputLock(bool enable)
		{
			// As last sibling the fading panel draws over everything and catches input; when
			// unlocked it is inactive and moved to the back.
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

		private void SelectAndSetSkillImage(PlayerInfo player, int skillIndex)
		{
			// Throws if the skill type's name is missing from _playerSpecializations;
			// GenerateSkills checks ContainsKey first.
			switch (_playerSpecializations[player.Skills.AvailableSkills[skillIndex].SkillSpecializationType.ToString()])
			{
			case ESpecializationType.Batting:
				_parentSubState.ShowBattingSkillIcon(player.Skills.AvailableSkills[skillIndex], _referenceSkillImage, _textureContainer.PlayerBattingSkills);
				break;

			case ESpecializationType.Bowling:
				_parentSubState.ShowBowlingSkillIcon(player.Skills.AvailableSkills[skillIndex], _referenceSkillImage, _textureContainer.PlayerBowlingSkills);
				break;

			case ESpecializationType.Fielding:
				_parentSubState.ShowFieldingSkillIcon(player.Skills.AvailableSkills[skillIndex], _referenceSkillImage, _textureContainer.PlayerFieldingSkills);
				break;

			case ESpecializationType.Keeping:
				_parentSubState.ShowKeepingSkillIcon(player.Skills.AvailableSkills[skillIndex], _referenceSkillImage, _textureContainer.PlayerKeepingSkills);
				break;
			}
		}

		/// <summary>
		/// Rebuilds the skill list for one specialization by filling the reference template with
		/// each skill's values and cloning it into the scroll content.
		/// </summary>
		private void GenerateSkills(PlayerInfo player, int specIndex)
		{
			Transform _skillContent = _skillScrollRect.content; 
			// Maps specIndex to a specialization by its position in the dictionary's values.
			ESpecializationType[] specArray = _playerSpecializations.Values.ToArray();

			int count = _skillContent.childCount;
			// DestroyImmediate removes the child at once, so index 0 is a new child each pass and
			// the loop clears every child.
			for (int i = 0; i < count; i++)
			{
				GameObject.DestroyImmediate(_skillContent.GetChild(0).gameObject);
			}

			for (int i = 0; i < player.Skills.AvailableSkills.Length; i++)
			{
				// Skills of other specializations are skipped, compared through their names.
				if (player.Skills.AvailableSkills[i].SkillSpecializationType.ToString() != specArray[specIndex].ToString())
				{
					continue;
				}

				if (_playerSpecializations.ContainsKey(player.Skills.AvailableSkills[i].SkillSpecializationType.ToString()))
				{
					SelectAndSetSkillImage(player, i);
				}

				_referenceDescription.text = string.Format(cSkillFormat, player.Skills.AvailableSkills[i].Name, player.Skills.AvailableSkills[i].Effect, player.Skills.AvailableSkills[i].Description);
                // A skill with soft cost 0 shows its hard cost and the hard sprite: soft 0 and
                // hard 20 shows 20 with the hard icon.
                bool currency = player.Skills.AvailableSkills[i].CostSoftCurrency == 0;
                int price = currency
                    ? player.Skills.AvailableSkills[i].CostHardCurrency
                    : player.Skills.AvailableSkills[i].CostSoftCurrency;
				
                _referenceSkillCost.text = Convert.ToString(price);
                _referenceSkillCostCurrencyImage.sprite = currency
                    ? _hardCurrencySprite
                    : _softCurrencySprite;

				SetSkillPointRequirements(player.Skills.AvailableSkills[i]);

				// Locals declared inside the loop give each button listener its own SkillId and
				// skill.
				int index = player.Skills.AvailableSkills[i].SkillId;
				GameObject skillObject = GameObject.Instantiate(_referenceSkill.gameObject);
				Button button = skillObject.GetComponentInChildren<Button>();
				// The clone copies the template's listeners, so they are cleared before adding
				// this skill's own.
				button.onClick.RemoveAllListeners();
				PlayerSkill playerSkill = player.Skills.AvailableSkills[i];
				button.onClick.AddListener(() =>
				{
					OnTrainSkillClicked(index, playerSkill);
				});
				skillObject.transform.SetParent(_skillContent);

				skillObject.transform.localScale = Vector3.one;
				// Only the first skill created while the training tutorial is unplayed becomes the
				// tutorial target, and its SkillId is written into the first training slot.
				if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Training].IsTutorialPlayed &&
				_skillObject == null)
				{
					_skillObject = skillObject;
					_skillButtonObject = button.gameObject;
					_parentSubState.UserGameDataController.TrainingSlots[0].SkillId = index;
					_tutorialLearnSkill = () =>
					{
						ProcessAddTraining();
					};
				}
			}
			// Scrolling depends on the count of all available skills, across every specialization.
			_skillScrollRect.vertical = player.Skills.AvailableSkills.Length >= cPlayerSkillLimit ? true : false;
		}

		/// <summary>
		/// Shows one icon per specialization with a positive point cost, in the dictionary's order,
		/// up to the number of icon slots; costs of Batting 2, Bowling 0 and Fielding 1 fill icon 0
		/// with 2 and icon 1 with 1, and hide the rest.
		/// </summary>
		private void SetSkillPointRequirements(PlayerSkill skill)
		{
			int index = 0;
			foreach (KeyValuePair<ESpecializationType, int> skillCost in skill.CostSkillPoints)
			{
				if (skillCost.Value > 0 && index < _referenceSkillPoints.Length)
				{
					_referenceSkillPoints[index].gameObject.SetActive(true);
					_referenceSkillPoints[index].sprite = _specSprites[(int)skillCost.Key];
					_referenceSkillPoints[index].GetComponentInChildren<Text>().text = Convert.ToString(skillCost.Value);
					index++;
				}
			}

			for (int i = index; i < _referenceSkillPoints.Length; i++)
			{
				_referenceSkillPoints[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each frame, copies world, local and RectTransform layout values of every entry in
		/// Transforms into the Data entry of the same index; each transform needs a RectTransform.
		/// </summary>
		private void Update()
		{
			if (Transforms != null && Transforms.Count != 0)
				for (int i = 0; i < Transforms.Count; i++)
				{
					Data[i].Name = Transforms[i].name;
					Data[i].Position = Transforms[i].position;
					Data[i].Localposition = Transforms[i].localPosition;
					Data[i].AnchoredPosition = Transforms[i].GetComponent<RectTransform>().anchoredPosition;
					Data[i].Pivot = Transforms[i].GetComponent<RectTransform>().pivot;
					Data[i].AnchorMin = Transforms[i].GetComponent<RectTransform>().anchorMin;
					Data[i].AnchorMax = Transforms[i].GetComponent<RectTransform>().anchorMax;
					Data[i].SizeDelta = Transforms[i].GetComponent<RectTransform>().sizeDelta;
					Data[i].Size = new Vector2(Transforms[i].GetComponent<RectTransform>().rect.width, Transforms[i].GetComponent<RectTransform>().rect.height);
					Data[i].scale = Transforms[i].lossyScale;
				}
		}

		/// <summary>
		/// Server callbacks: success opens the info panel, and both hide the splash screen.
		/// </summary>
		private void OnPlayerInfoUpdated(GetFinancePlayerInfo info)
		{
			ShowPlayerInfoPanel(true);
			_parentSubState.SplashScreen.HideSceneSplashScreen();
		}

		private void OnPlayerInfoUpdateError(RequestErrorData errorData)
		{
			_parentSubState.SplashScreen.HideSceneSplashScreen();
			_parentSubState.AppTools.MessageBox(errorData.ErrorDescription);
		}

		/// <summary>
		/// Reads the selected player's points for a specialization; other types give 0, so any
		/// positive cost in them is refused.
		/// </summary>
		private int GetSkillAvailableSkillPointsBySpecialization(ESpecializationType specializationType)
		{
			switch (specializationType)
			{
				case ESpecializationType.Batting:
					return _players[_selectedPanel.ContentIndex].ExperienceInfo.BattingSkillPoints;
				case ESpecializationType.Bowling:
					return _players[_selectedPanel.ContentIndex].ExperienceInfo.BowlingSkillPoints;
				case ESpecializationType.Keeping:
					return _players[_selectedPanel.ContentIndex].ExperienceInfo.KeepingSkillPoints;
				case ESpecializationType.Fielding:
					return _players[_selectedPanel.ContentIndex].ExperienceInfo.FieldingSkillPoints;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Completion callback of the real panel's slide in OnSwitchPlayerButtonClicked.
		/// </summary>
		private void AllowSwitchPlayerPanelInfo()
		{
			_canSwitchPlayerPanel = true;
		}
	}
}
