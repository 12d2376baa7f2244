// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// An input field keeps its text (cut to characterLimit), shows it in textComponent and shows the
// placeholder while it is empty. Setting text raises onValueChanged when it changes. Editing is
// selecting the field (OnSelect / ActivateInputField), setting text, and deselecting it
// (OnDeselect / DeactivateInputField), which raises onEndEdit. There is no on-screen keyboard.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable,
        IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        public enum ContentType
        {
            Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4,
            Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9
        }

        public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
        public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = string.Empty;
        private int _characterLimit;
        private Text _textComponent;
        private Graphic _placeholder;
        private bool _focused;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }
        public OnValidateInput onValidateInput { get; set; }
        /// <summary>
        /// Setting contentType changes nothing else in this stub. Unity sets lineType, inputType,
        /// keyboardType and characterValidation to match it, so that Password, for one, gives a
        /// single-line password field.
        /// </summary>
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public LineType lineType { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public char asteriskChar { get; set; } = '*';
        public int caretPosition { get; set; }
        public bool multiLine { get { return lineType != LineType.SingleLine; } }
        public bool isFocused { get { return _focused; } }

        public Text textComponent
        {
            get { return _textComponent; }
            set { _textComponent = value; UpdateLabel(); }
        }

        public Graphic placeholder
        {
            get { return _placeholder; }
            set { _placeholder = value; UpdateLabel(); }
        }

        public int characterLimit
        {
            get { return _characterLimit; }
            set
            {
                _characterLimit = Math.Max(0, value);
                if (_characterLimit > 0 && _text.Length > _characterLimit) text = _text.Substring(0, _characterLimit);
            }
        }

        public string text
        {
            get { return _text; }
            set
            {
                // Only line breaks are dropped and characterLimit is applied. Unlike Unity, no
                // character is passed through characterValidation or onValidateInput, so a field
                // set to Integer still stores "12ab".
                string v = value ?? string.Empty;
                if (!multiLine) v = v.Replace("\n", string.Empty).Replace("\r", string.Empty);
                if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
                if (v == _text) return;
                _text = v;
                caretPosition = _text.Length;
                if (onValueChanged != null) onValueChanged.Invoke(_text);
                UpdateLabel();
            }
        }

        protected void UpdateLabel()
        {
            if (_textComponent != null)
                _textComponent.text = contentType == ContentType.Password || inputType == InputType.Password
                    ? new string(asteriskChar, _text.Length)
                    : _text;
            if (_placeholder != null) _placeholder.enabled = string.IsNullOrEmpty(_text);
        }

        public void ActivateInputField()
        {
            if (readOnly || !IsActive() || !IsInteractable()) return;
            _focused = true;
        }

        // Ends editing: onEndEdit gets the text.
        public void DeactivateInputField()
        {
            if (!_focused) return;
            _focused = false;
            if (onEndEdit != null) onEndEdit.Invoke(_text);
        }

        public void ForceLabelUpdate() { UpdateLabel(); }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            // A submit while the field is focused ends editing and raises onEndEdit here. Unity's
            // OnSubmit only schedules activation of an unfocused field and does nothing when the
            // field is focused.
            if (!_focused) ActivateInputField();
            else DeactivateInputField();
        }

        public virtual void OnUpdateSelected(BaseEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        // Unity reads the on-screen keyboard here; there is none.
        protected virtual void LateUpdate() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            _focused = false;
            base.OnDisable();
        }

        internal override void OnPlaceholder()
        {
            base.OnPlaceholder();
            if (_placeholder == null)
            {
                GameObject p = new GameObject("Placeholder");
                p.transform.SetParent(transform, false);
                _placeholder = p.AddComponent<Text>();
            }
            if (_textComponent == null)
            {
                GameObject t = new GameObject("Text");
                t.transform.SetParent(transform, false);
                _textComponent = t.AddComponent<Text>();
            }
            UpdateLabel();
        }
    }
}
