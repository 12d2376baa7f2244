/*
 * Runs a vertical list that shows ContentCount content items through a fixed pool of recycled UI
 * elements, with _contentIndices mapping each pool slot to the item it shows. Vertical drags
 * accumulate in _dragDelta as fractions of the canvas height. Each pass of
 * ProcessUiElementVerticalScrolling fades, scales and moves the elements, and CheckSwap rotates
 * the pool and shifts the content indices whenever the drag passes one slot spacing, after which
 * the delta restarts at zero. Releasing a drag hands over to an inertia coroutine and then to
 * OnScrollFinished, which finishes the partial step. Clicks open an item by scrolling it to the
 * top and fading the rest out, and horizontal drags slide an element off for deletion;
 * UiAnimationState, checked through IsUiStateSwitchRefused, gates every transition.
 * InitUiScrollingController must run first, since it sizes the per-slot arrays and stores the
 * animation, screen and callback objects everything else uses.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	/// <summary>
	/// Positions handled here are normalized screen coordinates, where 0.5 is the screen center and
	/// 1 a full screen size; SetObjectPosition turns them into local positions.
	/// </summary>
	public class UiScrollingController : UnityMonoBehaviour, IUiScrolling
	{
		#region Constants
		/// <summary>
		/// Normalized x of the screen center; elements rest there and a deletion drag is measured
		/// from it.
		/// </summary>
		private const float cHorizontalCenter = 0.5f;
		private const int cInertiaLevel = 4; // The more is this value the less precision the swipe will have regarding current screen height.
		private const int cFirstUiElementIndex = 0;
		/// <summary>
		/// Normalized horizontal distance from the center that a released element must exceed to be
		/// deleted; below it the element slides back.
		/// </summary>
		private const float cDeletionDragLimit = 0.15f;
		/// <summary>
		/// Inertia stops once its per-frame value falls below the initial value divided by this,
		/// e.g. a start of 0.348 stops under 0.000348.
		/// </summary>
		private const float cInertiaDragPrecision = 1000f; // The higher the value the more precision on drag release will have.
		private const float cInertiaSensitivity = 0.17f; // How quick is inertia coming back to 0. (the higher the more time it lasts)
		/// <summary>
		/// Coroutine name used with the string overloads of StartCoroutine and StopCoroutine, so
		/// OnUiElementDown can stop the inertia that OnDragEnded started; Unity stops a coroutine
		/// by name only if it was started by that name.
		/// </summary>
		private const string cInertialScrollCoroutine = "ProcessInertialScrolling";
		private const float cPivotPosition = 0.5f; 
		/// <summary>
		/// Used in ProcessUiElementCounter when the top content index exceeds ContentCount: with
		/// ContentCount 5 and index 7 the start index becomes 2 * 5 - 7 = 3.
		/// </summary>
		private const int cPositiveCountModifier = 2; // The value which is multiplied with ContentCount to assure positive values
		private const float cFloatTolerance = 0.001f; // The value used for precision loss on float comparisons 
		#endregion

		#region Fieds
		private IUiAnimationAlternative _uiAnimationController;
		private ISoundsController _soundsController;

		/// <summary>
		/// Pool of element objects in on-screen order, index 0 being the top slot; scrolling
		/// rotates this order instead of recreating objects.
		/// </summary>
		private List<IUIScrollingElement> _uiElements;
		/// <summary>
		/// Element under the current horizontal drag, set in OnDrag and used by the deletion steps
		/// until it is parked at the bottom.
		/// </summary>
		private IUIScrollingElement _deletingUiElement;
		/// <summary>
		/// Callback hooks; each hook is checked for null before use, but the object itself must be
		/// set.
		/// </summary>
		private EventProcessors _eventProcessors;

		private GameObject _contentPanel;
		private GameObject _secondContentPanel;
		private Canvas _canvas;
		private Color[] _uiBackgroundColors;
		/// <summary>
		/// Buffer of the last cInertiaLevel vertical drag deltas, newest at the end, filled by
		/// CalculateScrollingInertia.
		/// </summary>
		private float[] _inertialDelta;
		/// <summary>
		/// Normalized y of each slot: the top position minus index times DragLimit.
		/// </summary>
		private float[] _uiElementPosition;
		/// <summary>
		/// Content item shown by each pool slot, kept consecutive modulo ContentCount by
		/// ProcessUiElementCounter, e.g. [8, 9, 0, 1] for ten items.
		/// </summary>
		private int[] _contentIndices;
		/// <summary>
		/// Background color index per slot, advanced by RecalculateUiElementColors.
		/// </summary>
		private int[] _colorIndices;
		/// <summary>
		/// Size used to scale normalized positions, taken once from InitScrollingData.
		/// </summary>
		private Vector2 _currentScreenSize;
		private float _topUiElementPosition;
		private float _uiElementHeight;
		/// <summary>
		/// Drag in fractions of the canvas pixel height. y drives vertical scrolling and is reset
		/// to 0 on each pool swap; x holds only the latest horizontal event.
		/// </summary>
		private Vector2 _dragDelta;
		/// <summary>
		/// Chosen at the start of a gesture in SetDragDirection and kept until it ends.
		/// </summary>
		private bool _isVerticalDrag;
		private int _lastUiElementIndex;
		/// <summary>
		/// When set, elements are stacked by their current animated sizes instead of fixed slot
		/// positions.
		/// </summary>
		private bool _useScaleScrolling;
		/// <summary>
		/// Set while ShowUiElements runs its fade, so a second show or hide call made meanwhile is
		/// ignored.
		/// </summary>
		private bool _isAnimating;
		private bool _isDragSet; // Marks the scroll item text change on first drag

		/// <summary>
		/// Pool slot of the element last opened; CloseUiElementContent scrolls back by this many
		/// steps when RevertPositionAfterClosing is set.
		/// </summary>
		private int _openedElementPosition;
		/// <summary>
		/// Cleared by any vertical drag and set on closing; decides whether closing scrolls back
		/// one extra step.
		/// </summary>
		private bool _justOpened;
		#endregion

		#region Fields / Animation parameters
		private float _moveTime  = 0.3f;
		private float _animationDelay = 0.05f;
		private float _animationTime = 0.1f;
		private float _longAnimationTime = 0.3f;
		private float _uiOverlapModifier = 0.87f; // Represents a px difference to overlap top ui element with next one (multiplied by element height)
		#endregion

		#region Fields / Configuration
		/// <summary>
		/// Defaults that InitUiScrollingController overwrites from its parameters, so deletion ends
		/// up off unless enableDeletion is passed.
		/// </summary>
		private bool _deletionEnabled = true;
		private bool _defaultContentContainer = true;
		private bool _openContentOnClick = true;
		private bool _enableScrollingThrough = true;
		private bool _enableOrderNormalization = true;

		/// <summary>
		/// Direction for step scrolling; Nearest adds no initial push, so the current sign of the
		/// drag decides.
		/// </summary>
		public enum EScrollDirection
		{
			Up,
			Down,
			Nearest
		}

		/// <summary>
		/// Current phase of the list; IsUiStateSwitchRefused reads it to decide which transitions
		/// may start.
		/// </summary>
		public enum EUiAnimationState
		{
			Idle,
			Animating,
			Scrolling,
			InertiaScrolling,
			OpeningContent,
			ViewingContent,
			DeletingUiElement,

			// States the screens set while they animate the list themselves: none of them lets
			// the list scroll or open
			Busy, Processing, Disabled, BlockInput, InputLock, InActive, InProgress, Move, Moving,
			LeftMove, Show, Hide, Closing, Ending, EntryAnimation, AppearanceAnimation,
			AnimationStartShowUi, StartAnimation, EndAnimation, OnEndAnimation, TRANSITION,
			ANIMATION_VIA_PARENT, SceneStarting, SceneEnded, ElementsDown, OnHolding, DragEnd,
			SnapAnimation,

			// The list's own states under the names some screens use
			Iddle = Idle, IDLE = Idle, ForceIddle = Idle, AnimationIdle = Idle, IdleMove = Idle,
			None = Idle, NONE = Idle, Active = Idle, Listening = Idle, INTERACTABLE = Idle,
			ElementOpening = OpeningContent,
			ContentOpened = ViewingContent, Opened = ViewingContent, OpenedElementContent = ViewingContent,
			FullScreen = ViewingContent
		}
		#endregion
		#region Properties
		/// <summary>
		/// Written both here and by outside screens; any value outside the core states also blocks
		/// deletion and inertia.
		/// </summary>
		public EUiAnimationState UiAnimationState {get; set;}
		/// <summary>
		/// Number of content items. Pool slots show indices modulo this, and zero leaves the
		/// indices untouched in ProcessUiElementCounter.
		/// </summary>
		public int ContentCount { get; set; }
		/// <summary>
		/// One slot spacing in normalized height, e.g. element height 0.2 and overlap 0.87 give
		/// 0.174; a drag reaching it triggers a pool swap.
		/// </summary>
		private float DragLimit { get{ return _uiElementHeight * _uiOverlapModifier; }}
		/// <summary>
		/// True when element 0 holds the top slot. False after a downward swap: element 0 then sits
		/// above the list with its scale and alpha tied to the drag, and each other element takes
		/// the slot of the index before it. MoveTopUiElementDown restores the true arrangement.
		/// </summary>
		public bool IsScrollDown { get; private set; }
		public int ContentCountLimit {get; set;}
		/// <summary>
		/// When set, closing content scrolls the list back up by the opened element's slot count.
		/// </summary>
		public bool RevertPositionAfterClosing {get;set;}
		#endregion

		/// <summary>
		/// The Fill calls come first because the slot loop needs the pool list and ContentCount
		/// from the element data, and DragLimit needs the overlap from the animation data. Example:
		/// top 0.8 and DragLimit 0.174 give slot positions 0.8, 0.626, 0.452 and so on.
		/// </summary>
		public void InitUiScrollingController(InitAnimationData animData,
                                              InitUiElementData elementData,
                                              InitScrollingData scrollData,
                                              InitColorData colorData,
                                              EventProcessors eventProcessors,
											  bool enableDeletion = false,
											  bool enableColorChange = false,
											  bool defaultContentContainer = true,
											  bool openContent = true,
											  bool enableScrollThrough = true,
											  bool useScaleScrolling = false,
											  bool enableOrderNormalization = true)
		{
			FillAnimationData(animData);
			FillUiElementData(elementData);
			FillUiScrollingData(scrollData);
			_eventProcessors = eventProcessors;
			FillColorData(colorData);
			_deletionEnabled = enableDeletion;
			_defaultContentContainer = defaultContentContainer;
			_openContentOnClick = openContent;
			_enableScrollingThrough = enableScrollThrough;
			_useScaleScrolling = useScaleScrolling;
			_enableOrderNormalization = enableOrderNormalization;

			// Pool size is read here; each array below gets one entry per pool element.
			_lastUiElementIndex = _uiElements.Count - 1;
			_colorIndices = new int[_uiElements.Count];
			_contentIndices = new int[_uiElements.Count];
			_uiElementPosition = new float[_uiElements.Count];

			IsScrollDown = true;

			// Set UiElement_[0] to 0th index, UiElement_[1] to 1st index etc... and other to new object
			for(int i = 0; i < _uiElements.Count; i++)
			{
				// Colors cycle through the palette: with 3 colors the slots get 0, 1, 2, 0 and so
				// on.
				_colorIndices[i] = i % _uiBackgroundColors.Length;
				_uiElementPosition[i] = _topUiElementPosition - (i * DragLimit);

				// With no content the indices stay 0; otherwise slot i shows item i wrapped, e.g.
				// 4 items and 6 slots give 0, 1, 2, 3, 0, 1.
				if(ContentCount > 0)
				{
					_contentIndices[i] = i % ContentCount;
				}
			}

			// Inertialt initialization
			_inertialDelta = new float[cInertiaLevel];
			for(int i = 0; i < cInertiaLevel; i++)
			{
				_inertialDelta[i] = 0;
			}
		}

		/// <summary>
		/// Replaces the pool by reference and then runs the callback; the per-slot arrays keep the
		/// sizes set during initialization.
		/// </summary>
		public void SetUiElements(List<IUIScrollingElement> elements, Action callback)
		{
			_uiElements = elements;
			callback();
		}

		/// <summary>
		/// Swaps in another content source and hands back the current count and index array so the
		/// caller can restore them later. Arrays are exchanged by reference, and the new array
		/// becomes the per-slot index array.
		/// </summary>
		public void ChangeContentSource(out int currentCount, out int[] currentIndexes, int newCount, int[] newIndexes)
		{
			currentCount = ContentCount;
			currentIndexes = _contentIndices;
			ContentCount = newCount;
			_contentIndices = newIndexes;
		}

		#region IUiScrolling
		/// <summary>
		/// Returns without changing state when scrolling is refused, or when items are fewer than
		/// pool slots and deletion is off; in that second case the vertical branch would return
		/// anyway.
		/// </summary>
		public void OnDrag(BaseEventData data)
		{
			if(IsUiStateSwitchRefused(EUiAnimationState.Scrolling) || ((ContentCount < _uiElements.Count) && !_deletionEnabled))
			{
				return;
			}

			var pointerData = data as PointerEventData;

			if(pointerData != null)
			{
				// The direction is decided only while Idle, so the first event of a gesture fixes
				// it.
				SetDragDirection(pointerData);

				if(!_isVerticalDrag)
				{
					// Only this event's x delta is kept and added to the element's current
					// position. The element under the pointer becomes the deletion candidate, with
					// slot 0 as the fallback when the pointer's object is not in the pool.
					CalculateDragDelta(pointerData, true);

					var index = GetUiElementIndex(data.selectedObject);
					_deletingUiElement =_uiElements[index];

					ProcessUiElementHorizontalScrolling();
				}
				else
				{
					// With scrolling through off the list stops at its ends: no downward pointer
					// motion once the top slot shows the last item, and no upward motion once the
					// bottom slot shows the first.
					if(!_enableScrollingThrough && (_contentIndices[0] == ContentCount - 1) && (pointerData.delta.y < 0))
					{
						return;
					}
					if(!_enableScrollingThrough && (_contentIndices[_contentIndices.Length - 1] == 0) && (pointerData.delta.y > 0))
					{
						return;
					}
					// Fewer items than pool slots: the list fits on screen and does not scroll.
					if(ContentCount < _lastUiElementIndex + 1)
					{
						return;
					}
					// Texts are refreshed once at the start of each vertical gesture; OnDragEnded
					// clears the flag.
					if(!_isDragSet)
					{
						SetUiElementText(false, false);
						_isDragSet = true;
					}

					_justOpened = false;

					// The delta is accumulated before the inertia buffer takes this event and
					// before the elements are repositioned from it.
					CalculateDragDelta(pointerData);
					CalculateScrollingInertia(pointerData);
					ProcessUiElementVerticalScrolling();
				}
			}

			// Set even when the event is not pointer data, so later events keep passing the
			// Scrolling check.
			UiAnimationState = EUiAnimationState.Scrolling;
		}

		/// <summary>
		/// Wraps every slot's content index into the new range before storing the count, e.g. index
		/// 7 with a new count of 5 becomes 2. newContentCount must be positive, since the modulo
		/// divides by it.
		/// </summary>
		public void SetContentCount(int newContentCount)
		{
			for(var i = 0; i < _contentIndices.Length; i++)
			{
				_contentIndices[i] = _contentIndices[i] % newContentCount;
			}

			ContentCount = newContentCount;
		}

		/// <summary>
		/// Vertical gestures go on to inertia, or straight to a snap when scrolling through is off,
		/// since IsUiStateSwitchRefused then always refuses inertia. Horizontal gestures either
		/// slide the element back to center or delete it.
		/// </summary>
		public void OnDragEnded()
		{
			if(_isVerticalDrag)
			{
				_isDragSet = false;

				if(IsUiStateSwitchRefused(EUiAnimationState.InertiaScrolling))
				{
					if(!_enableScrollingThrough)
					{
						StartCoroutine(OnScrollFinished(EScrollDirection.Nearest));
					}
				}
				else
				{
					// Started by name so that OnUiElementDown can stop it.
					StartCoroutine(cInertialScrollCoroutine);
				}
			}
			else if(!IsUiStateSwitchRefused(EUiAnimationState.DeletingUiElement))
			{
				// Distance in normalized x from the center: an element released at 0.6 is 0.1 away
				// and slides back, while one at 0.7 is deleted.
				var position = _uiAnimationController.GetObjectPosition(_deletingUiElement.UiGameObject);
				var deltaX = Mathf.Abs(position.x - cHorizontalCenter);

				if(deltaX < cDeletionDragLimit)
				{
					UiAnimationState = EUiAnimationState.Animating;
					_uiAnimationController.MoveObject(_deletingUiElement.UiGameObject, _animationTime, cHorizontalCenter, position.y, () =>
                    {
						UiAnimationState = EUiAnimationState.Idle;
					});
				}
				else
				{
					ProcessDeleteUiElement();
				}
			}
		}

		/// <summary>
		/// Reports the clicked slot and its content index even when opening is refused; an object
		/// not in the pool reports slot 0 with content 0.
		/// </summary>
		public void OnUiElementClicked(BaseEventData data)
		{
			var pos = 0;
			var count = 0;

			foreach(var uiElement in _uiElements)
			{
				if(uiElement.UiGameObject == data.selectedObject)
				{
					pos = _uiElements.IndexOf(uiElement);
					count = _contentIndices[pos];
					break;
				}
			}

			if(_eventProcessors.OnUiElementClicked != null)
			{
				_eventProcessors.OnUiElementClicked(pos, count);
			}

			if(!_openContentOnClick || IsUiStateSwitchRefused(EUiAnimationState.OpeningContent))
			{
				return;
			}

			// Idle opens the clicked element and ViewingContent closes the open one. The state
			// becomes OpeningContent either way, and the callbacks at the end of each animation
			// set the final state.
			switch(UiAnimationState)
			{
				case EUiAnimationState.Idle:
					OpenUiElementContent(data);
				break;

				case EUiAnimationState.ViewingContent:
					CloseUiElementContent();
				break;
			}

			UiAnimationState = EUiAnimationState.OpeningContent;
		}

		public void MoveTopUiElementDown()
		{
			MoveTopUiElementDown(false);
		}

		/// <summary>
		/// Moves element 0 to the bottom, returning the pool from the shifted arrangement to the
		/// true one. With the check on, it does nothing and returns false while element 0 is scaled
		/// above one half, that is, visibly in the list.
		/// </summary>
		public bool MoveTopUiElementDown(bool checkForHiddenElement)
		{
			if(checkForHiddenElement && (_uiElements[0].UiTransform.localScale.y > 0.5f))
			{
				return false;
			}

			var current = _uiElements[0];
			// With time 0 the fade coroutine's loop never runs, so alpha 1 is set at once, before
			// StartCoroutine returns.
			FadeUiElement(_uiElements[_uiElements.Count - 1].UiCanvasGroup, 0, 1);
			SetObjectPosition(current.UiTransform, cHorizontalCenter, _uiElementPosition[_uiElements.Count - 1]);
			_uiElements.RemoveAt(0);
			_uiElements.Add(current);
			current.UiTransform.localScale = Vector3.one;
			// The first sibling draws behind the others, so the moved element appears beneath its
			// neighbours.
			current.UiTransform.SetAsFirstSibling();
			IsScrollDown = true;
			// Content indices advance by one to match the rotation, e.g. [9, 0, 1, 2] becomes [0,
			// 1, 2, 3] for ten items.
			ProcessUiElementCounter(true, false);
			RecalculateUiElementColors();
			return true;
		}

		/// <summary>
		/// A press during inertia stops it and clears the buffer, so an immediate release carries
		/// no old speed. The state returns to Scrolling, so a new drag continues and a release ends
		/// the gesture normally.
		/// </summary>
		public void OnUiElementDown()
		{
			if(UiAnimationState == EUiAnimationState.InertiaScrolling)
			{
				StopCoroutine(cInertialScrollCoroutine);
				for(var i = 0; i < cInertiaLevel; i++)
				{
					_inertialDelta[i] = 0;
				}
				UiAnimationState = EUiAnimationState.Scrolling;
			}
		}

		/// <summary>
		/// A press released without a drag still ends the gesture, so a press that stopped inertia
		/// leads to the usual snap.
		/// </summary>
		public void OnUiElementUp()
		{
			if(UiAnimationState == EUiAnimationState.Scrolling)
			{
				OnDragEnded();
			}
		}

		/// <summary>
		/// Canvas groups in pool order, optionally without the top or bottom one and reversed on
		/// request; excluding both ends needs at least two pool elements.
		/// </summary>
		public CanvasGroup[] GetUiElementsCanvasGroups(bool includeFirst = true, bool includeLast = true, bool inversed = false)
		{
			var cgs = _uiElements.Select(t => t.UiCanvasGroup).ToList();

			if(!includeFirst)
			{
				cgs.RemoveAt(0);
			}
			if(!includeLast)
			{
				cgs.RemoveAt(cgs.Count - 1);
			}
			if(inversed)
			{
				cgs.Reverse();
			}

			return cgs.ToArray();
		}
		#endregion

		#region Animation methods
		/// <summary>
		/// An empty or missing pool runs the callback at once and plays no sound.
		/// </summary>
		public void ShowUiElements(bool show, bool includingFirst, bool endScene, bool isPlaySound, Action callback = null)
		{
			if((_uiElements == null) || (_uiElements.Count == 0))
			{
				if(callback != null)
				{
					callback();
				}

				return;
			}

			ShowUiElements(show, includingFirst, endScene, callback);

			if(isPlaySound)
			{
				if(show)
				{
					_soundsController.PlayWindowAppearSound();
				}
				else
				{
					_soundsController.PlayWindowDisappearSound();
				}
			}
		}

		/// <summary>
		/// Show moves elements into place from below and fades them in. Hide moves them down and
		/// fades them out in reverse order. The callback runs after the staggered fade, which also
		/// clears _isAnimating.
		/// </summary>
		public void ShowUiElements(bool show, bool includingFirst, bool endScene, Action callback)
		{
			if(_isAnimating)
			{
				return;
			}

			if(_uiElements == null)
			{
				Debug.LogWarning("UI elements are NULL");
				Helper.Callback.Invoke(callback);

				return;
			}

			Action clb = () =>
			{
				_isAnimating = false;

				if(callback != null)
				{
					callback();
				}
			};

			_isAnimating = true;

			var editionModifier = show ? 1 : -1;
			var elementIterator = includingFirst ? cFirstUiElementIndex : 1;
			var alphaLevel = show ? 1 : 0;
			// Only one element beyond the content is moved: 6 pool elements and 3 items move
			// indices 0 to 3, and with 6 or more items all 6 move.
			var move_count = ContentCount >= _uiElements.Count ? _uiElements.Count : ContentCount + 1;
			var movedObjects = new List<GameObject>();

			for(var i = elementIterator; i < move_count; i++)
			{
				// Raycasts follow visibility, so hidden elements cannot be clicked.
				_uiElements[i].UiCanvasGroup.blocksRaycasts = show;
				movedObjects.Add(_uiElements[i].UiGameObject);
			}

			if(_eventProcessors.ProcessShadow != null)
			{
				_eventProcessors.ProcessShadow(show && includingFirst && (ContentCount > 0));
			}
			// At scene end a shifted pool first returns to the true arrangement, so the slot
			// positions used below match.
			if(endScene && !IsScrollDown)
			{
				MoveTopUiElementDown();
			}

			if(show)
			{
				for(var i = 0; i < movedObjects.Count; i++)
				{
					// If first is excluded, must go next index
					var iter = i + (includingFirst ? cFirstUiElementIndex : 1);
					// Each element starts _topUiElementPosition below its slot, the same distance
					// the group move below is given.
					var dest = _uiElementPosition[iter] - _topUiElementPosition;
					SetObjectPosition(movedObjects[i].transform, cHorizontalCenter, dest);
				}
			}
			else
			{
				if(!endScene)
				{  // Invert order in case the last element remains visible
					movedObjects.RemoveAt(movedObjects.Count - 1);
				}

				// Reversed so the bottom element starts moving first.
				movedObjects.Reverse();
			}

			_uiAnimationController.MoveObjectGroup(_animationTime,
                                                   _animationDelay,
                                                   0f,
                                                   _topUiElementPosition * editionModifier,
                                                   movedObjects.ToArray());

			// The bottom element's group fades only at scene end. With three groups, delay 0.05
			// and time 0.3, the fades start at 0, 0.05 and 0.1 s and the callback runs at 0.5 s.
			FadeUiElementGroup(_longAnimationTime, _animationDelay, alphaLevel, clb, GetUiElementsCanvasGroups(includingFirst, endScene, !show));
		}

		public void FadeUiElementGroup(float time, float delay, float targetAlphaLevel, Action callback, params CanvasGroup[] uiElements)
		{
			StartCoroutine(ProcessUiElementGroupFade(time, delay, targetAlphaLevel, callback, uiElements));
		}

		public void FadeUiElement(CanvasGroup uiElement, float time, float targetAlphaLevel, Action callback = null)
		{
			StartCoroutine(ProcessUiElementFade(uiElement, time, targetAlphaLevel, callback));
		}
		#endregion

		/// <summary>
		/// The visible set drops one end of the pool: the bottom in the true arrangement and the
		/// top in the shifted one, so [4, 5, 6, 7] gives [4, 5, 6] or [5, 6, 7]. Without the flag
		/// the live array is returned, so changes to it change the list.
		/// </summary>
		public int[] GetContentIndexes(bool visibleOnly = false)
		{
			if(visibleOnly)
			{
				var begin = IsScrollDown ? 0 : 1;
				var indexes = new int[_contentIndices.Length - 1];

				for(var i = begin; i < indexes.Length + begin; i++)
				{
					indexes[i - begin] = _contentIndices[i];
				}

				return indexes;
			}
			else
			{
				return _contentIndices;
			}
		}

		/// <summary>
		/// Normalized to local: on a 1080 by 1920 screen, (0.5, 0.75) becomes (0, 480).
		/// </summary>
		public void SetObjectPosition(Transform objTransform, float x, float y)
		{
			// Screen center is [0,0] - Transform position is from center of screen
			var posX = (_currentScreenSize.x * (x - cHorizontalCenter));
			var posY = (_currentScreenSize.y * (y - cHorizontalCenter));

			objTransform.localPosition = new Vector3(posX, posY);
		}

		/// <summary>
		/// Same conversion, then the appear sound plays.
		/// </summary>
		public void SetObjectPosition(Transform objTransform, float x, float y, bool isPlaySound)
		{
			// Screen center is [0,0] - Transform position is from center of screen
			var posX = (_currentScreenSize.x * (x - cHorizontalCenter));
			var posY = (_currentScreenSize.y * (y - cHorizontalCenter));

			objTransform.localPosition = new Vector3(posX, posY);

			_soundsController.PlayWindowAppearSound();
		}

		/// <summary>
		/// Scrolls a set number of slots as one animation and is ignored while inertia runs. The
		/// InertiaScrolling state keeps each step's OnScrollFinished from ending in Idle;
		/// ProcessScrollLimitElements sets Idle at the end.
		/// </summary>
		public void ScrollLimitElements(bool isScrollDown, int itemsToScroll, float scrollSpeed = 1.0f)
		{
			if(UiAnimationState == EUiAnimationState.InertiaScrolling)
			{
				return;
			}

			UiAnimationState = EUiAnimationState.InertiaScrolling;
			var direction = isScrollDown ? EScrollDirection.Down : EScrollDirection.Up;

			IsScrollDown = isScrollDown;

			StartCoroutine(ProcessScrollLimitElements(itemsToScroll, direction, scrollSpeed));
		}

		/// <summary>
		/// Notifies with the top slot's content index, then reverses the opening: the default
		/// container scales and fades out, the pool except its top element is shown again, and, if
		/// set, the list scrolls back up before Idle.
		/// </summary>
		public void CloseUiElementContent(Action callback = null)
		{
			if(_eventProcessors.OnCloseUiElementContent != null)
			{
				_eventProcessors.OnCloseUiElementContent(_contentIndices[0]);
			}

			if(_defaultContentContainer && (_contentPanel != null))
			{
				_uiAnimationController.ScaleObject(_contentPanel, _moveTime, false, false, null);
				_uiAnimationController.FadeObject(_contentPanel, _moveTime, 0, () =>
				{
					ShowUiElements(true, false, false, () =>
                    {
						if(RevertPositionAfterClosing)
						{
							// No extra step right after a previous close; one step is added after
							// a vertical drag or on the first close.
							var modif = (_justOpened == true ? 0 : 1);

							_justOpened = true;

							MoveNextUiElement(_openedElementPosition + modif, () =>
                            {
								UiAnimationState = EUiAnimationState.Idle;
								Helper.Callback.Invoke(callback);
							}, EScrollDirection.Up);
						}
						else
						{
							UiAnimationState = EUiAnimationState.Idle;
							Helper.Callback.Invoke(callback);
						}
					});
				});
			}
			else
			{
				// Without the default container the second panel slides out downward, after which
				// the state is Idle.
				_uiAnimationController.MoveObjectOutOfScreen(_secondContentPanel,
                                                             _animationTime,
                                                             UiAnimationController.EMoveDirection.Down, () =>
                {
					UiAnimationState = EUiAnimationState.Idle;
				});
			}
		}

		/// <summary>
		/// Moves a content item one place up or down and does nothing at the content ends. When the
		/// neighbour slot lies outside the pool, only the callback and the text refresh run.
		/// Element 2 showing item 7 moved up reports (7, 6).
		/// </summary>
		public void SwapUiElements(int elementIndex, bool up, IUiAnimationAlternative controller, Action<int, int> onSwapEnded)
		{
			var contentIndex = _contentIndices[elementIndex];
			var modifier = up ? -1 : 1;
			var newIndex = contentIndex + modifier;

			if((newIndex < 0) || (newIndex >= ContentCount))
			{
				return;
			}

			var newElementIndex = elementIndex + modifier;

			if((newElementIndex < 0) || (newElementIndex >= _uiElements.Count))
			{
				OnSwapEnded(contentIndex, newIndex, onSwapEnded);
				return;
			}

			var current = _uiElements[elementIndex];
			var target = _uiElements[elementIndex + modifier];
			var currentAlpha = current.UiCanvasGroup.alpha;
			var targetAlpha = target.UiCanvasGroup.alpha;
			var currentPosition = controller.GetObjectPosition(current.UiGameObject);
			var targetPosition = controller.GetObjectPosition(target.UiGameObject);

			// The two elements cross-fade and cross-move over the same time; the completion
			// callback of the second move ends the swap.
			controller.FadeUiElement(current.UiCanvasGroup, _longAnimationTime, target.UiCanvasGroup.alpha);
			controller.FadeUiElement(target.UiCanvasGroup, _longAnimationTime, current.UiCanvasGroup.alpha);
			controller.MoveObject(current.UiGameObject, _longAnimationTime, targetPosition.x, targetPosition.y, null);
			controller.MoveObject(target.UiGameObject, _longAnimationTime, currentPosition.x, currentPosition.y, () =>
			{
				// The objects return to their own positions and alphas. OnSwapEnded then redraws
				// every slot from the content indices, which are unchanged here, so any visible
				// change comes from what onSwapEnded does.
				var localPosition = current.UiTransform.localPosition;
				current.UiTransform.localPosition = target.UiTransform.localPosition;
				target.UiTransform.localPosition = localPosition;
				current.UiCanvasGroup.alpha = currentAlpha;
				target.UiCanvasGroup.alpha = targetAlpha;

				OnSwapEnded(contentIndex, newIndex, onSwapEnded);
			});
		}

		#region Internal methods
		private void FillAnimationData(InitAnimationData data)
		{
			_animationTime = data.AnimationTime;
			_longAnimationTime = data.LongAnimationTime;
			_animationDelay = data.AnimationDelay;
			_moveTime = data.MoveTime;
			_uiOverlapModifier = data.UiOverlap;
		}

		private void FillUiElementData(InitUiElementData data)
		{
			_topUiElementPosition = data.TopUiElementPosition;
			_uiElementHeight = data.UiElementHeight;
			_uiElements = data.UiScrollingElements;
			_contentPanel = data.ContentPanel;
			_secondContentPanel = data.SecondContentPanel;
			ContentCount = data.ContentCount;
		}

		private void FillUiScrollingData(InitScrollingData data)
		{
			_canvas = data.ScreenCanvas;
			_currentScreenSize = data.ScreenSize;
			_uiAnimationController = data.AnimationController;
			_soundsController = data.SoundsController;
		}

		private void FillColorData(InitColorData data)
		{
			_uiBackgroundColors = data.UiElementColor;
		}

		// State machine: allows animation start only if UI Controlller is in idle state else cancel
		private bool IsUiStateSwitchRefused(EUiAnimationState pendingState)
		{
			// Scrolling may start from Idle, Scrolling or InertiaScrolling. Inertia may start only
			// from Scrolling or itself, and only with scrolling through on. Opening may start from
			// Idle or ViewingContent, deletion only mid-drag in Scrolling, and Animating only from
			// Idle. Idle is never refused, and any request not listed is refused.
			switch(pendingState)
			{
				case EUiAnimationState.Animating:
					return (UiAnimationState != EUiAnimationState.Idle);

				case EUiAnimationState.DeletingUiElement:
					return (UiAnimationState != EUiAnimationState.Scrolling);

				case EUiAnimationState.Idle:
					return false;

				case EUiAnimationState.InertiaScrolling:
					return ((UiAnimationState != EUiAnimationState.Scrolling) &&
						    (UiAnimationState != EUiAnimationState.InertiaScrolling)) ||
						    !_enableScrollingThrough;

				case EUiAnimationState.OpeningContent:
					return ((UiAnimationState != EUiAnimationState.Idle) && 
						    (UiAnimationState != EUiAnimationState.ViewingContent));

				case EUiAnimationState.Scrolling:
					return ((UiAnimationState != EUiAnimationState.Idle) &&
						    (UiAnimationState != EUiAnimationState.InertiaScrolling) &&
						    (UiAnimationState != EUiAnimationState.Scrolling));

				case EUiAnimationState.ViewingContent:
					return (UiAnimationState != EUiAnimationState.OpeningContent); 
				
				default:
					return true;
			}
		}

		/// <summary>
		/// Finds the clicked slot, 0 if absent. With the default container it scrolls that many
		/// steps so the element reaches the top before MoveNextCallback; otherwise it slides the
		/// second panel in to the overlap-scaled top position.
		/// </summary>
		private void OpenUiElementContent(BaseEventData data)
		{
			var pos = 0;

			foreach(var uiElement in _uiElements)
			{
				if(uiElement.UiGameObject == data.selectedObject)
				{
					pos = _uiElements.IndexOf(uiElement);
					break;
				}
			}

			_openedElementPosition = pos;

			if(_eventProcessors.OnOpenUiElementContent != null)
			{
				_eventProcessors.OnOpenUiElementContent(pos);
			}

			if(_defaultContentContainer) // Move animation
			{
				MoveNextUiElement(pos, MoveNextCallback);
			}
			else
			{
				if(_openContentOnClick)
				{
					_uiAnimationController.MoveObject(_secondContentPanel, _animationTime, cHorizontalCenter, _topUiElementPosition * _uiOverlapModifier, () =>
                    {
						UiAnimationState = EUiAnimationState.ViewingContent;

						if(_eventProcessors.OnUiElementContentOpened != null)
						{
							_eventProcessors.OnUiElementContentOpened();
						}
					});
				}
				else
				{
					UiAnimationState = EUiAnimationState.ViewingContent;
				}
			}
		}

		/// <summary>
		/// Starts each fade one delay apart, then runs the callback delay plus time after the last
		/// start, when the last fade has ended.
		/// </summary>
		private IEnumerator ProcessUiElementGroupFade(float time,
                                                      float delay,
                                                      float targetAlphaLevel,
                                                      Action callback,
                                                      params CanvasGroup[] uiElements)
		{
			foreach(var element in uiElements)
			{
				FadeUiElement(element, time, targetAlphaLevel);
				yield return new WaitForSeconds(delay);
			}

			yield return new WaitForSeconds(delay + time);

			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Linear fade: alpha moves by (target - start) / time per second of frame time, and the
		/// exact target is set at the end. With time 0 the loop is skipped and the target is set on
		/// the first run.
		/// </summary>
		private static IEnumerator ProcessUiElementFade(CanvasGroup uiElement, float time, float targetAlphaLevel, Action callback)
		{
			var timer = 0f;
			var alphaStep = (targetAlphaLevel - uiElement.alpha) / time;
			var alphaLevel = uiElement.alpha;

			while(timer < time)
			{
				alphaLevel += alphaStep * Time.deltaTime;
				uiElement.alpha = alphaLevel;
				timer += Time.deltaTime;

				yield return null;
			}

			if(timer >= time)
			{
				uiElement.alpha = targetAlphaLevel;

				if(callback != null)
				{
					callback();
				}
			}
		}

		private void MoveNextUiElement(int pos, Action callback, EScrollDirection direction = EScrollDirection.Down)
		{
			StartCoroutine(ProcessMoveNextUiElement(pos, direction, callback));
		}

		/// <summary>
		/// Runs pos single-slot steps one after another, each waiting for the previous; with pos 0
		/// the callback runs right away.
		/// </summary>
		private IEnumerator ProcessMoveNextUiElement(int pos, EScrollDirection direction, Action callback)
		{
			for(var i = 0; i < pos; i++)
			{
				yield return StartCoroutine(OnScrollFinished(direction));
			}
			callback();
		}

		/// <summary>
		/// The push gives the drag a nonzero sign, then the drag grows by frame time times speed
		/// each frame until CheckSwap swaps and resets it to 0. At speed 1 the list moves one
		/// screen height per second, so a 0.174 step takes about 0.17 s. Nearest with a zero delta
		/// ends at once.
		/// </summary>
		private IEnumerator OnScrollFinished(EScrollDirection direction = EScrollDirection.Nearest, float scrollSpeed = 1.0f)
		{
			switch(direction)
			{
				case EScrollDirection.Up:
					_dragDelta.y -= Time.deltaTime * scrollSpeed;
				break;

				case EScrollDirection.Down:
					_dragDelta.y += Time.deltaTime * scrollSpeed;
				break;
			}

			while(Mathf.Abs(_dragDelta.y) > cFloatTolerance)
			{
				if(_dragDelta.y > 0)
				{
					_dragDelta.y += Time.deltaTime * scrollSpeed;
					ProcessUiElementVerticalScrolling();
				}
				else if(_dragDelta.y < 0)
				{
					_dragDelta.y -= Time.deltaTime * scrollSpeed;
					ProcessUiElementVerticalScrolling();
				}

				yield return null;
			}

			// Only a plain Scrolling phase ends here, first normalizing a shifted pool when order
			// normalization is on; callers that set another state, such as
			// ProcessScrollLimitElements, set the final state themselves.
			if(UiAnimationState == EUiAnimationState.Scrolling)
			{
				if(!IsScrollDown && _enableOrderNormalization)
				{
					MoveTopUiElementDown();
				}

				UiAnimationState = EUiAnimationState.Idle;
			}
		}

		/// <summary>
		/// Runs after the clicked element reaches the top: places the content panel one slot below
		/// it, brings the top element in front, and hides the rest; HideUiElementsCallback then
		/// shows the content.
		/// </summary>
		private void MoveNextCallback()
		{
			var contentPanelPosition = _topUiElementPosition - DragLimit;

			if(_contentPanel != null)
			{
				SetObjectPosition(_contentPanel.transform, cHorizontalCenter, contentPanelPosition);
			}
			
			_uiElements[0].UiTransform.SetAsLastSibling();
			ShowUiElements(false, false, false, HideUiElementsCallback);
		}

		/// <summary>
		/// Initializes content for the top slot's item, then scales and fades the panel in if there
		/// is one; either way the opened hook fires and the state becomes ViewingContent.
		/// </summary>
		private void HideUiElementsCallback()
		{
			if(_eventProcessors.OnInitUiElementContent != null)
			{
				_eventProcessors.OnInitUiElementContent(_contentIndices[0]);
			}

			if(_contentPanel != null)
			{
				_uiAnimationController.ScaleObject(_contentPanel, _longAnimationTime, true, false, null);
				_uiAnimationController.FadeObject(_contentPanel, _longAnimationTime, 1f, () =>
                {
					if(_eventProcessors.OnUiElementContentOpened != null)
					{
						_eventProcessors.OnUiElementContentOpened();
					}
					UiAnimationState = EUiAnimationState.ViewingContent;
				});
			}
			else
			{
				if(_eventProcessors.OnUiElementContentOpened != null)
				{
					_eventProcessors.OnUiElementContentOpened();
				}

				UiAnimationState = EUiAnimationState.ViewingContent;
			}
		}

		/// <summary>
		/// With deletion off every drag is vertical. Otherwise, from Idle, the larger axis of the
		/// first delta wins: (12, -3) is horizontal and (2, 9) vertical. In any other state the
		/// previous choice stands.
		/// </summary>
		private void SetDragDirection(PointerEventData data)
		{
			if(!_deletionEnabled)
			{
				_isVerticalDrag = true;
				return;
			}

			switch(UiAnimationState)
			{
				case EUiAnimationState.Idle :
					var dragDeltaX = data.delta.x;
					var dragDeltaY = data.delta.y;
					_isVerticalDrag = Mathf.Abs(dragDeltaY) > Mathf.Abs(dragDeltaX);
				break;

				default:
				break;
			}
		}

		/// <summary>
		/// Returns 0 when the object is not in the pool.
		/// </summary>
		private int GetUiElementIndex(UnityEngine.Object buttonObjext)
		{
			var pos = 0;
			for(var i = 0; i < _uiElements.Count; i++)
			{
				if(_uiElements[i].UiGameObject == buttonObjext)
				{
					pos = i;
					break;
				}
			}
			return pos;
		}

		/// <summary>
		/// Deltas are divided by the canvas pixel height, so on a 1920 px canvas a 96 px move is
		/// 0.05. Vertical deltas accumulate; a horizontal one replaces the whole vector with this
		/// event's x.
		/// </summary>
		private void CalculateDragDelta(PointerEventData data, bool onlyAxisX = false)
		{
			var height = _canvas.pixelRect.size.y;

			if(onlyAxisX)
			{
				_dragDelta = Vector2.zero;
				_dragDelta.x = (data.delta.x / height);

				return;
			}

			_dragDelta += (data.delta / height);
		}

		/// <summary>
		/// Shifts the buffer one place toward the start and writes the newest normalized y delta
		/// into the last entry, so it holds the last four events.
		/// </summary>
		private void CalculateScrollingInertia(PointerEventData data)
		{
			for(var i = 0; i < cInertiaLevel; i++)
			{
				if(i + 1 < cInertiaLevel)
				{
					_inertialDelta[i] = _inertialDelta[i + 1];

					continue;
				}

				var height = _canvas.pixelRect.size.y;

				_inertialDelta[i] = (data.delta.y / height);
			}
		}

		/// <summary>
		/// Moves the candidate by this event's x, but never left of center.
		/// </summary>
		private void ProcessUiElementHorizontalScrolling()
		{
			var position = _uiAnimationController.GetObjectPosition(_deletingUiElement.UiGameObject);
			float newPosX =  position.x + _dragDelta.x;

			if (newPosX < cHorizontalCenter)
			{
				return;
			}

			SetObjectPosition(_deletingUiElement.UiTransform, newPosX, position.y);
		}

		/// <summary>
		/// Fading and the swap check run before positioning, so after a swap the elements are
		/// placed from the rotated pool and the reset delta in the same pass.
		/// </summary>
		private void ProcessUiElementVerticalScrolling()
		{
			ProcessUiElementDragFading();
			CheckSwap();

			// Each element is stacked below the previous one by that element's current height
			// times the overlap, so a shrinking top element pulls the rest up.
			if(_useScaleScrolling)
			{
				SetObjectPosition(_uiElements[0].UiTransform, cHorizontalCenter, _uiElementPosition[0]);
				ScaleUiElement(0);

				var positions = new float[_uiElements.Count];
				positions[0] = _uiElementPosition[0];

				for(var i = 1; i < _uiElements.Count - 1; i++)
				{
					positions[i] = positions[i - 1] - (_uiAnimationController.GetObjectSize(_uiElements[i - 1].UiGameObject).y * _uiOverlapModifier);
					SetObjectPosition(_uiElements[i].UiTransform, cHorizontalCenter, positions[i]);
				}

				positions[_uiElements.Count - 1] = positions[_uiElements.Count - 2] -
					                               (_uiAnimationController.GetObjectSize(_uiElements[_uiElements.Count - 2].UiGameObject).y * _uiOverlapModifier);

				SetObjectPosition(_uiElements[_uiElements.Count - 1].UiTransform, cHorizontalCenter, positions[_uiElements.Count - 1]);
			}
			else
			{
				// Middle elements follow the drag. The top element stays at its slot plus its own
				// offset and only scales, and the bottom element follows the drag last.
				for(var i = 1; i < _uiElements.Count - 1; i++)
				{
					MoveUiElement(i);
				}

				SetObjectPosition(_uiElements[cFirstUiElementIndex].UiTransform,
                                  cHorizontalCenter, _uiElementPosition[cFirstUiElementIndex] + _uiElements[cFirstUiElementIndex].Offset);

				ScaleUiElement(0);
				MoveUiElement(_uiElements.Count - 1);
			}
		}

		/// <summary>
		/// Scale is clamp01(base - drag / DragLimit), with base 1 in the true arrangement and 0 in
		/// the shifted one. A drag of 0.087 with DragLimit 0.174 shrinks the top element to 0.5; in
		/// the shifted arrangement a drag of -0.087 grows it to 0.5.
		/// </summary>
		private void ScaleUiElement(int index)
		{
			var uiElementTransform = _uiElements[index].UiTransform;

			var dragFix = _dragDelta.y / DragLimit;
			var downFix = (IsScrollDown ? 1 : 0);

			var scaleFactor = Mathf.Clamp01(downFix - dragFix);

			uiElementTransform.localScale = new Vector2(scaleFactor, scaleFactor);
		}

		/// <summary>
		/// In the shifted arrangement element i takes slot i - 1, since element 0 sits above the
		/// list.
		/// </summary>
		private void MoveUiElement(int index)
		{
			var fix = IsScrollDown ? 0 : 1;
			float newPos = _uiElementPosition[index - fix] + _dragDelta.y;

			SetObjectPosition(_uiElements[index].UiTransform, cHorizontalCenter, newPos);
		}

		/// <summary>
		/// A positive drag swaps upward at one full slot, or at once when the pool is shifted. A
		/// negative drag swaps downward past one slot, or at once in the true arrangement. A change
		/// of direction therefore first brings in the element for that side.
		/// </summary>
		private void CheckSwap()
		{
			if(_dragDelta.y >= 0)
			{
				if(_dragDelta.y >= DragLimit || !IsScrollDown)
				{
					RecalculateUiElementColors();
					ProcessSwapping(true);
				}

				return;
			}

			if((_dragDelta.y < -DragLimit) || IsScrollDown)
			{
				RecalculateUiElementColors();
				ProcessSwapping(false);
			}
		}

		/// <summary>
		/// Indices and pool rotate together, then texts are refreshed, the arrangement flag set and
		/// the scroll sound played.
		/// </summary>
		private void ProcessSwapping(bool upwards)
		{
			ProcessUiElementCounter(upwards, false);
			SwapUiElements(upwards);
			SetUiElementText(false, false);
			IsScrollDown = upwards;

			_soundsController.PlayScrolling();
		}

		/// <summary>
		/// The top-and-bottom mode refreshes only slot 0 and the last slot, the slots a rotation
		/// recycles.
		/// </summary>
		public void SetUiElementText(bool topAndBottomOnly = false, bool showAnimation = false)
		{
			if(topAndBottomOnly)
			{
				ProcessUiElementTextSetting(cFirstUiElementIndex);
				ProcessUiElementTextSetting(_uiElements.Count - 1);

				return;
			}
			for(var i = 0; i < _uiElements.Count; i++)
			{
				ProcessUiElementTextSetting(i);
			}
		}

		/// <summary>
		/// Logs and skips a slot beyond the content index array; otherwise it passes the slot and
		/// its content index to the text hook.
		/// </summary>
		private void ProcessUiElementTextSetting(int index)
		{
			if(index >= _contentIndices.Length)
			{
				Debug.LogWarning(String.Format("Content count {0} index {1}", _contentIndices.Length, index));
				return;
			}

			var contentPosition = _contentIndices[index];

			if(_eventProcessors.OnSetUiElementText != null)
			{
				_eventProcessors.OnSetUiElementText(index, contentPosition);
			}
		}

		/// <summary>
		/// Upward, the top element moves to the bottom at full scale. Downward, the bottom element
		/// moves to the top at zero scale and then grows with the drag. Sibling order puts the
		/// bottom element behind and the top one in front, and the top element's position set here
		/// is replaced in the same vertical pass.
		/// </summary>
		private void SwapUiElements(bool scrollUp)
		{
			var startPosition = (scrollUp ? cFirstUiElementIndex : _uiElements.Count - 1);
			var endPosition = (scrollUp ? _uiElements.Count - 1 : cFirstUiElementIndex);
			var remElement = _uiElements[startPosition];

			_uiElements[startPosition].UiTransform.localScale = scrollUp ? Vector3.one : Vector3.zero;
			_uiElements[endPosition].UiTransform.localScale = Vector3.one;

			_uiElements.RemoveAt(startPosition);
			_uiElements.Insert(endPosition, remElement);
			_uiElements[_uiElements.Count - 1].UiTransform.SetAsFirstSibling();
			_uiElements[cFirstUiElementIndex].UiTransform.SetAsLastSibling();
			SetObjectPosition(_uiElements[cFirstUiElementIndex].UiTransform, cHorizontalCenter, _uiElementPosition[endPosition]);

			// The delta restarts at 0, so the next slot is measured from the new arrangement.
			_dragDelta.y = 0;
		}

		/// <summary>
		/// Rebuilds every slot's index as consecutive items from the top one plus step, wrapped by
		/// ContentCount: ten items with top 9 and step +1 give 0, 1, 2, 3, and top 0 with step -1
		/// gives 9, 0, 1, 2. Adding ContentCount keeps the sum non-negative for step -1. On
		/// deletion the step is 0 and the indices are adjusted first.
		/// </summary>
		private void ProcessUiElementCounter(bool increase, bool delete, int deletingIndex = 0)
		{
			if(ContentCount <= 0)
			{
				return;
			}

			var step = (increase ? 1 : -1);

			if(delete)
			{
				step = 0;
				ProcessContentIndicesDeletion(deletingIndex);
			}

			var firstIdx = 0;
			if(_contentIndices[0] > ContentCount)
			{
				firstIdx = (cPositiveCountModifier * ContentCount) - _contentIndices[0];
			}
			else
			{
				firstIdx = _contentIndices[0];
			}

			for(var i = 0; i < _contentIndices.Length; i++)
			{
				var sum = ContentCount + firstIdx + i + step; // Make sure positvie values

				_contentIndices[i] = (sum) % ContentCount;
			}
		}

		/// <summary>
		/// When the content fills the pool and the deleted item lies before the top item, indices
		/// above the bottom item drop by one. When the pool is larger than the content and the
		/// deleted item lies before the bottom item, the whole list steps back one item.
		/// </summary>
		private void ProcessContentIndicesDeletion(int deletingIndex)
		{
			var index = _contentIndices[deletingIndex];
			// Get previous value of last element
			var lastValue = _contentIndices[_uiElements.Count - 1];
			// Get previous value of first element
			var firstValue = _contentIndices[cFirstUiElementIndex];

			if(ContentCount >= _contentIndices.Length)
			{
				if(index < firstValue)
				{
					for(var i = 0; i < _contentIndices.Length; i++)
					{
						if(_contentIndices[i] > lastValue)
						{
							_contentIndices[i]--;
						}
					}
				}
			}
			else
			{
				if(index < lastValue)
				{
					ProcessUiElementCounter(false, false);
				}
			}
		}

		/// <summary>
		/// Notifies the hook with the end slots' content, then ties the end alphas to the drag. In
		/// the true arrangement a drag of half a slot leaves both ends at 0.5, the top fading out
		/// as the bottom fades in; in the shifted arrangement the roles reverse.
		/// </summary>
		private void ProcessUiElementDragFading()
		{
			var first = _uiElements[0];
			var last = _uiElements[_uiElements.Count - 1];
			var firstCanvas = first.UiCanvasGroup;
			var lastCanvas = last.UiCanvasGroup;
			var firstIdx = _contentIndices[0];
			var lastIdx = _contentIndices[_uiElements.Count - 1];

			if(_eventProcessors.OnProcessUiElementFade != null)
			{
				_eventProcessors.OnProcessUiElementFade(firstIdx, lastIdx);
			}

			var fix = _dragDelta.y / DragLimit;
			var firstOffset = IsScrollDown ? 1 : 0;
			var lastOffset = IsScrollDown ? 0 :1;
			var firstAlpha = Mathf.Clamp01(firstOffset - fix);
			var lastAlpha = Mathf.Clamp01(lastOffset + fix);

			firstCanvas.alpha = firstAlpha;
			lastCanvas.alpha = lastAlpha;
		}

		/// <summary>
		/// A shifted pool is normalized first, so the content index is read in the true
		/// arrangement. The element then slides out to the right, and ProcessDeletionAnimation
		/// closes the gap.
		/// </summary>
		private void ProcessDeleteUiElement()
		{
			if(!IsScrollDown)
			{
				MoveTopUiElementDown();
			}

			var deletedIndex = _contentIndices[_uiElements.IndexOf(_deletingUiElement)];

			UiAnimationState = EUiAnimationState.DeletingUiElement;

			if(_eventProcessors.OnDelete != null)
			{
				_eventProcessors.OnDelete(deletedIndex);
			}

			var direction = UiAnimationController.EMoveDirection.Right;

			_uiAnimationController.MoveObjectOutOfScreen(_deletingUiElement.UiGameObject,
                                                          _animationTime,
                                                          direction, 
                                                          ProcessDeletionAnimation);

			_dragDelta.x = 0;
		}

		/// <summary>
		/// Snaps the elements below the deleted one to their slots and moves the deleted element to
		/// the pool end. It then recounts the indices with the deletion and moves the collected
		/// elements up one slot spacing into the gap; the deleted element's alpha goes to 0 at
		/// once.
		/// </summary>
		private void ProcessDeletionAnimation()
		{
			var movedUiElements = new List<GameObject>();
			var elementPosition = _uiElements.IndexOf(_deletingUiElement);
			var i = elementPosition + 1;

			while(i < _uiElements.Count)
			{
				movedUiElements.Add(_uiElements[i].UiGameObject);
				SetObjectPosition(_uiElements[i].UiTransform, cHorizontalCenter, _uiElementPosition[i]);

				i++;
			}

			_uiElements.Remove(_deletingUiElement);
			_uiElements.Add(_deletingUiElement);
			
			ProcessUiElementCounter(true, true, elementPosition);

			if(elementPosition == 0) // If the first element has been deleted we need to change the colors
			{
				RecalculateUiElementColors();
			}
			
			SetUiElementText(false, true);

			_uiAnimationController.MoveObjectGroup(_animationTime, _animationDelay, 0f, DragLimit, OnUiElementsMoved, movedUiElements.ToArray());
			FadeUiElement(_uiElements[_uiElements.Count - 1].UiCanvasGroup, 0, 0);
			FadeUiElement(_deletingUiElement.UiCanvasGroup, 0, 0);
		}

		/// <summary>
		/// Parks the deleted element at the bottom slot behind the rest and sets elements past the
		/// content to scale zero, so 6 elements and 3 items hide 3 to 5. It then fades in the
		/// second-to-last element before returning to Idle and trimming the pool.
		/// </summary>
		private void OnUiElementsMoved()
		{
			SetObjectPosition(_deletingUiElement.UiTransform, cHorizontalCenter, _uiElementPosition[_uiElements.Count - 1]);
			_deletingUiElement.UiTransform.SetAsFirstSibling();

			// Make sure the scale will be set properly for new ui element
			if(ContentCount + 1 < _uiElements.Count)
			{
				for(var i = ContentCount; i < _uiElements.Count; i++)
				{
					_uiElements[i].UiTransform.localScale = Vector3.zero;
				}
			}

			var moved = _uiElements[_uiElements.Count - 2];
			FadeUiElement(moved.UiCanvasGroup, _longAnimationTime, 1f, () =>
            {
				UiAnimationState = EUiAnimationState.Idle;
				PerformCountCheck();
			});
		}

		// This should remove empty UI Elements that could remain if some of the content was deleted
		private void PerformCountCheck()
		{
			// Removes at most one element per call, from the list only, and shortens the per-slot
			// arrays by copying their leading entries, so 6 elements with 3 items leave 5.
			if(ContentCount + 1 < _uiElements.Count)
			{
				_uiElements.RemoveAt(_uiElements.Count-1);
				var elemPos = new float[_uiElements.Count];
				var contentIndices = new int[_uiElements.Count];
				var colorIndices = new int[_uiElements.Count];

				for(var i = 0; i < _uiElements.Count; i++)
				{
					elemPos[i] = _uiElementPosition[i];
					contentIndices[i] = _contentIndices[i];
					colorIndices[i] = _colorIndices[i];
				}

				_uiElementPosition = elemPos;
				_contentIndices = contentIndices;
				_colorIndices = colorIndices;
			}
		}

		/// <summary>
		/// Every slot's color index advances one place in the palette, whatever the scroll
		/// direction.
		/// </summary>
		private void RecalculateUiElementColors()
		{
			for(var i = 0; i < _colorIndices.Length; i++)
			{
				_colorIndices[i] = (_colorIndices[i] + 1) % _uiBackgroundColors.Length;
			}
		}

		/// <summary>
		/// The release speed is the sum of the last four deltas, truncated toward zero to whole
		/// slots: 0.4 with DragLimit 0.174 becomes 0.348, and 0.1 becomes 0 and goes straight to
		/// the snap. Each frame Lerp moves the value toward 0 by the fraction frame time / 0.17,
		/// and the value is added to the drag until it falls below a thousandth of its start.
		/// OnScrollFinished then completes the partial step.
		/// </summary>
		private IEnumerator ProcessInertialScrolling()
		{
			UiAnimationState = EUiAnimationState.InertiaScrolling;

			var dragValue = 0f;

			for(var i = 0; i < cInertiaLevel; i++)
			{
				dragValue += _inertialDelta[i];
			}

			dragValue -= (dragValue % DragLimit);
			var initDragValue = dragValue;

			while(Mathf.Abs(dragValue) > Mathf.Abs(initDragValue / cInertiaDragPrecision))
			{
				dragValue = Mathf.Lerp(dragValue, 0, Time.deltaTime / cInertiaSensitivity);
				_dragDelta.y += dragValue;

				ProcessUiElementVerticalScrolling();

				yield return null;
			}

			UiAnimationState = EUiAnimationState.Scrolling;

			StartCoroutine(OnScrollFinished());
		}

		/// <summary>
		/// Stops early at the content ends when scrolling through is off. Each step waits for the
		/// previous one, and every exit sets Idle.
		/// </summary>
		private IEnumerator ProcessScrollLimitElements(int itemsToScroll, EScrollDirection direction = EScrollDirection.Nearest, float scrollSpeed = 1.0f)
		{
			for(var i = 0; i < itemsToScroll; i++)
			{
				if(!_enableScrollingThrough && (_contentIndices[0] == ContentCount - 1) && (direction == EScrollDirection.Up))
				{
					UiAnimationState = EUiAnimationState.Idle;
					yield break;
				}
				if(!_enableScrollingThrough && (_contentIndices[_contentIndices.Length - 1] == 0) && (direction == EScrollDirection.Down))
				{
					UiAnimationState = EUiAnimationState.Idle;
					yield break;
				}

				yield return StartCoroutine(OnScrollFinished(direction, scrollSpeed));
			}

			UiAnimationState = EUiAnimationState.Idle;
		}

		/// <summary>
		/// Reports the pair, then redraws every slot's text.
		/// </summary>
		private void OnSwapEnded(int contentIndex, int newIndex, Action<int, int> onSwapEnded)
		{
			if(onSwapEnded != null)
			{
				onSwapEnded(contentIndex, newIndex);
			}

			SetUiElementText(false, false);
		}
		#endregion
	}
}
