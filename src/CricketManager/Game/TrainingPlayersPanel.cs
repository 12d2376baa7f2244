/*
 * Holds inspector-assigned widgets for one player card on the training screen and exposes them
 * read-only, alongside runtime-settable state for the card's position in its content list and its
 * training status.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class TrainingPlayersPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private Text _playerName;
        [SerializeField]
        private Text _level;
        [SerializeField]
        private Image _specialization;
        [SerializeField]
        private GameObject _arrow;
        /// <summary>
        /// Set only in the inspector; IsLeftPanel exposes it without a setter.
        /// </summary>
        [SerializeField]
        private bool _isLeftPanel;
        [SerializeField]
        private bool _isOnTraining;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private Image _avatar;
        [SerializeField]
        private Image _levelFiller;
        [SerializeField]
        private GameObject _trainingInProgress;

        public GameObject ElementGo { get { return _elementGo; } }
        public Image Specialization { get { return _specialization; } }
        public Text Level { get { return _level; } }
        public Text PlayerName { get { return _playerName; } }
        public GameObject Arrow { get { return _arrow; } }
        public bool IsLeftPanel { get { return _isLeftPanel; } }
        /// <summary>
        /// ContentIndex and IsOnTraining are plain runtime properties, not serialized, so they
        /// start at 0 and false on every load and must be set by the code that fills the card.
        /// </summary>
        public int ContentIndex { get; set; }
        public bool IsOnTraining { get; set; }
        public CanvasGroup UiCanvasGroup { get { return _canvasGroup; } }
        public Image Avatar { get { return _avatar; } }
        public Image LevelFiller { get { return _levelFiller; } }
        public GameObject TrainingInProgress { get { return _trainingInProgress; } }
    }
}
