namespace CricketManager.Game {
    using System;
    using UnityEngine;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElemContainerAuctionPlayers {

        #region Public Props

        public GameObject ElementGo
        {
            get
            {
                return _elementGo;
            }
        }

        public AuctionPlayersPanel LeftPanel
        {
            get
            {
                return _leftPanel;
            }
        }

        public AuctionPlayersPanel RightPanel
        {
            get
            {
                return _rightPanel;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// <see cref="IUIScrollingElement"/> component
        /// </summary>
        [SerializeField]
        private GameObject _elementGo;

        /// <summary>
        /// Left players panel
        /// </summary>
        [SerializeField]
        private AuctionPlayersPanel _leftPanel;


        /// <summary>
        /// Right players panel
        /// </summary>
        [SerializeField]
        private AuctionPlayersPanel _rightPanel;
        #endregion
    }
}
