/*
 * Serializable holder for the inspector-assigned parts of one statistics-experience row: the row
 * object, avatar, name, current and next level texts, three progress images and two point groups,
 * each group with an object, an icon and a text. Every property returns its backing field
 * unchanged. UiElementStatisticsExp's constructor reads each of them and copies the references
 * into its own properties of the same names.
 */
namespace CricketManager.Game {
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElemContainerStatisticsExp {

        #region Public Props

        /// <summary>
        /// <see cref="UiGameObject"/>
        /// </summary>
        public GameObject ElementGo {
            // Returns the reference as assigned in the inspector, or null if the field was left
            // empty; the same holds for every getter below.
            get 
            {
                return _elementGo;
            }
        }

        /// <summary>
        /// <see cref="PlayerAvatar"/>
        /// </summary>
        public Image PlayerAvatar {
            get 
            {
                return _playerAvatar;
            }
        }

        /// <summary>
        /// <see cref="PlayerName"/>
        /// </summary>
        public Text PlayerName {
            get 
            {
                return _playerName;
            }
        }

        /// <summary>
        /// <see cref="CurrentLevel"/>
        /// </summary>
        public Text CurrentLevel {
            get 
            {
                return _currentLevel;
            }
        }

        /// <summary>
        /// <see cref="NextLevel"/>
        /// </summary>
        public Text NextLevel {
            get 
            {
                return _nextLevel;
            }
        }

        /// <summary>
        /// <see cref="CurrentProgress"/>
        /// </summary>
        public Image CurrentProgress {
            // CurrentProgress, ExpProgressLeft and ExpProgressRight are three separate images,
            // each passed on to UiElementStatisticsExp unchanged.
            get 
            {
                return _currentProgress;
            }
        }

        /// <summary>
        /// <see cref="ExpProgressLeft"/>
        /// </summary>
        public Image ExpProgressLeft {
            get 
            {
                return _expProgressLeft;
            }
        }

        /// <summary>
        /// <see cref="ExpProgressRight"/>
        /// </summary>
        public Image ExpProgressRight {
            get 
            {
                return _expProgressRight;
            }
        }

        /// <summary>
        /// First point group: a root object plus its icon and text, exposed as three separate
        /// references that UiElementStatisticsExp copies one to one into PointOne, PointOneIcon and
        /// PointOneText.
        /// </summary>
        public GameObject PointOne
        {
            get
            {
                return _pointOne;
            }
        }

        public Image PointOneIcon
        {
            get
            {
                return _pointOneIcon;
            }
        }

        public Text PointOneText
        {
            get
            {
                return _pointOneText;
            }
        }

        /// <summary>
        /// Second point group with the same shape as the first, copied into PointTwo, PointTwoIcon
        /// and PointTwoText.
        /// </summary>
        public GameObject PointTwo
        {
            get
            {
                return _pointTwo;
            }
        }

        public Image PointTwoIcon
        {
            get
            {
                return _pointTwoIcon;
            }
        }

        public Text PointTwoText
        {
            get
            {
                return _pointTwoText;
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
        /// <see cref="PlayerAvatar"/>
        /// </summary>
        [SerializeField]
        private Image _playerAvatar;

        /// <summary>
        /// <see cref="PlayerName"/>
        /// </summary>
        [SerializeField]
        private Text _playerName;

        /// <summary>
        /// <see cref="CurrentLevel"/>
        /// </summary>
        [SerializeField]
        private Text _currentLevel;

        /// <summary>
        /// <see cref="NextLevel"/>
        /// </summary>
        [SerializeField]
        private Text _nextLevel;

        /// <summary>
        /// <see cref="CurrentProgress"/>
        /// </summary>
        [SerializeField]
        private Image _currentProgress;

        /// <summary>
        /// <see cref="ExpProgressLeft"/>
        /// </summary>
        [SerializeField]
        private Image _expProgressLeft;

        /// <summary>
        /// <see cref="ExpProgressRight"/>
        /// </summary>
        [SerializeField]
        private Image _expProgressRight;

        /// <summary>
        /// Point-group fields follow the same pattern as the documented fields above: set in the
        /// inspector and read only through the matching properties.
        /// </summary>
        [SerializeField]
        private GameObject _pointOne;

        [SerializeField]
        private Image _pointOneIcon;

        [SerializeField]
        private Text _pointOneText;

        /// <summary>
        /// Backing fields for the second point group; leaving any of them unassigned makes the
        /// matching property return null.
        /// </summary>
        [SerializeField]
        private GameObject _pointTwo;

        [SerializeField]
        private Image _pointTwoIcon;

        [SerializeField]
        private Text _pointTwoText;
        #endregion
    }
}
