namespace CricketManager.Game {
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElemContainerStatisticsHighlights {

        #region Public Props

        /// <summary>
        /// <see cref="UiGameObject"/>
        /// </summary>
        public GameObject ElementGo {
            get 
            {
                return _elementGo;
            }
        }

        /// <summary>
        /// <see cref="HighlightIcon"/>
        /// </summary>
        public Image HighlightIcon {
            get 
            {
                return _highlightIcon;
            }
        }

        /// <summary>
        /// <see cref="HighlightName"/>
        /// </summary>
        public Text HighlightName {
            get 
            {
                return _highlightName;
            }
        }

        /// <summary>
        /// <see cref="HighlightDuration"/>
        /// </summary>
        public Text HighlightDuration {
            get 
            {
                return _highlightDuration;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// <see cref="UiGameObject"/>
        /// </summary>
        [SerializeField]
        private GameObject _elementGo;

        /// <summary>
        /// <see cref="HighlightIcon"/>
        /// </summary>
        [SerializeField]
        private Image _highlightIcon;

        /// <summary>
        /// <see cref="HighlightName"/>
        /// </summary>
        [SerializeField]
        private Text _highlightName;

        /// <summary>
        /// <see cref="HighlightDuration"/>
        /// </summary>
        [SerializeField]
        private Text _highlightDuration;

        #endregion
    }
}
