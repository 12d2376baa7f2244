using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Scrolling action and perform during it.
    /// </summary>
    public class ScrollingHelper
    {
        #region Constants

        /// <summary>
        /// Multiplier on elapsed time; 5 makes one scroll last about 0.2 seconds.
        /// </summary>
        private const float cStandardScrollingSpeed = 5f;

        #endregion Constants

        #region Fields

        private readonly int _scrollItemsCount;

	    private readonly HorizontalLayoutGroup _horizontalLayoutGroup;

	    private readonly GridLayoutGroup _gridLayoutGroup;

        private readonly RectTransform _contentParent;

        private readonly ScrollRect _scrollRect;

        private readonly float _scrollSpeed;

        private readonly float _elementWidth;

        /// <summary>
        /// Content x position of each reachable start item, used to find the nearest one.
        /// </summary>
        private float[] _contentPositions;

        #endregion

        #region Properties

        /// <summary>
        /// Returns scroll state, true - scrolling, false otherwise.
        /// </summary>
        public bool IsScrolling
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns float array of element positions.
        /// </summary>
        public float[] ElementPositions
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns rect transform array of scroll elements.
        /// </summary>
        public RectTransform[] Elements
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor that initialize <see cref="ScrollRect"/> with <see cref="HorizontalLayoutGroup"/> as content holder.
        /// </summary>
        /// <param name="scrollRect"> <see cref="ScrollRect"/></param>
        /// <param name="contentParent"> <see cref="HorizontalLayoutGroup"/>, contains all scroll elements as child.</param>
        /// <param name="visibleScrollItems"> Count of visible items in scrolling. </param>
        /// <param name="elementWidth"> Width of element. </param>
        /// <param name="scrollSpeed"> Scroll speed of scrolling.</param>
        public ScrollingHelper(ScrollRect scrollRect, HorizontalLayoutGroup contentParent, int visibleScrollItems, float elementWidth, float scrollSpeed = cStandardScrollingSpeed)
        {
            _scrollRect = scrollRect;
            _horizontalLayoutGroup = contentParent;
            _scrollItemsCount = visibleScrollItems;
            _scrollSpeed = scrollSpeed;
            _elementWidth = elementWidth;

            _contentParent = _horizontalLayoutGroup.GetComponent<RectTransform>();
            InitializeScrollElementsData();
        }

        /// <summary>
        /// Constructor that initialize <see cref="ScrollRect"/> with <see cref="GridLayoutGroup"/> as content holder.
        /// </summary>
        /// <param name="scrollRect"> <see cref="ScrollRect"/></param>
        /// <param name="gridLayout"> <see cref="GridLayoutGroup"/>, contains all scroll elements as child.</param>
        /// <param name="visibleScrollItems"> Count of visible items in scrolling. </param>
        /// <param name="elementWidth"> Width of element. </param>
        /// /// <param name="scrollSpeed"> Scroll speed of scrolling.</param>
        /// <param name="elementSize"> ElementSize.</param>
        public ScrollingHelper(ScrollRect scrollRect, GridLayoutGroup gridLayout, int visibleScrollItems, float elementWidth, float scrollSpeed = cStandardScrollingSpeed, int elementSize = -1)
        {
            _scrollRect = scrollRect;
            _gridLayoutGroup = gridLayout;
            _scrollItemsCount = visibleScrollItems;
            _scrollSpeed = scrollSpeed;
            _elementWidth = elementWidth;

            _contentParent = _gridLayoutGroup.GetComponent<RectTransform>();
			// A value of -1 makes the helper count all grid children.
			InitializeGridElementsData(elementSize);
		}
        #endregion

        #region Scroll

        /// <summary>
        /// Calculates scroll element index in scroll now.
        /// </summary>
        public int GetScrollElementIndex()
        {
            int resultIndex = 0;
            // With one start position or none there is only index 0.
            if(_contentPositions.Length <= 1)
            {
                return 0;
            }

            var contentParent = _contentParent.GetComponent<RectTransform>();
            var tempDiff = Mathf.Abs(_contentPositions[0]);

            // Uses absolute values, so the content is assumed to move in one direction only.
            var contentX = Mathf.Abs(contentParent.anchoredPosition.x);

            var startTempDif = Mathf.Abs(contentX - tempDiff);

            for (int i = 0; i < _contentPositions.Length; i++)
            {
                tempDiff = Mathf.Abs(_contentPositions[i]);
				
                var currentTampDiff = Mathf.Abs(tempDiff - contentX);

                // Strict comparison keeps the lowest index on ties.
                if (startTempDif > currentTampDiff)
                {
                    startTempDif = currentTampDiff;
                    resultIndex = i;
                }
            }
            
            return resultIndex;
        }

        /// <summary>
        /// Scroll to next(forward = true) or (forward = false) to previous item.
        /// </summary>
        /// <param name="fromPosition"> Position, to start scrolling. </param>
        /// <param name="toPosition"> Position to end scrolling. </param>
        /// <param name="callback"> Callback perform after scrolling. </param>
        public IEnumerator ScrollElementsHorizontal(float fromPosition, float toPosition, Action callback = null)
        {
            // Manual dragging is turned off while scrolling and turned back on in FinishScroll.
            _scrollRect.horizontal = false;
			
            IsScrolling = true;

            float lerpDelta = 0f;
            var startTime = Time.time;
            while (lerpDelta < 1.0f)
            {
                // Speed 5 finishes in about 0.2 seconds whatever the distance.
                lerpDelta = (Time.time - startTime) * _scrollSpeed;

                _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(fromPosition, toPosition, lerpDelta);
                yield return 0;
            }

            // Snaps exactly to the target in case the last frame fell short.
            _scrollRect.horizontalNormalizedPosition = toPosition;
            FinishScroll(callback);
        }

        /// <summary>
        /// Scroll to next(forward = true) or (forward = false) to previous item.
        /// </summary>
        /// /// <param name="forward"> Direction of scroll. </param>
        /// <param name="callback"> Callback perform after scrolling. </param>
        public IEnumerator ScrollElementsHorizontal(bool forward, Action callback = null)
        {

            _scrollRect.horizontal = false;
            IsScrolling = true;

            var lerpDelta = 0.0f;
            var startTime = Time.time;

            // Number of start positions beyond the first; normalized position for index i is i
            // divided by this.
            var elementsLimit = Elements.Length - _scrollItemsCount;
            var elementIndex = CalculateElementIndex();

            var fromPosition = _scrollRect.horizontalNormalizedPosition;

			var nextIndex = forward ? elementIndex + 1 : elementIndex - 1;
			// With 10 elements and 4 visible, index 3 maps to 3 / 6 = 0.5.
			var toPosition = (float)nextIndex / elementsLimit;

            // Stops without moving when the next index falls outside the scrollable range; the
            // callback still runs.
            if (elementIndex + _scrollItemsCount > Elements.Length || nextIndex < 0 || nextIndex > elementsLimit)
            {
                FinishScroll(callback);
                yield break;
            }

            while (lerpDelta < 1f)
            {
                lerpDelta = (Time.time - startTime) * _scrollSpeed;
                _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(fromPosition, toPosition, lerpDelta);
                yield return 0;
            }

            _scrollRect.horizontalNormalizedPosition = toPosition;

            FinishScroll(callback);
        }

        /// <summary>
        /// Used to recalculate buttons in grid content group.
        /// </summary>
        public IEnumerator ScrollElementsHorizontal(Action callback = null)
        {
            _scrollRect.horizontal = false;

            IsScrolling = true;

            var lerpDelta = 0.0f;
            var startTime = Time.time;

            // Same normalization as the stepped scroll, but snaps to the current index instead of
            // moving by one.
            var elementsLimit = Elements.Length - _scrollItemsCount;

            var elementIndex = CalculateElementIndex();

            var fromPosition = _scrollRect.horizontalNormalizedPosition;
            var toPosition = elementsLimit > 0 ? (float)elementIndex / elementsLimit : 0f;

            while (lerpDelta < 1f)
            {
                lerpDelta = (Time.time - startTime) * _scrollSpeed;
                _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(fromPosition, toPosition, lerpDelta);
                yield return 0;
            }

            _scrollRect.horizontalNormalizedPosition = toPosition;

            FinishScroll(callback);
        }

        /// <summary>
        /// Uses the grid layout, so only valid for the grid constructor.
        /// </summary>
        private int CalculateElementIndex()
        {
            var elementX = _gridLayoutGroup.GetComponent<RectTransform>().anchoredPosition.x;
            var elementIndex = _gridLayoutGroup.spacing.x + _gridLayoutGroup.cellSize.x;

            // Truncates, so a partly scrolled item counts as the one before it; with cell 200,
            // spacing 20 and x -450 the index is 2.
            var finalElementIndex = (int)(Mathf.Abs(elementX) / elementIndex);
            return finalElementIndex;
        }

        /// <summary>
        /// Finishes scrolling sequence.
        /// </summary>
        /// <param name="callback"> Callback after scrolling is finished. </param>
        private void FinishScroll(Action callback)
        {
            // The callback runs before dragging is turned back on and before IsScrolling is
            // cleared.
            if (callback != null)
            {
                callback();
            }
            _scrollRect.horizontal = true;
            IsScrolling = false;
        }

        #endregion

        #region Proccessing

        /// <summary>
        /// Initialize scroll elements.
        /// </summary>
        private void InitializeScrollElementsData()
        {
            // With no children, Elements and positions stay null and later scroll calls cannot
            // run.
            if (_horizontalLayoutGroup.transform.childCount == 0)
                return;

            _scrollRect.horizontalNormalizedPosition = 0.0f;
            Elements = new RectTransform[_horizontalLayoutGroup.transform.childCount];

            for (int i = 0; i < _horizontalLayoutGroup.transform.childCount; i++)
            {
                var itemRect = _horizontalLayoutGroup.transform.GetChild(i).GetComponent<RectTransform>();
                if (itemRect != null)
                {
                    Elements[i] = itemRect;
                }
            }

            var lastElementIndex = Elements.Length - _scrollItemsCount;
            var startScrollingPosition = _horizontalLayoutGroup.padding.left + _elementWidth * 0.5f;

            // When fewer items than visible exist, the limit is clamped to 0 so one position
            // remains.
            lastElementIndex = Mathf.Clamp(lastElementIndex, 0, lastElementIndex);

            _contentPositions = new float[lastElementIndex + 1];

            // With a limit of 0 the step is 0, so the single position is 0.
            var tampValue = lastElementIndex > 0 ? 1.0f / lastElementIndex : 0f;
            ElementPositions = new float[lastElementIndex + 1];

            for (int i = 0; i < lastElementIndex + 1; i++)
            {
                ElementPositions[i] = i * tampValue;

                // Center of the item counted from the left padding, stepping by spacing plus
                // width.
                _contentPositions[i] = startScrollingPosition;

                startScrollingPosition += (_horizontalLayoutGroup.spacing + _elementWidth);
            }
        }

        /// <summary>
        /// Initialize scroll element.
        /// </summary>
		private void InitializeGridElementsData(int elementSize)
        {
			// Explicit size must not exceed the child count, since GetChild throws for a missing
			// index.
			int elements = elementSize  == -1? _gridLayoutGroup.transform.childCount : elementSize;
            Elements = new RectTransform[elements];
            
            for (int i = 0; i < Elements.Length; i++)
            {
                var currentTranform = _gridLayoutGroup.transform.GetChild(i);

                if (currentTranform != null)
                {
                    var element = currentTranform.GetComponent<RectTransform>();
                    if(element != null)
                    {
                        Elements[i] = element;
                    }
                }
            }
			
			var wholeRect = _gridLayoutGroup.GetComponent<RectTransform>();
            // Resizes the content to fit all elements, so the grid width always follows the
            // element count.
            wholeRect.sizeDelta = new Vector2((_gridLayoutGroup.cellSize.x + _gridLayoutGroup.spacing.x) * Elements.Length, wholeRect.sizeDelta.y);

            var lastElementIndex = Elements.Length - _scrollItemsCount;
			
			// Grid positions start at half a cell and ignore padding, unlike the horizontal
			// layout.
			var startScrollingPosition = _gridLayoutGroup.cellSize.x * 0.5f;

            lastElementIndex = Mathf.Clamp(lastElementIndex, 0, lastElementIndex);

            _contentPositions = new float[lastElementIndex + 1];

            var tampValue = lastElementIndex > 0 ? 1.0f / lastElementIndex : 0f;
            ElementPositions = new float[lastElementIndex + 1];

            for (int i = 0; i < lastElementIndex + 1; i++)
            {
                ElementPositions[i] = i * tampValue;

                _contentPositions[i] = startScrollingPosition;

                startScrollingPosition += (_gridLayoutGroup.spacing.x + _gridLayoutGroup.cellSize.x);
            }
        }

        #endregion
    }
}
