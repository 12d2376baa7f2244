/*
 * A button that shows a tooltip cloud while it is held down. OnPointerDown starts a timer
 * coroutine. If the button is still down after AppearanceTime seconds, ShowTooltip sizes, places
 * and scales in a TooltipContainer shared by all TooltipButtons. Releasing or leaving the button,
 * or dragging more than 20 units, hides the cloud through ProcessHideTooltip, and OnPointerClick
 * swallows the click that ends such a long press. Start must have run first, because it finds the
 * canvas and scaler and creates the shared container. Drag events are passed on to the nearest
 * parent drag handler.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Coroutine = UnityEngine.Coroutine;

namespace CricketManager.Game
{
    public class TooltipButton : ExtendedButton,
        IDragHandler,
        IBeginDragHandler,
        IEndDragHandler

    {
        //-------------Variables--------------//

        [Serializable]
        private enum ETooltipVerticalPivot : byte
        {
            /// <summary>
            /// Each value has its own number, so Auto, Top and Bottom stay distinct; Auto is caught
            /// by an explicit check, otherwise Top maps to true and Bottom to false.
            /// </summary>
            Auto = 0,
            Top = 1,
            Bottom = 2
        }
    
        [Serializable]
        private enum ETooltipHorizontalPivot : byte
        {
            /// <summary>
            /// Same as the vertical pivot: each value is distinct, Left maps to true and Right to
            /// false.
            /// </summary>
            Auto = 0,
            Left = 1,
            Right = 2
        }

        /// <summary>
        /// Sorting order given to the button's canvas while its tooltip shows, so the canvas draws
        /// above canvases with lower orders. Hiding restores the order read in Start.
        /// </summary>
        private const int cTopCanvasLayer = 10;


        /// <summary>
        /// Copied to both tooltip texts each time the tooltip is shown or hidden.
        /// </summary>
        [SerializeField]
        private TextAnchor _alignment = TextAnchor.MiddleLeft;

        [Header("Tooltips")]
        [SerializeField]
        private bool _enableTooltip;

        /// <summary>
        /// Seconds the button must stay pressed before ProcessTooltipTimer shows the tooltip.
        /// </summary>
        [SerializeField]
        private float _appearanceTime;

        /// <summary>
        /// Seconds ProcessTooltipScaling takes to scale the cloud in or out. A value of zero or
        /// less jumps straight to the final scale.
        /// </summary>
        [SerializeField]
        private float _animationTime;       

        [TextArea(minLines: 2, maxLines: 5)]
        [SerializeField]
        private string _tooltipText;

        [TextArea(minLines: 2, maxLines: 5)]
        [SerializeField]
        private string _tooltipTextBold;

        /// <summary>
        /// Extra shift of the cloud from the button corner. It is multiplied by the canvas scaler's
        /// scale factor before use.
        /// </summary>
        [SerializeField]
        private Vector2 _cloudOffset;

        [SerializeField]
        private ETooltipVerticalPivot _cloudVerticalPivot;

        [SerializeField]
        private ETooltipHorizontalPivot _cloudHorizontalPivot;

        [SerializeField]
        private bool _useTextAutoLayout;

        /// <summary>
        /// Wrap width in characters used by GetFormattedText. It only matters when
        /// _useTextAutoLayout is on.
        /// </summary>
        [SerializeField]
        private int _maxLineLength;

        [SerializeField]
        private GameObject _container;

        /// <summary>
        /// When set, the cloud is placed at one of the fixed point transforms instead of next to
        /// the button.
        /// </summary>
        [SerializeField]
        private bool _useFixedPoint;

        [SerializeField]
        private Transform _fixedPoint;

        [SerializeField]
        private Transform _upperFixedPoint;

        [SerializeField]
        private Transform _bottomFixedPoint;

        /// <summary>
        /// False while ProcessTooltipScaling runs. OnPointerClick swallows clicks until it is true
        /// again.
        /// </summary>
        private bool _isScalingEnded = true;

        /// <summary>
        /// Static, so one container serves every TooltipButton instance. The first Start that finds
        /// it null creates it, and each ShowTooltip reparents it to that button's canvas.
        /// </summary>
        private static TooltipContainer _containerObject;

        private bool _isButtonDown;

        private bool _isTooltipShown;

        /// <summary>
        /// Set by every ShowTooltip call, whether showing or hiding, and cleared on each press. It
        /// therefore marks a press that lasted long enough to bring the tooltip up.
        /// </summary>
        private bool _longClick;

        private Coroutine _tooltipTimerCoroutine;

        private Coroutine _tooltipScalingCoroutine;

        private RectTransform _buttonTransform;

        private RectTransform _containerTransform;

        private CanvasScaler _scaler;

        private Canvas _canvas;

        /// <summary>
        /// Canvas sorting order read in Start and restored when the tooltip hides.
        /// </summary>
        private int _currentOrder;

        private EventTrigger _trigger;

        /// <summary>
        /// Padding between the container and its main text, measured in Start so that resized text
        /// keeps the same margins.
        /// </summary>
        private Vector2 _textOffset;

        //-------------Properties--------------//

        public string TooltipText
        {
            get { return _tooltipText; }
            // Values set through this property are word-wrapped by GetFormattedText. A value typed
            // in the inspector is kept as typed.
            set { _tooltipText = GetFormattedText(value); }
        }

        public string TooltipTextBold
        {
            get { return _tooltipTextBold; }
            set { _tooltipTextBold = GetFormattedText(value); }
        }

        public bool EnableTooltip
        {
            get { return _enableTooltip; }
            set { _enableTooltip = value; }
        }

        public float AppearanceTime
        {
            get { return _appearanceTime; }
            set { _appearanceTime = value; }
        }

        public float AnimationTime
        {
            get { return _animationTime; }
            set { _animationTime = value; }
        }

        //-------------Methods--------------//

        public void PressObject(GameObject obj)
        {
            // Simulates a click on obj with a fresh pointer event, calling its
            // IPointerClickHandler and then its EventTrigger if it has one. obj must carry a
            // component implementing IPointerClickHandler.
            var pointer = new PointerEventData(EventSystem.current);
            pointer.selectedObject = obj;
            var handler = obj.GetComponent<IPointerClickHandler>();
            handler.OnPointerClick(pointer);

            var eventTrigger = obj.GetComponent<EventTrigger>();

            if (eventTrigger != null)
            {
                eventTrigger.OnPointerClick(pointer);
            }
        }
    
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (_enableTooltip)
            {
                // A click that ends a long press, or that arrives while the cloud is shown or
                // still scaling, is consumed here. It never reaches the base click handling, and
                // it also clears the shown flag.
                if (_isTooltipShown || !_isScalingEnded || _longClick)
                {
                    _isTooltipShown = false;
                    return;
                }
            }
            base.OnPointerClick(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Pointer up and pointer exit both go through ProcessHideTooltip, which returns at
            // once unless a tooltip press is in progress.
            ProcessHideTooltip();
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            ProcessHideTooltip();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // Every press starts as a short click. The timer starts, and _isButtonDown is set,
            // only when tooltips are enabled.
            _longClick = false;
            if (EnableTooltip)
            {
                _isButtonDown = true;
                _tooltipTimerCoroutine = StartCoroutine(ProcessTooltipTimer());
            }
        }
    
        public void OnDrag(PointerEventData eventData)
        {
            // Moving more than 20 units from the press point ends the press as if released. A
            // press at (0, 0) dragged to (15, 16), about 21.9 away, hides the tooltip, while (12,
            // 16), exactly 20 away, does not.
            var dist = 20f - Vector2.Distance(eventData.pressPosition, eventData.position);
            if (dist < 0f)
            {
                OnPointerUp(eventData);
            }

            // The search starts at the parent, so this button's own drag handler is not found
            // again and the gesture still reaches an enclosing handler such as a scroll view.
            if (transform.parent != null)
            {
                var handler = transform.parent.GetComponentInParent<IDragHandler>();
                if (handler != null)
                {
                    handler.OnDrag(eventData);
                }
            }
        }
    
        protected override void Start()
        {
            base.Start();
            // Everything below is skipped outside play mode.
            if (!Application.isPlaying)
            {
                return;
            }

            _scaler = GetComponentInParent<CanvasScaler>();
            _canvas = GetComponentInParent<Canvas>();
            _currentOrder = _canvas.sortingOrder;
            // Only the first button to start creates the shared container, from its own _container
            // prefab, and later buttons reuse it. The container goes under the scaler's object as
            // the first sibling, so it sits behind the other children until shown.
            if (_containerObject == null)
            {
                var instance = Instantiate(_container);
                _containerObject = instance.GetComponent<TooltipContainer>();
                _containerObject.transform.SetParent(_scaler.transform);
                _containerObject.transform.SetAsFirstSibling();
            }

            _trigger = GetComponent<EventTrigger>();
            _buttonTransform = GetComponent<RectTransform>();
            _containerTransform = _containerObject.GetComponent<RectTransform>();

            // Padding is measured once. For example, a 200 x 100 container holding 180 x 70 text
            // gives (20, 30).
            _textOffset = _containerTransform.rect.size - _containerObject.TooltipText.rectTransform.rect.size;
        }
    
        private void ProcessHideTooltip()
        {
            // Only a press that started the timer is handled. The flag is cleared at once, so a
            // second up or exit event for the same press does nothing.
            if (!_isButtonDown)
            {
                return;
            }
            _isButtonDown = false;

            if (_tooltipTimerCoroutine != null)
            {
                StopCoroutine(_tooltipTimerCoroutine);
            }

            if (_isTooltipShown)
            {
                ShowTooltip(false);
            }
        }
    
        private void ShowTooltip(bool show)
        {
            // Runs for both showing and hiding. It stops any running scale animation so the new
            // one starts from the current scale.
            _longClick = true;
            if (_tooltipScalingCoroutine != null)
            {
                StopCoroutine(_tooltipScalingCoroutine);
            }
            _canvas.sortingOrder = show ? cTopCanvasLayer : _currentOrder;
            // The shared container is moved to this button's canvas on every call, because
            // different buttons can sit under different canvases.
            _containerTransform.SetParent(_canvas.transform);
            _containerObject.TooltipText.text = TooltipText;
            _containerObject.TooltipTextBold.text = _tooltipTextBold;
        
            var textVector = new Vector2(_containerObject.TooltipText.preferredWidth,
                                        _containerObject.TooltipText.preferredHeight);
        
            var boldVector = new Vector2(_containerObject.TooltipTextBold.preferredWidth,
                _containerObject.TooltipTextBold.preferredHeight);
        
            var biggestVector = Vector2.zero;

            // Both text layers are set to the larger preferred width and the larger preferred
            // height, so the plain and bold layers cover the same area.
            biggestVector.x = (textVector.x > boldVector.x) ?
                textVector.x : boldVector.x;

            biggestVector.y = (textVector.y > boldVector.y) ?
                textVector.y : boldVector.y;

            _containerObject.TooltipText.rectTransform.sizeDelta = biggestVector;
            _containerObject.TooltipTextBold.rectTransform.sizeDelta = biggestVector;
        
            // Preferred sizes are read again after resizing, because a wrapping Text's preferred
            // height depends on the width it currently has.
            textVector = new Vector2(_containerObject.TooltipText.preferredWidth,
                _containerObject.TooltipText.preferredHeight);
        
            boldVector = new Vector2(_containerObject.TooltipTextBold.preferredWidth,
                _containerObject.TooltipTextBold.preferredHeight);
        
            biggestVector = Vector2.zero;

            biggestVector.x = (textVector.x > boldVector.x) ?
                textVector.x : boldVector.x;

            biggestVector.y = (textVector.y > boldVector.y) ?
                textVector.y : boldVector.y;
        
            _containerObject.TooltipText.rectTransform.sizeDelta = biggestVector;
            _containerObject.TooltipTextBold.rectTransform.sizeDelta = biggestVector;
        
            _containerObject.TooltipText.alignment = _alignment;
            _containerObject.TooltipTextBold.alignment = _alignment;
        
            // The cloud size is the final text size plus the padding kept in Start.
            _containerTransform.sizeDelta = _containerObject.TooltipText.rectTransform.sizeDelta + _textOffset;
            // Turns the button's position at its pivot into its centre. With pivot (0, 0), width
            // 100 and position x 300, currentPivot.x is -0.5 and currentX is 350.
            var currentPivot = _buttonTransform.pivot - Vector2.one * 0.5f;
            var currentX = transform.position.x - _buttonTransform.rect.width * currentPivot.x;
            var currentY = transform.position.y - _buttonTransform.rect.height * currentPivot.y;
            var buttonPosition = new Vector2(currentX, currentY);

            // In Auto mode, a button centre right of the screen middle makes pivotHor true, and
            // one above the middle makes pivotVert true. Otherwise Left and Top give true.
            var pivotHor = ((_cloudHorizontalPivot == ETooltipHorizontalPivot.Auto) ?
                buttonPosition.x > Screen.width * 0.5f : _cloudHorizontalPivot == ETooltipHorizontalPivot.Left);

            var pivotVert = ((_cloudVerticalPivot == ETooltipVerticalPivot.Auto) ?
                buttonPosition.y > Screen.height * 0.5f : _cloudVerticalPivot == ETooltipVerticalPivot.Top);

            // A true pivot makes the cloud grow in the negative direction from its right or top
            // edge (pivot 1). A false pivot makes it grow rightward or upward from pivot 0.
            var directionX = pivotHor ? -1 : 1;
            var directionY = pivotVert ? -1 : 1;

            var containerPositionX = pivotHor ? 1 : 0;
            var containerPositionY = pivotVert ? 1 : 0;

            _containerTransform.pivot = new Vector2(containerPositionX, containerPositionY);
            // A cloud growing upward uses UpsideSprite, and one growing downward uses
            // DownsideSprite.
            _containerObject.TooltipImage.sprite = (directionY > 0) ?
                _containerObject.UpsideSprite : 
                _containerObject.DownsideSprite;

            // The image is mirrored horizontally when both directions match, so the two sprites
            // serve all four direction combinations.
            var imageDirectionX = (directionX == directionY) ? -1 : 1;
            _containerObject.TooltipImage.transform.localScale = new Vector3(imageDirectionX, 1f, 1f);
            // Offset from the button centre to the corner the cloud grows from. Width 100, height
            // 40, directions (-1, 1) and scale factor 2 give (-100, 40).
            var buttonCenterVector = new Vector2(directionX * _buttonTransform.rect.width, 
                                                directionY * _buttonTransform.rect.height);
            buttonCenterVector *= 0.5f;
            buttonCenterVector *= _scaler.scaleFactor;

            // With fixed points in use, a downward cloud takes _bottomFixedPoint and an upward one
            // takes _upperFixedPoint. Either falls back to _fixedPoint when unset.
            var fixedPointObject = pivotVert ? _bottomFixedPoint : _upperFixedPoint;
            fixedPointObject = fixedPointObject == null ? _fixedPoint : fixedPointObject;
            var screenPosition = (Vector3)(buttonPosition + buttonCenterVector +
                                _cloudOffset * _scaler.scaleFactor);

            _containerObject.transform.position =  (_useFixedPoint) ?
                fixedPointObject.position : screenPosition;

            if (_trigger != null)
            {
                // The button's EventTrigger is switched off while the cloud is up and switched
                // back on when it hides.
                _trigger.enabled = !show;
            }
            // A hide during a show animation starts from the partly scaled cloud rather than from
            // full size.
            _tooltipScalingCoroutine = StartCoroutine(ProcessTooltipScaling(show));
            _isTooltipShown = show;
        }
    
        private IEnumerator ProcessTooltipScaling(bool show)
        {
            // Lerps the shared container's scale from its current value to one or zero over
            // _animationTime, keeping _isScalingEnded false until it finishes.
            var timer = 0f;
            _isScalingEnded = false;
            // Placed last among its siblings so it draws over them while animating. A finished
            // hide moves it back to first.
            _containerTransform.SetAsLastSibling();
            var startScale = _containerObject.transform.localScale;
            var targetScale = show ? Vector3.one : Vector3.zero;
            while (timer < _animationTime)
            {
                var value = timer / _animationTime;
                _containerObject.transform.localScale = Vector3.Lerp(startScale, targetScale, value);
                timer += Time.deltaTime;
                yield return null;
            }
            if (!show)
            {
                _containerTransform.SetAsFirstSibling();
            }
            // The final scale is set exactly, because the loop exits before timer / _animationTime
            // reaches 1.
            _containerObject.transform.localScale = targetScale;
            _isScalingEnded = true;
        }
    
        private IEnumerator ProcessTooltipTimer()
        {
            // ProcessHideTooltip stops this coroutine on release. The _isButtonDown check guards
            // the same condition once the wait ends.
            yield return new WaitForSeconds(_appearanceTime);

            if (_isButtonDown)
            {
                ShowTooltip(true);
            }
        }

        /// <summary>
        /// Greedy word wrap over space-separated words, applied only to text longer than
        /// _maxLineLength. Every word gets a trailing space. With a limit of 10, "alpha beta gamma"
        /// becomes "alpha beta " (count 6, then 6 + 4 = 10, which is not over), and gamma (11 + 5
        /// &gt; 10) follows a line break as "gamma ".
        /// </summary>
        private string GetFormattedText(string value)
        {
            var result = value;
            if (_useTextAutoLayout && value.Length > _maxLineLength)
            {
                var lines = result.Split(' ');
                var currentLength = 0;
                result = string.Empty;
                for (int i = 0; i < lines.Length; i++)
                {
                    // The break goes before the word, so a word longer than the limit is still
                    // kept whole on its own line, even at the very start of the text.
                    if (currentLength + lines[i].Length > _maxLineLength)
                    {
                        result += Environment.NewLine;
                        currentLength = 0;
                    }

                    result += lines[i] + ' ';

                    // A word holding an existing line break restarts the count, so breaks already
                    // in the text are kept and counted as line starts.
                    if (lines[i].Contains("\n"))
                    {
                        currentLength = 0;
                        continue;
                    }
                    currentLength += lines[i].Length + 1;
                }
            }
            return result;
        }
    
        /// <summary>
        /// Begin drag and end drag are forwarded the same way as OnDrag, so the parent handler sees
        /// the whole gesture.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (transform.parent != null)
            {
                var handler = transform.parent.GetComponentInParent<IBeginDragHandler>();
                if (handler != null)
                {
                    handler.OnBeginDrag(eventData);
                }
            }
        }
    
        public void OnEndDrag(PointerEventData eventData)
        {
            if (transform.parent != null)
            {
                var handler = transform.parent.GetComponentInParent<IEndDragHandler>();
                if (handler != null)
                {
                    handler.OnEndDrag(eventData);
                }
            }
        }
    }
}
