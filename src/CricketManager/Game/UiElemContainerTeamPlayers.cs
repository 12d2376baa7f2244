/*
 * Serializable set of references for one team-player row: the row object, name and level texts, a
 * specialization item and an avatar image. Each is exposed read-only through a property that
 * returns the field exactly as assigned in the inspector.
 */
namespace CricketManager.Game {
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Container to wrap the <see cref="IUIScrollingElement"/>
    /// </summary>
    [Serializable]
    public class UiElemContainerTeamPlayers {

        #region Public Props

        public GameObject ElementGo {
            get {
                return _elementGo;
            }
        }

        /// <summary>
        /// Unlike the other members, this is a SceneSpecializationItem component rather than a
        /// plain Text or Image.
        /// </summary>
        public SceneSpecializationItem Specialization {
            get {
                return _specialization;
            }
        }
        public Text Level {
            get {
                return _level;
            }
        }

        public Text PlayerName {
            get {
                return _playerName;
            }
        }
        public Image Avatar {
            get {
                return _avatar;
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
        /// Player name
        /// </summary>
        [SerializeField]
        private Text _playerName;

        /// <summary>
        /// Player level
        /// </summary>
        [SerializeField]
        private Text _level;

        /// <summary>
        /// Player specialization icon
        /// </summary>
        [SerializeField]
        private SceneSpecializationItem _specialization;

        /// <summary>
        /// Avatar image for the row, assigned in the inspector like the other fields and read
        /// through Avatar.
        /// </summary>
        [SerializeField]
        private Image _avatar;
        #endregion
    }
}
