/*
 * Defines the inspector-facing containers for the strategy screen and the runtime wrapper built
 * from them. StrategyPlayerPositions pairs a slot's Transform with its icon Image.
 * UiElemContainerStrategy is filled in the inspector with one row's widgets, and UiElementStrategy
 * copies those references into an IUIScrollingElement so a scrolling list can drive the row.
 */
namespace CricketManager.Game {
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class StrategyPlayerPositions {
        [SerializeField] private Transform _position;
        [SerializeField] private Image _iconContainer;

        /// <summary>
        /// Position is the only member here with a public setter, so the slot's Transform can be
        /// replaced at runtime while the icon container stays fixed.
        /// </summary>
        public Transform Position { get { return _position; } set { _position = value; } }
        public Image IconContainer { get { return _iconContainer; } }
    }

    [Serializable]
    public class UiElemContainerStrategy {
        [SerializeField] private GameObject _elementGo;
        [SerializeField] private Text _position;
        [SerializeField] private Text _name;

        [SerializeField] private Toggle _selectToggle;
        [SerializeField] private Button _upButton;
        [SerializeField] private Button _downButton;
        [SerializeField] private Text _countText;
        [SerializeField] private GameObject _levelGo;
        [SerializeField] private Text _levelText;
        [SerializeField] private Image _levelFiller;

        public GameObject ElementGo { get { return _elementGo; } }
        public Text Position { get { return _position; } }
        public Text Name { get { return _name; } }
        public Toggle SelectToggle { get { return _selectToggle; } }
        public Button UpButton { get { return _upButton; } }
        public Button DownButton { get { return _downButton; } }
        public Text LevelText { get { return _levelText; } }
        public GameObject LevelGo { get { return _levelGo; } }
        public Text CountText { get { return _countText; } }
        public Image LevelFiller { get { return _levelFiller; } }
    }

    public class UiElementStrategy : IUIScrollingElement {

        /// <summary>
        /// Copies the references once, so reassigning a field on the container afterwards does not
        /// reach this wrapper. The container and its ElementGo must be set, or the transform lookup
        /// fails.
        /// </summary>
        public UiElementStrategy(UiElemContainerStrategy buttonObject) {
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            Position = buttonObject.Position;
            Name = buttonObject.Name;
            SelectToggle = buttonObject.SelectToggle;
            UpButton = buttonObject.UpButton;
            DownButton = buttonObject.DownButton;
            CountText = buttonObject.CountText;
            LevelGo = buttonObject.LevelGo;
            LevelText = buttonObject.LevelText;
            LevelFiller = buttonObject.LevelFiller;
            // GetComponent gives no CanvasGroup when the row's GameObject lacks one, so
            // UiCanvasGroup must be checked before use.
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
        }

        public CanvasGroup UiCanvasGroup { get; private set; }
        /// <summary>
        /// The setter is private and the constructor never assigns it, so Offset stays 0 for every
        /// instance.
        /// </summary>
        public float Offset { get; private set; }
        public GameObject UiGameObject { get; private set; }
        public Transform UiTransform { get; private set; }
        public Text Position { get; private set; }
        public Text Name { get; private set; }
        public Toggle SelectToggle { get; private set; }
        public Button UpButton { get; private set; }
        public Button DownButton { get; private set; }
        public Text LevelText { get; private set; }
        public GameObject LevelGo { get; private set; }
        public Text CountText { get; private set; }
        public Image LevelFiller { get; private set; }
    }
    
}
