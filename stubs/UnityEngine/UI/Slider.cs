// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// A slider keeps its value between minValue and maxValue (rounded when wholeNumbers) and raises
// onValueChanged when it changes. A drag (OnDrag, called by the project or a test) moves the value
// by the pointer's delta across the slider's width.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;

        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue == value) return;
                _minValue = value;
                Set(_value, true);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue == value) return;
                _maxValue = value;
                Set(_value, true);
            }
        }

        public bool wholeNumbers
        {
            get { return _wholeNumbers; }
            set
            {
                if (_wholeNumbers == value) return;
                _wholeNumbers = value;
                Set(_value, true);
            }
        }

        public virtual float value
        {
            get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value); }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers) v = Mathf.Round(v);
            return v;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (_value == newValue) return;
            _value = newValue;
            if (sendCallback && onValueChanged != null) onValueChanged.Invoke(newValue);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || !IsActive() || !IsInteractable()) return;
            if (eventData.button != PointerEventData.InputButton.Left) return;
            RectTransform rt = (RectTransform)transform;
            bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
            float length = vertical ? rt.rect.height : rt.rect.width;
            if (length <= 0f) return;
            // The value moves by the pointer's delta over the slider's length, so 50 units on a
            // slider 200 wide adds 0.25. Unity instead sets normalizedValue from where the pointer
            // sits within the handle's track, so the value jumps under the pointer.
            float d = (vertical ? eventData.delta.y : eventData.delta.x) / length;
            if (direction == Direction.RightToLeft || direction == Direction.TopToBottom) d = -d;
            normalizedValue = normalizedValue + d;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }
}
