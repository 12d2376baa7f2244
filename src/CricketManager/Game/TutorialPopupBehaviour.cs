/*
 * Runs a step-by-step tutorial overlay. It dims the screen, cuts one or two rounded holes in the
 * fading panel's material to highlight controls, slides helper characters and speech clouds in and
 * out, animates a pointing arrow, and waits for taps between steps. OnStart reads the tutorial
 * kind and start step from the parent state's additional arguments and hands the remaining
 * arguments to a per-kind parser. It then fades the panel in and starts the coroutine whose name
 * is "TutorialFlow" plus the kind. Each flow branches on the start step, shows popups by index
 * into the container array registered for that kind, and ends by closing the popup or by saving
 * the tutorial as finished and switching state. Shared fields (current popup index, tap flags,
 * arrow flag) let the skip paths hide whatever is still on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	/// <summary>
	/// A popup level that relies on ParentState for dependency lookup, launch arguments, the
	/// animation controller, state switching and closing itself.
	/// </summary>
	public class TutorialPopupBehaviour : CricketPopupLevel
	{
		#region Constants

		/// <summary>
		/// OnSkipClicked shows this text when the selected tutorial is Transfer, and the next
		/// constant for every other kind.
		/// </summary>
		private const string cMainTutorialSkipMessage = "If you skip this tutorial, the\nplayers will be chosen\nautomatically to your team";
		private const string cRegularTutorialSkipMessage = "Do you really want\nto skip the tutorial?";

		/// <summary>
		/// StartTutorial formats the selected enum value into this pattern and passes the name to
		/// StartCoroutine(string), which looks up a method by that exact name. Renaming a
		/// TutorialFlow method or an enum member therefore breaks the lookup at run time, not at
		/// compile time.
		/// </summary>
		private const string cTutorialFlowFormat		= "TutorialFlow{0}";
		/// <summary>
		/// Shader property prefixes. SetPanelWindowParams appends the selection index 0 or 1,
		/// producing names such as "_Bounds0" or "_Radius1", so the fading panel's material needs
		/// both pairs.
		/// </summary>
		private const string cBoundsParamName			= "_Bounds";
		private const string cRadiusParamName			= "_Radius";

		/// <summary>
		/// Asset bundle path that LoadAssets passes to the resources manager for every helper
		/// character texture.
		/// </summary>
		private const string cCharacterTutorialsBundleName = "texture/players/tutorial";

		/// <summary>
		/// ParseTransfersArguments fills {0} with the user nick read at Transfer step 0.
		/// </summary>
		private const string cTransfersFirstText = "Hello, {0}!\nI'm so glad to see you!\nI know you'll be a great\nmanager!";

		/// <summary>
		/// GetNextArgument starts reading here. The per-tutorial arguments must therefore follow in
		/// exactly the order each Parse method reads them.
		/// </summary>
		private const int cArgumentStartIndex			= 2;		// first and second arguments are TutorialState and startStep

		private const float cAnimationTime 				= 0.3f;		// move time
		private const float cHelperMoveTime 			= 0.3f;		// move helpers time
		private const float cCloudScaleTime				= 0.3f;		// scale helpers time
		/// <summary>
		/// ArrowMoveLoop divides frame time by this value, so one pass of the arrow curve lasts
		/// this many seconds.
		/// </summary>
		private const float cArrowMoveTime				= 1f;		// move arrow anim time
		private const float cArrowFadeTime				= 0.30f;	// fade arrow anim time

		/// <summary>
		/// Arrow bob distance as a fraction of the screen. ShowArrow multiplies it by the scaler
		/// factor and ArrowMoveLoop by the screen size. For example, scale 1 on a 1080-pixel-high
		/// screen gives 0.10 × 1080 = 108 pixels of vertical travel.
		/// </summary>
		private const float cArrowOffset				= 0.10f;

		/// <summary>
		/// Z rotations in degrees that ShowArrow applies to the arrow for each move direction.
		/// </summary>
		private const float cArrowAngleUp				= 180f;
		private const float cArrowAngleDown				= 0f;
		private const float cArrowAngleLeft				= 270f;
		private const float cArrowAngleRight			= 90f;

		/// <summary>
		/// Target alpha when ShowFadingPanel shows the panel. Hiding fades it to 0.
		/// </summary>
		private const float cFadeLevel					= 0.5f;		// alpha level of fading
		/// <summary>
		/// ProcessSetPosition keeps reassigning a position until every axis is within this distance
		/// of the target.
		/// </summary>
		private const float cFloatPrecision				= 0.001f;	// compare precision

		/// <summary>
		/// Used to halve sizes and pivots. Flows also pass it as the arrow's objectSizeOffset,
		/// which places the arrow half the target's height or width away from the target's
		/// position.
		/// </summary>
		private const float cHalf						= 0.5f;

		private const int cBowlerCountToBuy				= 7;
		private const int cBatsmanCountToBuy			= 8;
		private const int cTotalTeamCountToBuy			= cBatsmanCountToBuy + cBowlerCountToBuy;

		#endregion

		#region Inspector properties

		/// <summary>
		/// Its scaleFactor converts reference-resolution sizes such as sizeDelta into the
		/// screen-space offsets that are added to world positions throughout this class.
		/// </summary>
		[SerializeField] UnityEngine.UI.CanvasScaler _scaler;
		/// <summary>
		/// Dimming overlay. Its Image material receives the bounds and radius of up to two
		/// highlight holes, and the whole object is faded to cFadeLevel or 0.
		/// </summary>
		[SerializeField] GameObject _fadingPanel;
		/// <summary>
		/// Pointer that ShowArrow rotates and positions. ArrowMoveLoop bobs it back and forth.
		/// </summary>
		[SerializeField] GameObject _arrow;
		/// <summary>
		/// Tap target that SetButtonAsTap resizes over a highlighted control. SetButtonAsTap also
		/// switches raycasts between it and _tapPanel, so only one of them accepts taps.
		/// </summary>
		[SerializeField] RectTransform _button;
		/// <summary>
		/// SetPanelWindow moves and sizes this object, then reads its anchoredPosition to build the
		/// shader bounds. Flows also reuse its rect to aim the arrow.
		/// </summary>
		[SerializeField] RectTransform _windowObj;					// window, which will be highlighted
		/// <summary>
		/// Receives raycasts whenever _button does not, so a tap anywhere can advance the step.
		/// </summary>
		[SerializeField] UnityEngine.UI.Image _tapPanel;

		// tutorials
		[SerializeField] TutorialContainer[] _transfer;
		[SerializeField] TutorialContainer[] _hospital; 
		[SerializeField] TutorialContainer[] _training; 
		[SerializeField] TutorialContainer[] _auction; 
		[SerializeField] TutorialContainer[] _stadium; 
		[SerializeField] TutorialContainer[] _finance; 
		[SerializeField] TutorialContainer[] _career; 
		[SerializeField] TutorialContainer[] _team;
		[SerializeField] TutorialContainer[] _shop;
		[SerializeField] TutorialContainer[] _tooltips;
		/// <summary>
		/// Evaluated with the timer modulo 1. Its output is the lerp factor between the arrow's
		/// base position and its offset target.
		/// </summary>
		[SerializeField] AnimationCurve _arrowAnimationCurve;

		/// <summary>
		/// OnSkipClicked scales this confirmation panel in; OnSkipConfirmed for Transfer and
		/// OnSkipDeclined scale it out.
		/// </summary>
		[SerializeField] GameObject _skipPanel;
		/// <summary>
		/// Flows turn this on at their first step. Most hide it before the last tap so the final
		/// step cannot be skipped.
		/// </summary>
		[SerializeField] GameObject _skipButton;
		[SerializeField] UnityEngine.UI.Text _messageText;

		/// <summary>
		/// Receives the greeting formatted with the user nick at Transfer step 0.
		/// </summary>
		[SerializeField] UnityEngine.UI.Text _textWithNickName;

		#endregion

		#region Private members

		/// <summary>
		/// Pixel sizes of helper textures keyed by asset name. OnCharacterTextureLoaded applies a
		/// size only for listed names; any other name keeps the RawImage's existing size.
		/// </summary>
		private readonly Dictionary<string, Vector2> _imageCharacterSize = new Dictionary<string, Vector2>();
		/// <summary>
		/// Filled once in OnStart. The shop variants map to the same _shop array, so their popup
		/// indices refer to the same containers.
		/// </summary>
		private readonly Dictionary<ETutorialState, TutorialContainer[]> _tutorialObjects = new Dictionary<ETutorialState, TutorialContainer[]>();

		private IUiAnimation _uiAnimationController;
		private IUserGameData _dataController;
		private ISoundsController _soundsController;
		private ISplashScreen _splashScreenController;
		private IResourcesManager _resourcesManager;

		/// <summary>
		/// Comes from additional argument 0. It selects the container array, the argument parser,
		/// the flow coroutine and the skip behaviour.
		/// </summary>
		private ETutorialState _selectedTutorial;

		/// <summary>
		/// Comes from additional argument 1. Parsers read it to decide which fields to fill, and
		/// flows read it to decide which section to run.
		/// </summary>
		private int _startStep;
		/// <summary>
		/// Read cursor into AdditionalArguments. GetNextArgument advances it only after a
		/// successful cast.
		/// </summary>
		private int _argumentIndex = cArgumentStartIndex;
		/// <summary>
		/// -1 means no popup is on screen. ShowPopup sets the index before its animation starts and
		/// HidePopup clears it before its animation starts, so the skip paths hide only a popup
		/// that is not already hiding.
		/// </summary>
		private int _currentPopupIndex = -1;

		/// <summary>
		/// Handshake with OnTutorialTap: a tap sets _isTapped only while this is true.
		/// ProcessWaitForTap clears _isTapped when it starts, so a tap made before a wait does not
		/// count.
		/// </summary>
		private bool _isWaitingForTap;
		private bool _isTapped;

		/// <summary>
		/// The running ArrowMoveLoop. It is stopped when the arrow is hidden or shown again, so two
		/// loops never move the arrow at once.
		/// </summary>
		private Coroutine _arrowCoroutine;

		/// <summary>
		/// Set true in the fade-in callback and false in the fade-out callback. The show and hide
		/// coroutines poll it so that callers can yield until the fade has finished.
		/// </summary>
		private bool _arrowShown;

		/// <summary>
		/// Set to (50, 50) in OnStart and added to highlight sizes so the hole extends past the
		/// target.
		/// </summary>
		private Vector2 _windowSizeOffset;

		/// <summary>
		/// Guard that lets OnSkipConfirmed act at most once per popup instance, even if the confirm
		/// button is pressed repeatedly.
		/// </summary>
		private bool _confirmedSkip;

		/// <summary>
		/// Offset in reference units for the hospital holder highlight. It is multiplied by the
		/// scaler factor before being added to a world position.
		/// </summary>
		private readonly Vector2 _panelPositionOffset = new Vector2(59, -37);
		/// <summary>
		/// Added to the holder and sick-player sizes to enlarge their hospital highlights.
		/// </summary>
		private readonly Vector2 _panelSizeModifier = new Vector2(110, 110);
		/// <summary>
		/// Shifts the sick-player highlight down in reference units. It is scaled by the scaler
		/// factor.
		/// </summary>
		private readonly Vector3 _panelSickPlayerPositionOffset = new Vector3(0, -40);

		// transfer
		private RectTransform _transfersButton;
		/// <summary>
		/// Read at Transfer step 0 and used as the fade-out callback at the end of that step.
		/// </summary>
		private Action _goToTransfers;
		/// <summary>
		/// Read at Transfer steps 4 and 5. Those steps lock or unlock it and set its selected
		/// index.
		/// </summary>
		private ToggleTab _toggleTab;
		/// <summary>
		/// Read at Transfer step 7 and invoked after the card-pack step.
		/// </summary>
		private Action _onTeamBought;
		/// <summary>
		/// Read at Transfer step 5 and invoked after the player taps the first toggle.
		/// </summary>
		private Action _clickOnBowlers;
		private string _userNick;

		// auction
		private GameObject _auctionButton;
		private GameObject _freeAgentsButton;
		private GameObject _sellButton;

		// career
		private GameObject _scheduleButton;
		private GameObject _groupButton;
		private GameObject _playOffButton;
		private GameObject _friendlyButton;

		// stadium
		private GameObject _namePanel;
		/// <summary>
		/// Stadium step 0 callback, invoked after the name-panel tap.
		/// </summary>
		private Action _onChangeNameClicked;
		private GameObject _editButton;

		// training
		private GameObject _trainingLock;
		private GameObject _trainingSlot;
		private GameObject _trainingButton;
		/// <summary>
		/// Training callback read at steps 0 and 4. Step 4 invokes it after each of its three slot
		/// taps.
		/// </summary>
		private Action _onTrainingSlotClicked;
		private GameObject _trainingPlayer;
		private Action _onTrainingPlayerClicked;
		private GameObject _skillObject;
		private GameObject _skillButtonObject;
		private Action _onSkillClicked;

		// team
		private GameObject _teamLogo;
		private GameObject _teamForm;
		private Action _onLogoClicked;
		private Action _onFormClicked;
		private GameObject _teamPlayersButton;
		private GameObject _teamStrategyButton;

		// finance
		private GameObject _financePlayer;
		private GameObject _financePanel;
		private GameObject _financePrice;
		/// <summary>
		/// Finance step 1 callbacks, invoked after the player tap and the panel tap respectively.
		/// </summary>
		private Action _onFinancePlayerClicked;
		private Action _onFinancePanelClicked;
		private GameObject _stadiumPanel;
		private GameObject _ticketPrice;
		private GameObject _contractObject;
		private GameObject _confirmButton;
		private Action _onContractClicked;

		// shop
		private GameObject _hcItem;
		private GameObject _hcButton;
		private GameObject _healthBooster;
		private GameObject _moraleBooster;

		// hospital
		private GameObject _holder;
		private GameObject _sickPlayer;
		private GameObject _fitnessTab;
		private GameObject _hospitalSlot;
		private GameObject _hospitalSlotButton;
		/// <summary>
		/// Hospital callback read at steps 3 and 5. Step 5 invokes it after each of its three slot
		/// taps.
		/// </summary>
		private Action _onHospitalSlotClicked;
		private GameObject _hospitalScrollElement;
		private GameObject _hospitalScrollButton;

		#endregion

		#region Button handlers

		/// <summary>
		/// Only opens the confirmation panel. The running flow keeps waiting underneath until the
		/// player confirms or declines.
		/// </summary>
		public void OnSkipClicked()
		{
			var isTransfer = _selectedTutorial == ETutorialState.Transfer;
			_messageText.text = isTransfer ? cMainTutorialSkipMessage : cRegularTutorialSkipMessage;

			_soundsController.PlayButtonClickSound();
			_uiAnimationController.ScaleObject(_skipPanel, cAnimationTime, true, false);
		}

		public void OnSkipConfirmed()
		{
			// A second confirmation returns here without starting another skip.
			if(_confirmedSkip == true)
				return;

			_confirmedSkip = true;

			switch(_selectedTutorial)
			{
				// The main tutorial is skipped on the server through ProcessSkipTransfer, which
				// starts only after the confirmation panel finishes scaling out.
				case ETutorialState.Transfer:
					_splashScreenController.ShowLevelSplashScreen();
					_skipButton.SetActive(false);
					_uiAnimationController.ScaleObject(_skipPanel, cAnimationTime, false, true, () => { StartCoroutine(ProcessSkipTransfer()); });
				break;

				// Marks Hospital as finished and saves it. The state switch is nested inside the
				// fitness-slot request callback, so it happens only after that request answers.
				case ETutorialState.Hospital:
					_splashScreenController.ShowLevelSplashScreen();
					FinishTutorial(_selectedTutorial, state =>
					{
						_dataController.Hospital.GetHealingSlots(EHealingType.Fitness, slots =>
						{
							SwitchToState<HospitalRootState>();
						});
					});
				break;

				// Same pattern as Hospital: after saving, it waits for the training-slot request
				// before switching to the training root state.
				case ETutorialState.Training:
					_splashScreenController.ShowLevelSplashScreen();
					FinishTutorial(_selectedTutorial, state =>
					{
						_dataController.Training.GetTrainingSlots(slots =>
						{
							SwitchToState<TrainingRootState>();
						});
					});
				break;

				case ETutorialState.Finance:
					_splashScreenController.ShowLevelSplashScreen();
					FinishTutorial(_selectedTutorial, state =>
					{
						SwitchToState<FinanceRootState>();
					});
				break;

				// All other kinds are marked finished locally without waiting for the save. The
				// current popup is hidden and this popup closes.
				default:
					StartCoroutine(ForcedTutorialFinisher());
				break;
			}
		}

		/// <summary>
		/// Only hides the panel. The flow coroutine was never stopped, so the current step
		/// continues.
		/// </summary>
		public void OnSkipDeclined()
		{
			_uiAnimationController.ScaleObject(_skipPanel, cAnimationTime, false, true);
		}

		/// <summary>
		/// The click sound plays on every tap, but the tap counts only while a wait is active.
		/// </summary>
		public void OnTutorialTap()
		{
			_soundsController.PlayButtonClickSound();

			if (_isWaitingForTap)
			{
				_isTapped = true;
			}
		}

		#endregion

		#region CricketPopupLevel implementation

		/// <summary>
		/// Order matters here. The dictionary and the dependencies must be ready before LoadAssets
		/// and ShowFadingPanel use them, and the arguments must be parsed before the fade callback
		/// starts the flow. Dictionary.Add throws on duplicate keys, so OnStart can run only once
		/// per instance.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			// Clears both shader holes left in the material before the panel fades in.
			ResetPanelWindow();

			_tutorialObjects.Add(ETutorialState.Team, _team);
			_tutorialObjects.Add(ETutorialState.Auction, _auction);
			_tutorialObjects.Add(ETutorialState.Career, _career);
			_tutorialObjects.Add(ETutorialState.Finance, _finance);
			_tutorialObjects.Add(ETutorialState.Hospital, _hospital);
			_tutorialObjects.Add(ETutorialState.Training, _training);
			_tutorialObjects.Add(ETutorialState.Transfer, _transfer);
			_tutorialObjects.Add(ETutorialState.Stadium, _stadium);
			_tutorialObjects.Add(ETutorialState.Shop, _shop);
			// ShopSc, ShopHc and ShopBoosters reuse the shop containers, so their popups come from
			// the same _shop indices as Shop.
			_tutorialObjects.Add(ETutorialState.ShopSc, _shop);
			_tutorialObjects.Add(ETutorialState.ShopHc, _shop);
			_tutorialObjects.Add(ETutorialState.ShopBoosters, _shop);
			_tutorialObjects.Add(ETutorialState.Tooltips, _tooltips);

			_uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
			_dataController = ParentState.ResolveDependency<IUserGameData>();
			_soundsController = ParentState.ResolveDependency<ISoundsController>();
			_splashScreenController = ParentState.ResolveDependency<ISplashScreen>();
			_resourcesManager = ParentState.ResolveDependency<IResourcesManager>();

			// Unboxing throws if argument 0 is missing or not an ETutorialState, and the same
			// holds for the int at index 1.
			_selectedTutorial = (ETutorialState)ParentState.AdditionalArguments[0];

			_startStep = (int)ParentState.AdditionalArguments[1]; ;

			ParseTutorialArguments();
			_windowSizeOffset = new Vector2(50, 50);

			// StartTutorial is passed as the fade callback, so the flow coroutine starts from the
			// end of the fade-in.
			ShowFadingPanel(true, StartTutorial);

			// Pixel sizes for the known helper textures. They are registered before LoadAssets so
			// the load callbacks can find them.
			_imageCharacterSize.Add("img_ch_01", new Vector2(678, 1024));
			_imageCharacterSize.Add("img_ch_02", new Vector2(873, 1024));
			_imageCharacterSize.Add("img_ch_03", new Vector2(1055, 1024));
			_imageCharacterSize.Add("img_ch_04", new Vector2(854, 1024));
			_imageCharacterSize.Add("img_ch_05", new Vector2(878, 1024));

			LoadAssets();
		}

		/// <summary>
		/// Common exit for most flow sections. It clears the highlight holes, then closes the popup
		/// with the Cancel result.
		/// </summary>
		public void OnCancel()
		{
			ResetPanelWindow();
			ParentState.ClosePopup(ENotificationButtonType.Cancel);
		}

		/// <summary>
		/// Fades the panel out first. Holes are cleared and the caller's callback runs only after
		/// the fade completes.
		/// </summary>
		public override void FinishScene(Action callback)
		{
			ShowFadingPanel(false, () =>
			{
				ResetPanelWindow();
				callback();
			});
		}

		#endregion

		#region Assets Loading

		/// <summary>
		/// Requests the character texture for every container of the selected tutorial that has a
		/// helper object and an asset name. Containers whose helper has no RawImage are skipped.
		/// </summary>
		private void LoadAssets()
		{
			foreach (var container in _tutorialObjects[_selectedTutorial])
			{
				if(container == null || container.Helper == null || string.IsNullOrEmpty(container.HelperCharacterAssetName))
					continue;

				var image = container.Helper.GetComponent<UnityEngine.UI.RawImage>();
				if(image != null)
				{
					// Copies the loop variable so that each load callback keeps its own container.
					var tempContainer = container;
					_resourcesManager.GetAsset<Texture2D>(
						cCharacterTutorialsBundleName, 
						container.HelperCharacterAssetName, 
						texture => OnCharacterTextureLoaded(texture, tempContainer));
				}
			}
		}

		/// <summary>
		/// Applies the known size (if any) before assigning the texture, then fades the image to
		/// full alpha.
		/// </summary>
		private void OnCharacterTextureLoaded(Texture2D texture, TutorialContainer container)
		{
			var image = container.Helper.GetComponent<UnityEngine.UI.RawImage>();
			if(image != null)
			{
				if (_imageCharacterSize.ContainsKey(container.HelperCharacterAssetName))
				{
					image.rectTransform.sizeDelta = _imageCharacterSize[container.HelperCharacterAssetName];
				}
				image.texture = texture;
				
				ParentState.AnimationController.FadeObject(image.gameObject, cAnimationTime, 1);
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Replaces the current app state with T, forwarding args.
		/// </summary>
		private void SwitchToState<T>(params object[] args)
			where T : UnityAppState
		{
			ParentState.StateSwitcher.SetState<T>(args);
		}

		/// <summary>
		/// Writes the completed record into the local tutorial states first, so later reads such as
		/// the Finance step 5 check see it at once, then saves to the server. The callback receives
		/// the save response.
		/// </summary>
		private void FinishTutorial(ETutorialState state, Action<ServerApiData.SaveTutorialState> callback = null)
		{
			_dataController.User.TutorialStates[state] = new UserTutorialInfo { IsCompleted = true, IsReseted = false, IsTutorialPlayed = true };
			_dataController.User.SaveTutorialState(state, callback);
		}

		/// <summary>
		/// Highlights at the rect's transform position with no pivot correction. The radius is half
		/// the height, so a 200x80 target gets radius 40 and fully rounded ends.
		/// </summary>
		private void SetPanelWindow(GameObject obj)
		{
			var rectTransform = obj.GetComponent<RectTransform>();
			SetPanelWindow(rectTransform.position, rectTransform.sizeDelta, rectTransform.sizeDelta.y * cHalf);
		}

		private void SetPanelWindow(GameObject obj, float radius)
		{
			SetPanelWindow(obj, Vector2.zero, radius);
		}

		/// <summary>
		/// Moves the anchor point from the pivot to the rect centre in screen units. For example,
		/// pivot (0, 1), size (200, 100) and scale 2 give x + 0.5·2·200 = x + 200 and y − 0.5·2·100
		/// = y − 100.
		/// </summary>
		private void SetPanelWindow(GameObject obj, Vector2 sizeOffset, float radius)
		{
			var rectTransform = obj.GetComponent<RectTransform>();
			var posX = rectTransform.transform.position.x + (cHalf - rectTransform.pivot.x) * _scaler.scaleFactor * rectTransform.sizeDelta.x;
			var posY = rectTransform.transform.position.y + (cHalf - rectTransform.pivot.y) * _scaler.scaleFactor * rectTransform.sizeDelta.y;
			SetPanelWindow(new Vector3(posX, posY), rectTransform.sizeDelta + sizeOffset, radius);
		}

		private void SetPanelWindow(Vector3 position, Vector2 size, float radius)
		{
			SetPanelWindow(new SelectionInfo { Position = position, Size = size, Radius = radius });
		}

		/// <summary>
		/// The first selection goes into shader slot 0. Without a second one, slot 1 receives the
		/// same values ResetPanelWindow writes, so only one hole is shown.
		/// </summary>
		private void SetPanelWindow(SelectionInfo selectionInfo1, SelectionInfo selectionInfo2 = null)
		{
			SetPanelWindow(selectionInfo1, 0);
			if(selectionInfo2 == null)
			{
				var image = _fadingPanel.GetComponent<UnityEngine.UI.Image>();
				SetPanelWindowParams(image, Vector4.one, 0f, 1);
			}
			else
			{
				SetPanelWindow(selectionInfo2, 1);
			}
		}

		/// <summary>
		/// Bounds are (left, bottom, right, top) around the window's anchored position. For
		/// example, anchoredPosition (100, 50) with size (200, 80) gives (0, 10, 200, 90).
		/// </summary>
		private void SetPanelWindow(SelectionInfo selectionInfo, int index)
		{
			_windowObj.sizeDelta = selectionInfo.Size;
			_windowObj.position = selectionInfo.Position;

			var bounds = new Vector4();
			var halfWinSize = _windowObj.sizeDelta * cHalf;
			bounds.x = _windowObj.anchoredPosition.x - halfWinSize.x;
			bounds.y = _windowObj.anchoredPosition.y - halfWinSize.y;
			bounds.z = _windowObj.anchoredPosition.x + halfWinSize.x;
			bounds.w = _windowObj.anchoredPosition.y + halfWinSize.y;
			
			var image = _fadingPanel.GetComponent<UnityEngine.UI.Image>();
			SetPanelWindowParams(image, bounds, selectionInfo.Radius, index);
		}

		/// <summary>
		/// Does nothing if the fading panel has no Image.
		/// </summary>
		private void ResetPanelWindow()
		{
			var image = _fadingPanel.GetComponent<UnityEngine.UI.Image>();
			if(image != null)
			{
				ResetPanelWindow(image);
			}
		}

		/// <summary>
		/// Writes the same reset values into both slots 0 and 1.
		/// </summary>
		private void ResetPanelWindow(UnityEngine.UI.Image image)
		{
			SetPanelWindowParams(image, Vector4.one, 0f, 0);
			SetPanelWindowParams(image, Vector4.one, 0f, 1);
		}

		/// <summary>
		/// Slot-specific property names come from appending the index to the prefixes.
		/// </summary>
		private void SetPanelWindowParams(UnityEngine.UI.Image image, Vector4 bounds, float radius, int selectionIndex)
		{
			image.material.SetVector(cBoundsParamName + selectionIndex, bounds);
			image.material.SetFloat(cRadiusParamName + selectionIndex, radius);
		}

		/// <summary>
		/// Shrinks the button to zero and gives raycasts to the full tap panel, so a tap anywhere
		/// advances the step.
		/// </summary>
		private void SetPanelAsTap()
		{
			SetButtonAsTap(false, Vector3.zero, Vector2.zero);
		}

		private void SetButtonAsTap(GameObject obj)
		{
			var rectTransform = obj.GetComponent<RectTransform>();
			SetButtonAsTap(true, rectTransform.position, rectTransform.sizeDelta);
		}

		private void SetButtonAsTap(Vector3 pos, Vector2 size)
		{
			SetButtonAsTap(true, pos, size);
		}

		/// <summary>
		/// The button and the tap panel always receive opposite raycast settings.
		/// </summary>
		private void SetButtonAsTap(bool setButton, Vector3 pos, Vector2 size)
		{
			_button.GetComponent<RectTransform>().sizeDelta = size;
			_button.GetComponent<RectTransform>().position = pos;

			_button.GetComponent<UnityEngine.UI.Image>().raycastTarget = setButton;
			_tapPanel.raycastTarget = !setButton;
		}

		#endregion

		#region Main logic

		/// <summary>
		/// Starts TutorialFlowX by name. X is the enum name of the selected tutorial.
		/// </summary>
		private void StartTutorial()
		{
			var flow = string.Format(cTutorialFlowFormat, _selectedTutorial);

			StartCoroutine(flow);
		}

		/// <summary>
		/// A plain step: show the popup, wait for one tap, then hide the popup.
		/// </summary>
		private IEnumerator ShowStep(ETutorialState state, int index)
		{
			yield return ShowPopup(state, index);
			yield return WaitForTap();
			yield return HidePopup(state, index);
		}

		private Coroutine HideArrow()
		{
			return StartCoroutine(ProcessHideArrow());
		}

		/// <summary>
		/// Fades the arrow out. The fade callback stops the bob loop and clears the flag, and the
		/// loop below waits for that. If the arrow was never shown, the flag is already false and
		/// the coroutine ends at once.
		/// </summary>
		private IEnumerator ProcessHideArrow()
		{
			_uiAnimationController.FadeObject(_arrow, cArrowFadeTime, 0f, () =>
			{
				if(_arrowCoroutine != null)
				{
					StopCoroutine(_arrowCoroutine);
				}
				_arrowShown = false;
			});

			while(_arrowShown != false)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Offsets the arrow from the target's position by objectSizeOffset times its height or
		/// width. For Up the arrow moves below the target; for Right it moves left of the target.
		/// With cHalf and a centre pivot this lands on the edge. The bob offset points back toward
		/// the target, and posOffset is added in reference units scaled by the scaler factor.
		/// </summary>
		private Coroutine ShowArrow(UiAnimationController.EMoveDirection direction, GameObject obj, float objectSizeOffset, Vector3 posOffset = new Vector3())
		{
			var rectTransform = obj.GetComponent<RectTransform>();

			var scaleFactor = _scaler.scaleFactor;
			var pos = rectTransform.position;
			var angle = new Vector3();
			var offset = new Vector2();

			switch(direction)
			{
				case UiAnimationController.EMoveDirection.Up:
					pos -= new Vector3(0, rectTransform.rect.height * objectSizeOffset * scaleFactor);
					angle.z = cArrowAngleUp;
					offset.y = -cArrowOffset * _scaler.scaleFactor;
					break;
				case UiAnimationController.EMoveDirection.Left:
					pos += new Vector3(rectTransform.rect.width * objectSizeOffset * scaleFactor, 0);
					angle.z = cArrowAngleLeft;
					offset.x = cArrowOffset * _scaler.scaleFactor;
					break;
				case UiAnimationController.EMoveDirection.Down:
					pos += new Vector3(0, rectTransform.rect.height * objectSizeOffset * scaleFactor);
					angle.z = cArrowAngleDown;
					offset.y = cArrowOffset * _scaler.scaleFactor;
					break;
				case UiAnimationController.EMoveDirection.Right:
					pos -= new Vector3(rectTransform.rect.width * objectSizeOffset * scaleFactor, 0);
					angle.z = cArrowAngleRight;
					offset.x = -cArrowOffset * _scaler.scaleFactor;
					break;
			}

			pos += posOffset * _scaler.scaleFactor;

			_arrow.transform.rotation = Quaternion.Euler(angle);
			return StartCoroutine(ProcessShowArrow(pos, offset));
		}

		/// <summary>
		/// Stops any previous loop, snaps the arrow to pos, starts the bob from that point, then
		/// fades in and waits until the fade callback sets _arrowShown.
		/// </summary>
		private IEnumerator ProcessShowArrow(Vector2 pos, Vector2 offset)
		{
			if(_arrowCoroutine != null)
			{
				StopCoroutine(_arrowCoroutine);
			}

			yield return SetPosition(_arrow.transform, pos);

			_arrowCoroutine = StartCoroutine(ArrowMoveLoop(offset));

			_uiAnimationController.FadeObject(_arrow, cArrowFadeTime, 1f, () =>
			{
				_arrowShown = true;
			});

			while(_arrowShown != true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Turns the fractional offset into pixels once and captures the base position at start.
		/// The loop repeats the curve every cArrowMoveTime seconds and runs until it is stopped by
		/// ProcessHideArrow or ProcessShowArrow.
		/// </summary>
		private IEnumerator ArrowMoveLoop(Vector2 offset)
		{
			offset.x *= Screen.width;
			offset.y *= Screen.height;
			var arrowPos = (Vector2) _arrow.transform.position;
			var targetPos = arrowPos + offset;

			var timer = 0f;
			while(true)
			{
				var value = _arrowAnimationCurve.Evaluate(timer % 1);
				_arrow.transform.position = Vector2.Lerp(arrowPos, targetPos, value);

				timer += Time.deltaTime / cArrowMoveTime;
				yield return null;
			}
		}

		/// <summary>
		/// Clears the screen before the skip request: it hides any current popup, the holes and a
		/// visible arrow.
		/// </summary>
		private IEnumerator ProcessSkipTransfer()
		{
			if(_currentPopupIndex != -1)
			{
				yield return HidePopup(_selectedTutorial, _currentPopupIndex);
			}
			ResetPanelWindow();
			if(_arrowShown != false)
			{
				yield return HideArrow();
			}
			// On both success and error of the skip request, the app moves to the splash screen;
			// errors are only logged.
			_splashScreenController.ShowLevelSplashScreen(() =>
			{
				_dataController.User.SkipTutorialState(ETutorialState.Transfer, state =>
				{
					ResetPanelWindow();
					MoveToSplashScreen();
				}, 
				errData =>
				{
					Debug.LogError(errData.ErrorMessage);
					MoveToSplashScreen();
				});
			});
		}

		/// <summary>
		/// Clears the whole state stack, then pushes the splash screen state.
		/// </summary>
		private void MoveToSplashScreen()
		{
			ParentState.StateSwitcher.PopAll();
			ParentState.StateSwitcher.PushState<SplashScreenState>(false, true);
		}

		private Coroutine WaitForTap()
		{
			return StartCoroutine(ProcessWaitForTap());
		}

		/// <summary>
		/// Resets both flags, then polls each frame until OnTutorialTap sets _isTapped.
		/// </summary>
		private IEnumerator ProcessWaitForTap()
		{
			_isWaitingForTap = true;
			_isTapped = false;
			while(_isTapped == false)
			{
				yield return null;
			}
			_isWaitingForTap = false;
		}

		/// <summary>
		/// Records the index before animating so a skip during the slide-in still knows what to
		/// hide.
		/// </summary>
		private Coroutine ShowPopup(ETutorialState state, int index)
		{
			_currentPopupIndex = index;
			return StartCoroutine(ProcessShowPopup(state, index));
		}

		/// <summary>
		/// Non-static helpers slide in from off-screen. Left-oriented ones move from x = −width to
		/// 0; the others move from 2·width to width, so on a 1080-wide screen that is 2160 to 1080.
		/// Static helpers are simply activated. The cloud then grows, and only after that does the
		/// tap hint appear.
		/// </summary>
		private IEnumerator ProcessShowPopup(ETutorialState state, int index)
		{
			var obj = _tutorialObjects[state][index];

			if(obj.IsStatic == false)
			{
				float startX, endX;

				if(obj.IsLeftOriented == true)
				{
					startX = -Screen.width;
					endX = 0;
				}
				else
				{
					startX = Screen.width * 2;
					endX = Screen.width;
				}

				var startPos = new Vector3(startX, 0);
				var endPos = new Vector3(endX, 0);

				yield return MoveHelper(obj, startPos, endPos);
			}
			else
			{
				obj.Root.SetActive(true);
			}

			yield return ScaleCloud(obj, true);
			obj.TapToContinue.SetActive(true);
		}

		private Coroutine HidePopup(ETutorialState state, int index)
		{
			_currentPopupIndex = -1;
			return StartCoroutine(ProcessHidePopup(state, index));
		}

		/// <summary>
		/// Reverses the show sequence: the tap hint goes off, the cloud shrinks, the helper slides
		/// out, and the root is deactivated. Static containers also slide out here.
		/// </summary>
		private IEnumerator ProcessHidePopup(ETutorialState state, int index)
		{
			var obj = _tutorialObjects[state][index];

			float endX, startX;

			if(obj.IsLeftOriented == true)
			{
				endX = -Screen.width;
				startX = 0;
			}
			else
			{
				endX = Screen.width * 2;
				startX = Screen.width;
			}

			var startPos = new Vector3(startX, 0);
			var endPos = new Vector3(endX, 0);

			obj.TapToContinue.SetActive(false);
			yield return ScaleCloud(obj, false);
			yield return MoveHelper(obj, startPos, endPos);

			obj.Root.SetActive(false);
		}

		/// <summary>
		/// Returns null when there is no cloud. A caller yielding null waits one frame.
		/// </summary>
		private Coroutine ScaleCloud(TutorialContainer obj, bool show)
		{
			if(obj.Cloud == null)
				return null;

			var startScale = show ? Vector3.zero : Vector3.one;
			var endScale = show ? Vector3.one : Vector3.zero;
			return StartCoroutine(ProcessScaleCloud(obj.Cloud.transform, startScale, endScale));
		}

		/// <summary>
		/// Sets the start scale and waits one frame. It then lerps over cCloudScaleTime and snaps
		/// to the end scale so the last frame is exact.
		/// </summary>
		private IEnumerator ProcessScaleCloud(Transform obj, Vector3 startScale, Vector3 endScale)
		{
			obj.transform.localScale = startScale;
			yield return null;

			var timer = 0f;
			while (timer <= cCloudScaleTime)
			{
				var value = timer / cCloudScaleTime;
				obj.transform.localScale = Vector3.Lerp(startScale, endScale, value);
				timer += Time.deltaTime;
				yield return null;
			}

			obj.transform.localScale = endScale;
			yield return null;
		}

		/// <summary>
		/// Returns null for a container without a root, so the caller waits one frame and nothing
		/// moves.
		/// </summary>
		private Coroutine MoveHelper(TutorialContainer obj, Vector3 startPos, Vector3 targetPos)
		{
			if(obj.Root == null)
				return null;

			return StartCoroutine(ProcessMoveHelper(obj.Root.transform, startPos, targetPos));
		}

		/// <summary>
		/// Snaps to the start position before activating, so the helper does not appear at its old
		/// location. It lerps over cHelperMoveTime and snaps to the target at the end.
		/// </summary>
		private IEnumerator ProcessMoveHelper(Transform obj, Vector3 startPos, Vector3 targetPos)
		{
			yield return SetPosition(obj, startPos);

			obj.gameObject.SetActive(true);

			var timer = 0f;
			while (timer <= cHelperMoveTime)
			{
				var value = timer / cHelperMoveTime;
				obj.transform.position = Vector3.Lerp(startPos, targetPos, value);
				timer += Time.deltaTime;
				yield return null;
			}

			yield return SetPosition(obj, targetPos);
		}

		private Coroutine SetPosition(Transform obj, Vector3 pos)
		{
			return StartCoroutine(ProcessSetPosition(obj, pos));
		}

		/// <summary>
		/// Finishes without waiting if the transform already matches. Otherwise it waits a frame,
		/// assigns the position and checks again, repeating until the position holds within
		/// cFloatPrecision on every axis.
		/// </summary>
		private IEnumerator ProcessSetPosition(Transform obj, Vector3 pos)
		{
			while (Math.Abs(obj.transform.position.x - pos.x) > cFloatPrecision
				|| Math.Abs(obj.transform.position.y - pos.y) > cFloatPrecision
				|| Math.Abs(obj.transform.position.z - pos.z) > cFloatPrecision)
			{
				yield return null;
				obj.transform.position = pos;
			}
		}

		private void ShowFadingPanel(bool show, Action callback = null)
		{
			var alpha = show ? cFadeLevel : 0f;

			_uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha, callback);
		}

		/// <summary>
		/// Past the end of the arguments it returns null without advancing, so optional trailing
		/// arguments become null fields. A null entry or an entry of the wrong type throws, and the
		/// cursor stays put.
		/// </summary>
		private T GetNextArgument<T>() where T: class 
		{
			if (_argumentIndex >= ParentState.AdditionalArguments.Length)
			{
				return null;
			}

			var argument = ParentState.AdditionalArguments[_argumentIndex] as T;
			if (argument == null)
			{
				if (ParentState.AdditionalArguments[_argumentIndex] == null)
				{
					throw new NullReferenceException("Argument is null at index " + _argumentIndex);
				}

				var uObject = ParentState.AdditionalArguments[_argumentIndex] as UnityEngine.Object;
				var name = uObject != null ? uObject.name : string.Empty;
				throw new InvalidCastException(string.Format(
					"Argument \"{0}\" at index {1} is of type \"{2}\" and cannot be casted to \"{3}\"", name, _argumentIndex,
					ParentState.AdditionalArguments[_argumentIndex].GetType(), typeof(T)));
			}

			_argumentIndex++;
			return argument;
		}

		/// <summary>
		/// Marks the tutorial finished without waiting for the save, hides any open popup, runs the
		/// optional callback and closes.
		/// </summary>
		private IEnumerator ForcedTutorialFinisher(System.Action callback = null)
		{
			FinishTutorial(_selectedTutorial);

			if (_currentPopupIndex != -1)
			{
				yield return HidePopup(_selectedTutorial, _currentPopupIndex);
			}

			if (callback != null)
			{
				callback();
			}

			OnCancel();
		}

		#endregion

		#region Tutorial arguments parsers

		/// <summary>
		/// The map is rebuilt on each call. A kind missing from it throws KeyNotFoundException from
		/// the indexer.
		/// </summary>
		private void ParseTutorialArguments()
		{
			var objects = new Dictionary<ETutorialState, Action>
			{
				{ ETutorialState.Auction, ParseAuctionArguments },
				{ ETutorialState.Career, ParseCareerArguments },
				{ ETutorialState.Finance, ParseFinanceArguments },
				{ ETutorialState.Hospital, ParseHospitalArguments },
				{ ETutorialState.Stadium, ParseStadiumArguments },
				{ ETutorialState.Team, ParseTeamArguments },
				{ ETutorialState.Training, ParseTrainingArguments },
				{ ETutorialState.Transfer, ParseTransfersArguments },
				{ ETutorialState.Shop, ParseShopArguments },
				{ ETutorialState.ShopSc, ParseShopArguments },
				{ ETutorialState.ShopHc, ParseShopArguments },
				{ ETutorialState.ShopBoosters, ParseShopArguments },
				{ ETutorialState.Tooltips, ParseTooltipsArguments }
			};

			objects[_selectedTutorial]();
		}

		/// <summary>
		/// Tooltips reads no arguments beyond the kind and the start step.
		/// </summary>
		private void ParseTooltipsArguments()
		{
			
		}

		/// <summary>
		/// Steps 1 and 2 each read two objects; step 0 reads nothing.
		/// </summary>
		private void ParseShopArguments()
		{
			if(_startStep == 1)
			{
				_hcItem = GetNextArgument<GameObject>();
				_hcButton = GetNextArgument<GameObject>();
			}

			if(_startStep == 2)
			{
				_healthBooster = GetNextArgument<GameObject>();
				_moraleBooster = GetNextArgument<GameObject>();
			}
		}

		/// <summary>
		/// Per-step argument order: step 0 takes button, callback and nick; step 4 takes the toggle
		/// tab; step 5 takes the toggle tab and callback; step 7 takes a callback. Other steps read
		/// nothing.
		/// </summary>
		private void ParseTransfersArguments()
		{
			if(_startStep == 0)
			{
				_transfersButton = GetNextArgument<RectTransform>();
				_goToTransfers = GetNextArgument<Action>();
				_userNick = GetNextArgument<string>();
				_textWithNickName.text = string.Format(cTransfersFirstText, _userNick);
			}
			else if(_startStep == 4)
			{
				_toggleTab = GetNextArgument<ToggleTab>();
			}
			else if(_startStep == 5)
			{
				_toggleTab = GetNextArgument<ToggleTab>();
				_clickOnBowlers = GetNextArgument<Action>();
			}
			else if(_startStep == 7)
			{
				_onTeamBought = GetNextArgument<Action>();
			}
		}

		/// <summary>
		/// Steps 3 and 5 share the slot layout, step 0 reads three objects, and step 4 reads the
		/// scroll pair.
		/// </summary>
		private void ParseHospitalArguments()
		{
			if(_startStep == 0)
			{
				_holder = GetNextArgument<GameObject>();
				_sickPlayer = GetNextArgument<GameObject>();
				_fitnessTab = GetNextArgument<GameObject>();
			}
			if(_startStep == 3 || _startStep == 5)
			{
				_hospitalSlot = GetNextArgument<GameObject>();
				_hospitalSlotButton = GetNextArgument<GameObject>();
				_onHospitalSlotClicked = GetNextArgument<Action>();
			}
			if(_startStep == 4)
			{
				_hospitalScrollElement = GetNextArgument<GameObject>();
				_hospitalScrollButton = GetNextArgument<GameObject>();
			}
		}

		/// <summary>
		/// Step 4 repeats step 0's three arguments and adds the lock object as a fourth.
		/// </summary>
		private void ParseTrainingArguments()
		{
			if(_startStep == 0)
			{
				_trainingSlot = GetNextArgument<GameObject>();
				_trainingButton = GetNextArgument<GameObject>();
				_onTrainingSlotClicked = GetNextArgument<Action>();
			}
			if(_startStep == 2)
			{
				_trainingPlayer = GetNextArgument<GameObject>();
				_onTrainingPlayerClicked = GetNextArgument<Action>();
			}
			if(_startStep == 3)
			{
				_skillObject = GetNextArgument<GameObject>();
				_skillButtonObject = GetNextArgument<GameObject>();
				_onSkillClicked = GetNextArgument<Action>();
			}
			if(_startStep == 4)
			{
				_trainingSlot = GetNextArgument<GameObject>();
				_trainingButton = GetNextArgument<GameObject>();
				_onTrainingSlotClicked = GetNextArgument<Action>();
				_trainingLock = GetNextArgument<GameObject>();
			}
		}

		/// <summary>
		/// Reads its three buttons regardless of the start step.
		/// </summary>
		private void ParseAuctionArguments()
		{
			_auctionButton = GetNextArgument<GameObject>();
			_freeAgentsButton = GetNextArgument<GameObject>();
			_sellButton = GetNextArgument<GameObject>();
		}

		private void ParseStadiumArguments()
		{
			if(_startStep == 0)
			{
				_namePanel = GetNextArgument<GameObject>();
				_onChangeNameClicked = GetNextArgument<Action>();
				_editButton = GetNextArgument<GameObject>();
			}
		}

		private void ParseFinanceArguments()
		{
			if(_startStep == 1)
			{
				_financePlayer = GetNextArgument<GameObject>();
				_financePanel = GetNextArgument<GameObject>();
				_financePrice = GetNextArgument<GameObject>();
				_onFinancePlayerClicked = GetNextArgument<Action>();
				_onFinancePanelClicked = GetNextArgument<Action>();
			}
			if(_startStep == 3)
			{
				_stadiumPanel = GetNextArgument<GameObject>();
				_ticketPrice = GetNextArgument<GameObject>();
			}
			if(_startStep == 5)
			{
				_contractObject = GetNextArgument<GameObject>();
				_confirmButton = GetNextArgument<GameObject>();
				_onContractClicked = GetNextArgument<Action>();
			}
		}

		/// <summary>
		/// Reads its four buttons regardless of the start step.
		/// </summary>
		private void ParseCareerArguments()
		{
			_scheduleButton = GetNextArgument<GameObject>();
			_groupButton = GetNextArgument<GameObject>();
			_playOffButton = GetNextArgument<GameObject>();
			_friendlyButton = GetNextArgument<GameObject>();
		}

		/// <summary>
		/// The form callback is read before the logo callback, so callers must pass them in that
		/// order.
		/// </summary>
		private void ParseTeamArguments()
		{
			_teamLogo = GetNextArgument<GameObject>();
			_teamForm = GetNextArgument<GameObject>();
			_teamPlayersButton = GetNextArgument<GameObject>();
			_teamStrategyButton = GetNextArgument<GameObject>();
			_onFormClicked = GetNextArgument<Action>();
			_onLogoClicked = GetNextArgument<Action>();
		}

		#endregion

		#region Tutorial flows

		#region Hospital

		/// <summary>
		/// Each section runs only for its matching start step. The popup closes between sections,
		/// and the host reopens it with the next step index and fresh arguments.
		/// </summary>
		private IEnumerator TutorialFlowHospital()
		{
			#region Start

			if(_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_hospital_1_start");
				yield return ShowStep(_selectedTutorial, 0);
				yield return ShowStep(_selectedTutorial, 1);
				yield return ShowStep(_selectedTutorial, 2);

				AppRoot.LogScreen("Tutorial_hospital_2_indicators");
				yield return ShowPopup(_selectedTutorial, 3);

				// Builds the holder highlight from the holder's pivot-corrected centre plus
				// _panelPositionOffset scaled by the scaler factor. The size is the holder size
				// plus _panelSizeModifier.
				var rect = _holder.GetComponent<RectTransform>();
				var fixedPivot = (Vector2.one * cHalf - rect.pivot) * _scaler.scaleFactor;
				var posY = rect.transform.position.y + fixedPivot.y * rect.sizeDelta.y;
				var posX = rect.transform.position.x + fixedPivot.x * rect.sizeDelta.x;
				var newPos = new Vector3(posX, posY) + (Vector3)_panelPositionOffset * _scaler.scaleFactor;

				SetPanelWindow(newPos, rect.sizeDelta + _panelSizeModifier, 60f);

				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 3);

				AppRoot.LogScreen("Tutorial_hospital_3_fitness");
				yield return ShowPopup(_selectedTutorial, 4);

				var fitnesRectTransform = _fitnessTab.GetComponent<RectTransform>();
				// Two holes appear at once: a pill over the fitness tab and a rounded rectangle
				// over the sick player.
				var selectionInfo1 = new SelectionInfo
				{
					Position = fitnesRectTransform.position,
					Size = fitnesRectTransform.sizeDelta,
					Radius = fitnesRectTransform.sizeDelta.y * cHalf
				};

				var sickPlayerRectTransform = _sickPlayer.GetComponent<RectTransform>();
				var selectionInfo2 = new SelectionInfo
				{
					Position = sickPlayerRectTransform.position + _panelSickPlayerPositionOffset * _scaler.scaleFactor,
					Size = sickPlayerRectTransform.sizeDelta + _panelSizeModifier,
					Radius = 60f
				};

				SetPanelWindow(selectionInfo1, selectionInfo2);

				SetButtonAsTap(_fitnessTab);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, _fitnessTab, cHalf);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 4);
				OnCancel();
			}

			#endregion

			#region From profile

			if(_startStep == 3)
			{
				AppRoot.LogScreen("Tutorial_hospital_4_fitness_add");
				yield return ShowPopup(_selectedTutorial, 5);
				SetButtonAsTap(_hospitalSlotButton);
				SetPanelWindow(_hospitalSlot, _windowSizeOffset, 60f);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _hospitalSlotButton, cHalf);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 5);
				// The slot callback runs only after the popup has finished hiding.
				_onHospitalSlotClicked();
				OnCancel();
			}

			#endregion

			#region Select doctor

			if(_startStep == 4)
			{
				AppRoot.LogScreen("Tutorial_hospital_5_choose");
				yield return ShowPopup(_selectedTutorial, 6);
				SetButtonAsTap(_hospitalScrollButton);
				SetPanelWindow(_hospitalScrollElement, _windowSizeOffset, 60f);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, _hospitalScrollButton, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 6);
				OnCancel();
			}

			#endregion

			#region Accelerate

			if(_startStep == 5)
			{
				AppRoot.LogScreen("Tutorial_hospital_6_start");
				yield return ShowPopup(_selectedTutorial, 7);
				SetButtonAsTap(_hospitalSlotButton);
				SetPanelWindow(_hospitalSlot, _windowSizeOffset, 60f);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _hospitalSlotButton, cHalf);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 7);

				_onHospitalSlotClicked();
				yield return HideArrow();

				AppRoot.LogScreen("Tutorial_hospital_7_acceleration");
				yield return ShowPopup(_selectedTutorial, 8);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _hospitalSlotButton, cHalf);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 8);
				_onHospitalSlotClicked();
				yield return HideArrow();				

				AppRoot.LogScreen("Tutorial_hospital_8_accept");
				yield return ShowPopup(_selectedTutorial, 9);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _hospitalSlotButton, cHalf);
				// Hidden before the last tap, so this final hospital step cannot be skipped.
				_skipButton.SetActive(false);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 9);
				_onHospitalSlotClicked();
				yield return HideArrow();

				// The state switch waits for the save response.
				FinishTutorial(_selectedTutorial, state =>
				{
					SwitchToState<HospitalRootState>();
				});
			}

			#endregion
		}

		#endregion

		#region Finance

		private IEnumerator TutorialFlowFinance()
		{
			#region Start

			if(_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_finance_1_start");
				yield return ShowStep(_selectedTutorial, 0);
				OnCancel();
			}

			#endregion

			#region Change Character Salary
			
			if(_startStep == 1)
			{
				AppRoot.LogScreen("Tutorial_finance_2_choose_player");
				yield return ShowPopup(_selectedTutorial, 1);

				SetButtonAsTap(_financePlayer);

				// The window sits below the player. With height 100, width 300 and scale 1, it
				// shifts down 100·0.25 = 25 and measures 480x200.
				var rect = _financePlayer.GetComponent<RectTransform>();
				var posModifierY = rect.sizeDelta.y * cHalf * cHalf * _scaler.scaleFactor;
				var newSizeY = rect.sizeDelta.y * 2f;
				var newSizeX = rect.sizeDelta.x * 1.6f;
				SetPanelWindow(rect.position - new Vector3(0, posModifierY), new Vector2(newSizeX, newSizeY), 60f);

				// With a zero size offset the arrow starts at the player position and is shifted
				// left by half the window width, scaled by the scaler factor.
				yield return ShowArrow(UiAnimationController.EMoveDirection.Right, _financePlayer, 0f, -new Vector2(_windowObj.rect.width, 0f) * cHalf);
				yield return WaitForTap();

				ResetPanelWindow();

				yield return HideArrow();

				_onFinancePlayerClicked();
				
				yield return HidePopup(_selectedTutorial, 1);

				AppRoot.LogScreen("Tutorial_finance_3_change_salary");
				yield return ShowPopup(_selectedTutorial, 2);

				// Hides this popup's tap hint until the finance panel exists, then moves the hint
				// horizontally to the window centre before showing it again.
				var panelContainer = _tutorialObjects[_selectedTutorial][2];
				panelContainer.TapToContinue.SetActive(false);

				// Polls each frame until the finance panel object becomes active.
				while(_financePanel.activeSelf == false)
				{
					yield return null;
				}

				var panelRect = _financePanel.GetComponent<RectTransform>();
				var posY = panelRect.transform.position.y + (cHalf - panelRect.pivot.y) * _scaler.scaleFactor * panelRect.sizeDelta.y;
				SetButtonAsTap(new Vector3(panelRect.transform.position.x, posY, 0f), panelRect.sizeDelta);
				SetPanelWindow(new Vector3(panelRect.transform.position.x, posY, 0f), panelRect.sizeDelta + _windowSizeOffset, 60f);
				
				panelContainer.TapToContinue.transform.position = new Vector3(_windowObj.position.x, panelContainer.TapToContinue.transform.position.y);
				panelContainer.TapToContinue.SetActive(true);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _financePrice, cHalf);
				yield return WaitForTap();

				ResetPanelWindow();

				yield return HideArrow();

				_onFinancePanelClicked();

				yield return HidePopup(_selectedTutorial, 2);

				OnCancel();
			}

			#endregion

			#region Change Ticket

			if(_startStep == 3)
			{
				AppRoot.LogScreen("Tutorial_finance_4_ticket");
				yield return ShowStep(_selectedTutorial, 3);
				AppRoot.LogScreen("Tutorial_finance_5_change_ticket");
				yield return ShowPopup(_selectedTutorial, 4);

				var panelRect = _stadiumPanel.GetComponent<RectTransform>();
				var pos = panelRect.transform.position;
				var posY = pos.y + (cHalf - panelRect.pivot.y) * _scaler.scaleFactor * panelRect.sizeDelta.y;
				SetPanelWindow(new Vector3(panelRect.transform.position.x, posY, 0f), panelRect.sizeDelta + _windowSizeOffset, 60f);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _ticketPrice, cHalf);
				yield return WaitForTap();

				ResetPanelWindow();
				yield return HideArrow();

				OnCancel();
			}
			#endregion
			#region Choose contacts

			if (_startStep == 5)
			{
				AppRoot.LogScreen("Tutorial_finance_6_contacts");
				yield return ShowStep(_selectedTutorial, 5);

				// The confirm-contract popup appears only if the local record is not yet
				// completed. FinishTutorial and the state switch run in both cases.
				if (_dataController.User.TutorialStates[ETutorialState.Finance].IsCompleted == false)
				{
					AppRoot.LogScreen("Tutorial_finance_7_confirm_contract");
					yield return ShowPopup(_selectedTutorial, 6);

					SetPanelWindow(_contractObject, cArrowAngleRight);
					SetButtonAsTap(_confirmButton);

					yield return ShowArrow(UiAnimationController.EMoveDirection.Right, _confirmButton, cHalf);

					_skipButton.SetActive(false);

					yield return WaitForTap();

					ResetPanelWindow();
					yield return HideArrow();
					yield return HidePopup(_selectedTutorial, 6);

					_onContractClicked();
				}

				FinishTutorial(_selectedTutorial, state =>
				{
					SwitchToState<FinanceRootState>();
				});
			}

			#endregion
		}

		#endregion

		#region Shop

		/// <summary>
		/// Each shop variant needs its own TutorialFlow method so StartTutorial can find it by
		/// name, and each runs the shared shop flow.
		/// </summary>
		private IEnumerator TutorialFlowShopSc()
		{
			yield return TutorialFlowShop();
		}

		private IEnumerator TutorialFlowShopHc()
		{
			yield return TutorialFlowShop();
		}

		private IEnumerator TutorialFlowShopBoosters()
		{
			yield return TutorialFlowShop();
		}

		private IEnumerator TutorialFlowTooltips()
		{
			yield return ShowStep(_selectedTutorial, 0);

			FinishTutorial(_selectedTutorial);
			OnCancel();
		}

		/// <summary>
		/// Runs the section matching the start step. Every step, including step 0, falls through to
		/// finishing the tutorial and closing.
		/// </summary>
		private IEnumerator TutorialFlowShop()
		{
			if(_startStep == 0)
			{
				_skipButton.SetActive(true);
				yield return ShowStep(_selectedTutorial, 0);
			}

			if(_startStep == 1)
			{
				_skipButton.SetActive(true);
				yield return ShowPopup(_selectedTutorial, 1);
				SetPanelWindow(_hcItem, _windowSizeOffset, 80f);
				SetButtonAsTap(_hcButton);
				// The extra arrow offset is (0, 50·1.5·0.5) = (0, 37.5) reference units before
				// ShowArrow scales it.
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _hcButton, cHalf, new Vector2(0, _windowSizeOffset.y) * 1.5f * cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 1);
			}

			if(_startStep == 2)
			{
				_skipButton.SetActive(true);
				yield return ShowPopup(_selectedTutorial, 2);
				SetPanelWindow(_healthBooster, _windowSizeOffset, 80f);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 2);
				ResetPanelWindow();
				yield return ShowPopup(_selectedTutorial, 3);
				SetPanelWindow(_moraleBooster, _windowSizeOffset, 80f);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 3);
				ResetPanelWindow();
			}

			FinishTutorial(_selectedTutorial);
			OnCancel();
		}

		#endregion

		#region Team

		private IEnumerator TutorialFlowTeam()
		{
			#region Start

			if(_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_team_1_start");
				yield return ShowStep(_selectedTutorial, 0);

				AppRoot.LogScreen("Tutorial_team_2_logo");
				yield return ShowPopup(_selectedTutorial, 1);
				SetButtonAsTap(_teamLogo);
				SetPanelWindow(_teamLogo, _windowSizeOffset * 1.5f, 80f);
				// The arrow is pushed left by 37.5 reference units so it clears the enlarged
				// window.
				yield return ShowArrow(UiAnimationController.EMoveDirection.Right, _teamLogo, cHalf, new Vector2(-_windowSizeOffset.x, 0) * 1.5f * cHalf);
				yield return WaitForTap();

				_onFormClicked();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 1);
				OnCancel();
			}


			#endregion

			#region Perfect logo

			if(_startStep == 2)
			{
				AppRoot.LogScreen("Tutorial_team_3_perfect_logo");
				yield return ShowPopup(_selectedTutorial, 2);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 2);
				
				AppRoot.LogScreen("Tutorial_team_4_kit");
				yield return ShowPopup(_selectedTutorial, 3);
				SetButtonAsTap(_teamForm);
				SetPanelWindow(_teamForm, _windowSizeOffset * 1.5f, 80f);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Right, _teamForm, cHalf, new Vector2(-_windowSizeOffset.x, 0) * 1.5f * cHalf);
				yield return WaitForTap();

				_onLogoClicked();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 3);
				OnCancel();
			}


			#endregion

			#region Players + Strategy

			// The skip button is hidden before the last tap of this section, just before the
			// tutorial is marked finished.
			if(_startStep == 4)
			{
				AppRoot.LogScreen("Tutorial_team_5_perfect_kit");
				yield return ShowStep(_selectedTutorial, 4);

				AppRoot.LogScreen("Tutorial_team_6_players");
				yield return ShowPopup(_selectedTutorial, 5);
				SetPanelWindow(_teamPlayersButton);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Left, _teamPlayersButton, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 5);

				AppRoot.LogScreen("Tutorial_team_7_strategy");
				yield return ShowPopup(_selectedTutorial, 6);
				SetPanelWindow(_teamStrategyButton);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Left, _teamStrategyButton, cHalf);
				_skipButton.SetActive(false);
				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 6);

				FinishTutorial(_selectedTutorial);
				OnCancel();
			}

			#endregion
		}

		#endregion

		#region Training

		private IEnumerator TutorialFlowTraining()
		{
			#region Intro

			if(_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_training_1_start");
				yield return ShowStep(_selectedTutorial, 0);

				AppRoot.LogScreen("Tutorial_training_2_add_player");
				yield return ShowPopup(_selectedTutorial, 1);
				SetButtonAsTap(_trainingButton);
				SetPanelWindow(_trainingSlot, _windowSizeOffset, 60f);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _trainingButton, cHalf);
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 1);
				_onTrainingSlotClicked();

				OnCancel();
			}

			#endregion

			#region Indicators

			if(_startStep == 2)
			{
				AppRoot.LogScreen("Tutorial_training_3_indicator");
				yield return ShowPopup(_selectedTutorial, 2);
				SetButtonAsTap(_trainingPlayer);
				SetPanelWindow(_trainingPlayer, _windowSizeOffset, 105);
				// Aims the arrow at the window object placed over the player by the line above,
				// not at the player itself.
				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, _windowObj.gameObject, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 2);
				_onTrainingPlayerClicked();
				OnCancel();
			}

			#endregion

			#region Learning

			if(_startStep == 3)
			{
				AppRoot.LogScreen("Tutorial_training_4_learn");
				yield return ShowPopup(_selectedTutorial, 3);
				SetButtonAsTap(_skillButtonObject);
				SetPanelWindow(_skillObject, _windowSizeOffset, cArrowAngleRight);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, _skillButtonObject, cHalf);
				yield return WaitForTap();

				yield return HidePopup(_selectedTutorial, 3);

				_onSkillClicked();
				OnCancel();
			}

			#endregion

			#region Accelerate

			if(_startStep == 4)
			{
				AppRoot.LogScreen("Tutorial_training_5_start_training");
				yield return ShowPopup(_selectedTutorial, 4);
				SetButtonAsTap(_trainingButton);
				SetPanelWindow(_trainingSlot, _windowSizeOffset, 60f);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _trainingButton, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				_onTrainingSlotClicked();
				yield return HidePopup(_selectedTutorial, 4);

				AppRoot.LogScreen("Tutorial_training_6_accelerate");
				yield return ShowPopup(_selectedTutorial, 5);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _trainingButton, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				_onTrainingSlotClicked();
				yield return HidePopup(_selectedTutorial, 5);

				AppRoot.LogScreen("Tutorial_training_7_accept");
				yield return ShowPopup(_selectedTutorial, 6);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Down, _trainingButton, cHalf);
				yield return WaitForTap();
				yield return HideArrow();
				_onTrainingSlotClicked();
				yield return HidePopup(_selectedTutorial, 6);

				// Turns off the button's raycasts so the last popup advances on a tap anywhere.
				SetButtonAsTap(false, Vector3.zero, Vector2.zero);

				yield return ShowPopup(_selectedTutorial, 7);
				SetPanelWindow(_trainingLock, _windowSizeOffset, 60f);

				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 7);
				_skipButton.SetActive(false);

				// Switches to the training root state after the save responds.
				FinishTutorial(_selectedTutorial, state =>
				{
					SwitchToState<TrainingRootState>();
				});
			}
			#endregion
		}

		#endregion

		#region Stadium

		private IEnumerator TutorialFlowStadium()
		{
			#region Start

			if (_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_stadium_1_start");
				yield return ShowStep(_selectedTutorial, 0);

				// The name panel is highlighted, made tappable and pointed at before its popup
				// appears.
				SetPanelWindow(_namePanel);
				SetButtonAsTap(_namePanel);

				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, _editButton, cHalf);

				AppRoot.LogScreen("Tutorial_stadium_2_name");
				yield return ShowPopup(_selectedTutorial, 1);

				yield return WaitForTap();
				yield return HideArrow();
				yield return HidePopup(_selectedTutorial, 1);

				_onChangeNameClicked();

				OnCancel();
			}

			#endregion
			#region Perfect name

			// The skip button is hidden for this last stadium step, which ends by marking the
			// tutorial finished.
			if (_startStep == 2)
			{
				_skipButton.SetActive(false);

				AppRoot.LogScreen("Tutorial_stadium_4_perfect_name");
				yield return ShowStep(_selectedTutorial, 2);
				FinishTutorial(_selectedTutorial);
				OnCancel();
			}

			#endregion
		}

		#endregion

		#region Career

		/// <summary>
		/// A single linear flow that ignores the start step and highlights four buttons in turn.
		/// </summary>
		private IEnumerator TutorialFlowCareer()
		{
			_skipButton.SetActive(true);

			AppRoot.LogScreen("Tutorial_career_1_start");
			yield return ShowStep(_selectedTutorial, 0);
			AppRoot.LogScreen("Tutorial_career_2_schedule");
			yield return ShowPopup(_selectedTutorial, 1);
			SetPanelWindow(_scheduleButton);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 1);

			AppRoot.LogScreen("Tutorial_career_3_group");
			yield return ShowPopup(_selectedTutorial, 2);
			SetPanelWindow(_groupButton);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 2);

			AppRoot.LogScreen("Tutorial_career_4_playoff");
			yield return ShowPopup(_selectedTutorial, 3);
			SetPanelWindow(_playOffButton);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 3);

			AppRoot.LogScreen("Tutorial_career_5_friendly");
			yield return ShowPopup(_selectedTutorial, 4);
			SetPanelWindow(_friendlyButton);
			_skipButton.SetActive(false);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 4);

			FinishTutorial(_selectedTutorial);
			OnCancel();
		}

		#endregion

		#region Auction

		/// <summary>
		/// Ignores the start step. Containers are shown in the order 1, 3, 2, so the sell highlight
		/// uses container 3 and free agents uses container 2.
		/// </summary>
		private IEnumerator TutorialFlowAuction()
		{
			_skipButton.SetActive(true);

			AppRoot.LogScreen("Tutorial_transfer_1_start");
			yield return ShowStep(_selectedTutorial, 0);
			AppRoot.LogScreen("Tutorial_transfer_2_auction");
			yield return ShowPopup(_selectedTutorial, 1);
			SetPanelWindow(_auctionButton, 100f);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 1);

			AppRoot.LogScreen("Tutorial_transfer_3_free_agent");
			yield return ShowPopup(_selectedTutorial, 3);
			SetPanelWindow(_sellButton);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 3);

			AppRoot.LogScreen("Tutorial_transfer_4_sell");
			yield return ShowPopup(_selectedTutorial, 2);
			SetPanelWindow(_freeAgentsButton, 100f);
			yield return WaitForTap();
			yield return HidePopup(_selectedTutorial, 2);

			_skipButton.SetActive(false);

			FinishTutorial(_selectedTutorial);
			OnCancel();
		}

		#endregion

		#region Transfer

		private IEnumerator TutorialFlowTransfer()
		{
			#region Intro

			if (_startStep == 0)
			{
				_skipButton.SetActive(true);

				AppRoot.LogScreen("Tutorial_main_1_main_menu_hello");
				yield return ShowStep(_selectedTutorial, 0);

				AppRoot.LogScreen("Tutorial_main_2_main_menu_assistance");
				yield return ShowStep(_selectedTutorial, 1);

				AppRoot.LogScreen("Tutorial_main_3_main_menu_team");
				yield return ShowPopup(_selectedTutorial, 2);
				var size = _transfersButton.sizeDelta;

				// The hole is 1.2 times the button size with radius 0.6 times its width. A
				// 200-wide button gives a 240-wide hole with radius 120.
				SetPanelWindow(_transfersButton.position, size * 1.2f, size.x * 1.2f * cHalf);
				SetButtonAsTap(_transfersButton.gameObject);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Left, _transfersButton.gameObject, 0.6f);
				yield return WaitForTap();

				_skipButton.SetActive(false);
				yield return HideArrow();
				
				// Hands taps back to the full panel before the popup hides.
				SetPanelAsTap();
				yield return HidePopup(_selectedTutorial, 2);
				// This step ends by fading out and running the transfers callback, with no
				// OnCancel.
				ShowFadingPanel(false, _goToTransfers);
			}

			#endregion

			#region Batsman tab

			if (_startStep == 4)
			{
				// Locks the toggle tab for the batsman popup; the bowlers step unlocks it first.
				_toggleTab.LockToggleTab(true);
				yield return ShowPopup(_selectedTutorial, 3);
				AppRoot.LogScreen("Tutorial_main_6_buy_batsman_tab");
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 3);
				OnCancel();
			}

			#endregion

			#region Bowlers tab

			if (_startStep == 5)
			{
				_toggleTab.LockToggleTab(false);
				yield return ShowPopup(_selectedTutorial, 4);

				AppRoot.LogScreen("Tutorial_main_4_buy_bowlers_tab");
				// The first toggle is the one highlighted, made tappable and pointed at.
				var toggleRect = _toggleTab.Toggles[0].GetComponent<RectTransform>();
				SetButtonAsTap(toggleRect.gameObject);
				SetPanelWindow(toggleRect.transform.position, toggleRect.sizeDelta * 1.1f, toggleRect.sizeDelta.y * cHalf);
				yield return ShowArrow(UiAnimationController.EMoveDirection.Up, toggleRect.gameObject, 0.55f);

				yield return WaitForTap();

				AppRoot.LogScreen("Tutorial_main_4_1_buy_bowlers");
				// After the tap, the bowler callback runs, the tab index is forced to 0 and the
				// tab is locked again.
				_clickOnBowlers();
				_toggleTab.SetToggleIndex(0);

				_toggleTab.LockToggleTab(true);

				yield return HideArrow();
				ResetPanelWindow();
				SetPanelAsTap();

				yield return HidePopup(_selectedTutorial, 4);

				yield return ShowPopup(_selectedTutorial, 5);
				AppRoot.LogScreen("Tutorial_main_5_go_batsman_tab");
				yield return WaitForTap();
				yield return HidePopup(_selectedTutorial, 5);
				OnCancel();
			}

			#endregion

			#region Choose Pack

			if (_startStep == 7)
			{
				AppRoot.LogScreen("Tutorial_main_8_card_pack");
				yield return ShowStep(_selectedTutorial, 6);

				// The team callback runs after the card-pack popup has fully hidden.
				_onTeamBought();
				OnCancel();
			}

			#endregion

			#region Final

			if (_startStep == 8)
			{
				_skipButton.SetActive(false);

				AppRoot.LogScreen("Tutorial_main_9_main_menu_all_explain");
				yield return ShowStep(_selectedTutorial, 7);
				OnCancel();
			}

			#endregion
		}

		#endregion

		#endregion

		#region Private types

		/// <summary>
		/// One highlight hole: Position is the world-space centre, Size is in reference units and
		/// Radius is the corner radius sent to the shader.
		/// </summary>
		private class SelectionInfo
		{
			public Vector3 Position { get; set; }
			public Vector2 Size { get; set; }
			public float Radius { get; set; }
		}

		#endregion
	}
}
