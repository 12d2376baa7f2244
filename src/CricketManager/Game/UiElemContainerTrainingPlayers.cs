namespace CricketManager.Game {
    using System;
    using UnityEngine;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElemContainerTrainingPlayers {

        #region Public Props

        public GameObject ElementGo
        {
            get
            {
                return _elementGo;
            }
        }

        public TrainingPlayersPanel LeftPanel
        {
            get
            {
                return _leftPanel;
            }
        }

        public TrainingPlayersPanel RightPanel
        {
            get
            {
                return _rightPanel;
            }
        }

        public TrainingPlayersPanel MiddlePanel
        {
            get
            {
                return _middlePanel;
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
        private TrainingPlayersPanel _leftPanel;

        /// <summary>
        /// Middle players panel
        /// </summary>
        [SerializeField]
        private TrainingPlayersPanel _middlePanel;

        /// <summary>
        /// Right players panel
        /// </summary>
        [SerializeField]
        private TrainingPlayersPanel _rightPanel;
        #endregion
    }
}
