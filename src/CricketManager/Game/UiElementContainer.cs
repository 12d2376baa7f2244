namespace CricketManager.Game {
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElementContainer {

        #region Public Props

        /// <summary>
        /// See <see cref="UiGameObject"/>
        /// </summary>
        public GameObject ElementGo {
            get 
            {
                return _elementGo;
            }
        }

        /// <summary>
        /// See <see cref="Image"/>
        /// </summary>
        public RawImage Image {
            get 
            {
                return _image;
            }
        }

        /// <summary>
        /// See <see cref="Theme"/>
        /// </summary>
        public Text Theme {
            get 
            {
                return _theme;
            }
        }

        /// <summary>
        /// See <see cref="Date"/>
        /// </summary>
        public Text Date {
            get 
            {
                return _date;
            }
        }

        /// <summary>
        /// See <see cref="Message"/>
        /// </summary>
        public Text Message {
            get 
            {
                return _message;
            }
        }

        /// <summary>
        /// See <see cref="UnreadIcon"/>
        /// </summary>
        public GameObject UnreadIcon {
            get 
            {
                return _unreadIcon;
            }
        }

        public GameObject MatchImage
        {
            get
            {
                return _matchImage;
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
        /// Notification image
        /// </summary>
        [SerializeField]
        private RawImage _image;

        /// <summary>
        /// Notification theme
        /// </summary>
        [SerializeField]
        private Text _theme;

        /// <summary>
        /// Notification date
        /// </summary>
        [SerializeField]
        private Text _date;

        /// <summary>
        /// Notification message
        /// </summary>
        [SerializeField]
        private Text _message;

        /// <summary>
        /// See <see cref="UnreadIcon"/>
        /// </summary>
        [SerializeField]
        private GameObject _unreadIcon;

        /// <summary>
        /// See <see cref="MatchImage"/>
        /// </summary>
        [SerializeField]
        private GameObject _matchImage;

        #endregion
    }
}
