namespace CricketManager.Game {
    using UnityEngine;

    /// <summary>
    /// Container for UI element transformed as <see cref="IUIScrollingElement"/>
    /// </summary>
    public class UiElementAuctionPlayers : IUIScrollingElement {
       
        #region Constructor

        /// <summary>
        /// Constructor wraps the parameters to <see cref="IUIScrollingElement"/>
        /// </summary>
        public UiElementAuctionPlayers(UiElemContainerAuctionPlayers buttonObject) {

            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            LeftPanel = buttonObject.LeftPanel;
            RightPanel = buttonObject.RightPanel;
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
        public AuctionPlayersPanel LeftPanel
        {
            get;
            private set;
        }
        public AuctionPlayersPanel RightPanel
        {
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
