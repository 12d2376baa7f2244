// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// No layout is computed, so a scroll rect keeps its normalized position as a value (0..1 by
// convention, as set), raising onValueChanged when it changes. A drag (OnBeginDrag/OnDrag/
// OnEndDrag, called by the project or a test) moves the content by the pointer's delta and gives
// the view a velocity that then slows down each frame, as Unity's inertia does.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ICanvasElement, ILayoutGroup
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        private Vector2 _velocity;
        private bool _dragging;
        private Scrollbar _horizontalScrollbar;
        private Scrollbar _verticalScrollbar;

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Scrollbar horizontalScrollbar
        {
            get { return _horizontalScrollbar; }
            set
            {
                _horizontalScrollbar = value;
                if (value != null) value.SetValueWithoutNotify(_normalizedPosition.x);
            }
        }

        public Scrollbar verticalScrollbar
        {
            get { return _verticalScrollbar; }
            set
            {
                _verticalScrollbar = value;
                if (value != null) value.SetValueWithoutNotify(_normalizedPosition.y);
            }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set { SetNormalizedPosition(value); }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { SetNormalizedPosition(new Vector2(value, _normalizedPosition.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { SetNormalizedPosition(new Vector2(_normalizedPosition.x, value)); }
        }

        protected RectTransform viewRect
        {
            get { return viewport != null ? viewport : (RectTransform)transform; }
        }

        /// <summary>
        /// Content is never moved from this value, and onValueChanged fires at once. Unity places
        /// content from the position and raises onValueChanged from LateUpdate, after content has
        /// moved.
        /// </summary>
        private void SetNormalizedPosition(Vector2 value)
        {
            if (value.x == _normalizedPosition.x && value.y == _normalizedPosition.y) return;
            _normalizedPosition = value;
            if (_horizontalScrollbar != null) _horizontalScrollbar.SetValueWithoutNotify(value.x);
            if (_verticalScrollbar != null) _verticalScrollbar.SetValueWithoutNotify(value.y);
            if (onValueChanged != null) onValueChanged.Invoke(value);
        }

        public virtual void StopMovement() { _velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { _velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive()) return;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData == null || eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive()) return;
            Vector2 delta = eventData.delta;
            if (!horizontal) delta.x = 0f;
            if (!vertical) delta.y = 0f;
            // Moving content leaves normalizedPosition and the scrollbars unchanged, unlike Unity,
            // which derives the position from where content sits. Elastic and Clamped movement are
            // not applied here either.
            if (content != null) content.anchoredPosition = content.anchoredPosition + delta;
            float dt = Time.unscaledDeltaTime;
            // Velocity is this frame's delta over the frame time, so 10 units in 0.02 s gives 500
            // per second. Unity instead eases velocity toward that value in LateUpdate.
            if (dt > 0f) _velocity = delta / dt;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            _dragging = false;
        }

        /// <summary>
        /// Scroll-wheel input does nothing here. Unity moves content by the scroll delta times
        /// scrollSensitivity.
        /// </summary>
        public virtual void OnScroll(PointerEventData data) { }

        // Inertia: the velocity left by a drag dies away (under 1 unit per second it stops).
        protected virtual void LateUpdate()
        {
            if (_dragging) return;
            if (!inertia) { _velocity = Vector2.zero; return; }
            float dt = Time.unscaledDeltaTime;
            if (_velocity == Vector2.zero || dt <= 0f) return;
            // Only the velocity decays here; content does not move with it as it does in Unity. At
            // rate 0.135, a velocity of 500 per second becomes 67.5 after one second.
            _velocity *= Mathf.Pow(decelerationRate, dt);
            if (Mathf.Abs(_velocity.x) < 1f) _velocity.x = 0f;
            if (Mathf.Abs(_velocity.y) < 1f) _velocity.y = 0f;
        }

        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }

        protected override void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
            base.OnDisable();
        }

        internal override void OnPlaceholder()
        {
            if (viewport == null)
            {
                GameObject view = new GameObject("Viewport", typeof(RectTransform));
                view.transform.SetParent(transform, false);
                viewport = (RectTransform)view.transform;
            }
            if (content == null)
            {
                GameObject c = new GameObject("Content", typeof(RectTransform));
                c.transform.SetParent(viewport, false);
                content = (RectTransform)c.transform;
            }
            if (horizontalScrollbar == null) horizontalScrollbar = PlaceholderScrollbar("Scrollbar Horizontal", Scrollbar.Direction.LeftToRight);
            if (verticalScrollbar == null) verticalScrollbar = PlaceholderScrollbar("Scrollbar Vertical", Scrollbar.Direction.BottomToTop);
        }

        // A scroll view's scrollbar, as the engine's default scroll view has one of each.
        private Scrollbar PlaceholderScrollbar(string name, Scrollbar.Direction direction)
        {
            GameObject bar = new GameObject(name, typeof(RectTransform));
            bar.transform.SetParent(transform, false);
            Scrollbar scrollbar = bar.AddComponent<Scrollbar>();
            scrollbar.direction = direction;
            scrollbar.OnPlaceholder();
            return scrollbar;
        }
    }

    // A scrollbar keeps value (0..1) and size; setting value raises onValueChanged when it changes.
    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        private float _value;
        private float _size = 0.2f;

        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public int numberOfSteps { get; set; }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        public float value
        {
            get
            {
                float v = _value;
                if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
                return v;
            }
            set { Set(value, true); }
        }

        public float size
        {
            get { return _size; }
            set { _size = Mathf.Clamp01(value); }
        }

        internal void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool sendCallback)
        {
            float before = value;
            _value = Mathf.Clamp01(input);
            if (before == value) return;
            if (sendCallback && onValueChanged != null) onValueChanged.Invoke(value);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || !IsActive() || !IsInteractable()) return;
            RectTransform rt = (RectTransform)transform;
            bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            float length = vertical ? rt.rect.height : rt.rect.width;
            if (length <= 0f) return;
            // The delta is divided by the whole bar length, so 32 units on a bar 200 long adds
            // 0.16. Unity places the value from the pointer's position over the length the handle
            // does not cover, 200 × (1 − 0.2) = 160, so the same 32 units adds 0.2 there.
            float d = (vertical ? eventData.delta.y : eventData.delta.x) / length;
            if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) d = -d;
            value = _value + d;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }
}
