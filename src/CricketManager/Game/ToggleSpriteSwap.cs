/*
 * Drives toggle-based UI. ToggleSpriteSwap picks one of two sprites for a toggle's target graphic
 * from its on state. ToggleTab gathers its child toggles in Awake, gives each a pointer-click
 * trigger that reports its index, and forwards clicks to one subscriber as (changed, index);
 * ResetTab selects a tab from code and LockToggleTab blocks clicks.
 */
namespace CricketManager.Game {
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Toggle))]
    public class ToggleSpriteSwap : MonoBehaviour {
        [SerializeField] private Toggle _toggle;
        [SerializeField] private Sprite _activatedSprite;
        [SerializeField] private Sprite _deactivatedSprite;

        public void Start() {
            SetSprites();
        }

        public void OnEnable() {
            SetSprites();
        }

        /// <summary>
        /// Only Start and OnEnable call this here, and nothing in the class listens for the
        /// toggle's value change. After isOn changes, the sprite updates only when a caller invokes
        /// SetSprites.
        /// </summary>
        public void SetSprites() {
            var image = _toggle.targetGraphic.GetComponent<Image>();
            if (image == null) {
                return;
            }

            image.sprite = _toggle.isOn ? _activatedSprite : _deactivatedSprite;
        }
    }

}

namespace CricketManager.Game
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    public class ToggleTab : ToggleGroup
    {
        private readonly List<GameObject> _toggleGameObjects = new List<GameObject>();
        private readonly List<Toggle> _toggles = new List<Toggle>();
        private Action<bool, int> _onToggleClicked;
        private int _currentIndex;
        private bool _isLocked;

        public void SetToggleIndex(int index)
        {
            ResetTab(index);
        }

        public GameObject[] ToggleGameObjects { get { return _toggleGameObjects.ToArray(); } }
        public List<Toggle> Toggles { get { return _toggles; } }

        public void SubscribeOnToggleClick(Action<bool, int> onToggleClicked)
        {
            // Only the first non-null subscriber is kept, and later calls are ignored while one is
            // set.
            if (_onToggleClicked == null)
            {
                _onToggleClicked = onToggleClicked;
            }
        }

        public void ResetTab(int enabledIndex = 0)
        {
            for (int index = 0; index < _toggles.Count; index++)
            {
                // Detaching the toggle before setting isOn keeps the ToggleGroup's own rules from
                // overriding or cascading the change, and reattaching restores grouping. An
                // out-of-range index such as -1 turns every toggle off, yet still becomes
                // _currentIndex.
                _toggles[index].group = null;
                _toggles[index].isOn = (index == enabledIndex);
                _toggles[index].group = this;
            }
            _currentIndex = enabledIndex;
        }

        protected override void Awake()
        {
            base.Awake();
            _toggles.AddRange(GetComponentsInChildren<Toggle>());

            for (int index = 0; index < _toggles.Count; index++)
            {
                // Copies the loop variable so that each click listener reports its own toggle's
                // index instead of the value the loop ends on.
                int tIndex = index;
                EventTrigger trigger = _toggles[index].GetComponent<EventTrigger>();
                if (trigger == null)
                {
                    trigger = _toggles[index].gameObject.AddComponent<EventTrigger>();
                }
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback = new EventTrigger.TriggerEvent();
                UnityAction<int> call = OnToggleClicked;
                entry.callback.AddListener((data) => { call(tIndex); });
                trigger.triggers.Add(entry);
                _toggleGameObjects.Add(_toggles[index].gameObject);
            }
            ResetTab(0);
        }

        public void LockToggleTab(bool enableLock)
        {
            _isLocked = enableLock;

            foreach (var toggle in Toggles)
            {
                toggle.interactable = !enableLock;
                toggle.GetComponent<EventTrigger>().enabled = !enableLock;
            }
        }

        private void OnToggleClicked(int index)
        {
            if (_isLocked)
            {
                return;
            }

            if (_onToggleClicked != null && _toggles[index].interactable)
            {
                // The flag tells the subscriber whether the selection moved. With _currentIndex at
                // 0, clicking tab 2 sends (true, 2) and stores 2, and clicking tab 2 again sends
                // (false, 2).
                _onToggleClicked(_currentIndex != index, index);
                _currentIndex = index;
            }
        }
    }
}
