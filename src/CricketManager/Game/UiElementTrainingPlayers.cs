namespace CricketManager.Game {
    using UnityEngine;

    /// <summary>
    /// Container for UI element transformed as <see cref="IUIScrollingElement"/>
    /// </summary>
    public class UiElementTrainingPlayers : IUIScrollingElement {
       
        #region Constructor
        /// <summary>
        /// Constructor wraps the parameters to <see cref="IUIScrollingElement"/>
        /// </summary>
        public UiElementTrainingPlayers(UiElemContainerTrainingPlayers buttonObject) {

            // The element GameObject must be set, because its transform and CanvasGroup are read
            // here.
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            LeftPanel = buttonObject.LeftPanel;
            MiddlePanel = buttonObject.MiddlePanel;
            RightPanel = buttonObject.RightPanel;
            // The panels are kept in left, middle, right order for iteration by index.
            Panels = new[] {LeftPanel, MiddlePanel, RightPanel};
        }
        #endregion More
        #region Accessors

        /// <summary>
        /// See <see cref="UiCanvasGroup"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public CanvasGroup UiCanvasGroup {
            get; 
            private set;
        }
        /// <summary>
        /// See <see cref="UiGameObject"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public GameObject UiGameObject {
            get; 
            private set;
        }
        /// <summary>
        /// See <see cref="UiTransform"/>. Implements <see cref="IUIScrollingElement"/>
        /// </summary>
        public Transform UiTransform {
            get; 
            private set;
        }
        public TrainingPlayersPanel LeftPanel
        {
            get;
            private set;
        }
        public TrainingPlayersPanel MiddlePanel
        {
            get;
            private set;
        }
        public TrainingPlayersPanel RightPanel
        {
            get;
            private set;
        }

        public TrainingPlayersPanel[] Panels { get; private set; }

        /// <summary>
        /// Set by the scrolling list, not by the constructor.
        /// </summary>
        public float Offset
        {
            get;
            set;
        }
        #endregion
    }
}
