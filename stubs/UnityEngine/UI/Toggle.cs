// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// A toggle keeps isOn and calls its onValueChanged listeners when it changes; in an active group
// at most one toggle is on (and one always is unless the group allows switching off), as in Unity.
// A blank scene's toggle asked for its group gets a blank one on its parent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        private ToggleGroup _group;
        private ToggleGroup _registeredIn;
        private bool _placeholder;

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get
            {
                // A blank scene's toggle has no group from the inspector: the one the code asks
                // of it is a blank group on its parent, shared with the parent's other toggles
                // asked for theirs.
                if (_group == null && _placeholder && transform.parent != null)
                    group = transform.parent.GetComponent<ToggleGroup>() ?? transform.parent.gameObject.AddComponent<ToggleGroup>();
                return _group;
            }
            set
            {
                _group = value;
                SetToggleGroup(value, true);
            }
        }

        public bool isOn
        {
            get { return _isOn; }
            set { Set(value, true); }
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (!ReferenceEquals(_registeredIn, null) && _registeredIn != newGroup) _registeredIn.UnregisterToggle(this);
            _registeredIn = null;
            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                _registeredIn = newGroup;
            }
            if (setMemberValue) _group = newGroup;
            if (newGroup != null && _isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && IsActive())
            {
                if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
            }
            // This stub always fades instantly and ignores toggleTransition, while Unity fades
            // over a short time unless the transition is None.
            if (graphic != null) graphic.CrossFadeAlpha(_isOn ? 1f : 0f, 0f, true);
            if (sendCallback && onValueChanged != null) onValueChanged.Invoke(_isOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // This stub treats a null event as a left click, while Unity reads the event's button
            // and so throws on null.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }

        public virtual void Rebuild(CanvasUpdate executing) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(_group, false);
        }

        protected override void OnDisable()
        {
            if (!ReferenceEquals(_registeredIn, null)) _registeredIn.UnregisterToggle(this);
            _registeredIn = null;
            base.OnDisable();
        }

        internal override void OnPlaceholder()
        {
            base.OnPlaceholder();
            _placeholder = true;
            if (graphic == null)
            {
                GameObject mark = new GameObject("Checkmark");
                mark.transform.SetParent(transform, false);
                graphic = mark.AddComponent<Image>();
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void NotifyToggleOn(Toggle toggle)
        {
            if (toggle == null || !_toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (Toggle t in _toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        public bool AnyTogglesOn() { return _toggles.Any(t => t != null && t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return _toggles.Where(t => t != null && t.isOn); }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in _toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }
    }
}
