// Stand-in for the Unity engine (UnityEngine.EventSystems): only the members the project uses.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // No pointer events are ever raised (input is inert); current is the first enabled event system.
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return Systems.Count > 0 ? Systems[0] : null; }
            set
            {
                if (value == null) return;
                Systems.Remove(value);
                Systems.Insert(0, value);
            }
        }

        private GameObject _selected;

        public GameObject currentSelectedGameObject { get { return _selected; } }
        public bool alreadySelecting { get; private set; }

        // Deselects the old object and selects the new one (their ISelectHandler/IDeselectHandler run).
        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call returns silently here, whereas Unity logs an error first.
            if (alreadySelecting || selected == _selected) return;
            alreadySelecting = true;
            try
            {
                if (_selected != null)
                    foreach (IDeselectHandler h in _selected.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
                _selected = selected;
                if (_selected != null)
                    foreach (ISelectHandler h in _selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>
        /// Always false, unlike Unity when the pointer is over an object its raycasters hit.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }

        protected override void OnEnable()
        {
            base.OnEnable();
            Systems.Add(this);
        }

        protected override void OnDisable()
        {
            Systems.Remove(this);
            base.OnDisable();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
