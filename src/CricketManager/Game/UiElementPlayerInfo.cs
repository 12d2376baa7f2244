namespace CricketManager.Game {
    using UnityEngine;

    /// <summary>
    /// Scrolling list element that wraps a plain GameObject. The CanvasGroup is null when the
    /// object has none.
    /// </summary>
    public class UiElementPlayerInfo : IUIScrollingElement {
        #region Constructor

        /// <summary>
        /// Constructor wraps the parameters to <see cref="IUIScrollingElement"/>
        /// </summary>
        public UiElementPlayerInfo(GameObject buttonObject) {
            UiGameObject = buttonObject;
            UiCanvasGroup = buttonObject.GetComponent<CanvasGroup>();
            UiTransform = buttonObject.transform;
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
