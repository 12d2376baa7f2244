/*
 * Serializable view for one auction lot. Its inspector-wired UI parts are exposed through
 * read-only properties, and it holds the AuctionItem it shows plus an index and a training flag
 * set by callers. UpdateTime refreshes the countdown text and the bet button by comparing Item's
 * EndTime with UTC now. IsTimerEnded reports what the latest call found.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class AuctionPlayersPanel : MonoBehaviour
    {
        private const string cFinished = "finished";
        
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private Text _playerName;
        [SerializeField]
        private Text _level;
        [SerializeField]
        private SceneSpecializationItem _specialization;
        [SerializeField]
        private bool _isLeftPanel;
        [SerializeField]
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private Image _avatar;
        [SerializeField]
        private Text _timeToEnd;
        [SerializeField]
        private Text _initialPlayerName;
        [SerializeField]
        private Text _betText;
        [SerializeField]
        private Button _betButton;

        private bool _timerEnded;

        /// <summary>
        /// Meant to be called repeatedly, and a null Item counts as ended. When ended, the label
        /// shows the finished text and betting is disabled. Otherwise betting is re-enabled, so
        /// assigning a live Item restores the button on the next call.
        /// </summary>
        public void UpdateTime()
        {
            if (Item == null || Item.EndTime < DateTime.UtcNow)
            {
                _timerEnded = true;
                _timeToEnd.text = cFinished;
                _betButton.interactable = false;
            }
            else
            {
                _betButton.interactable = true;
                _timerEnded = false;
                TimeSpan timeToEnd = Item.EndTime - DateTime.UtcNow;
                // Formats hours, minutes and seconds as two digits each. For example, 1 h 5 min 9
                // s left gives 01:05:09.
                _timeToEnd.text = string.Format("{0:00}:{1:00}:{2:00}", timeToEnd.Hours, timeToEnd.Minutes,
                    timeToEnd.Seconds);
            }
        }

        public Button BetButton
        {
            get { return _betButton; }
        }

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public SceneSpecializationItem Specialization
        {
            get { return _specialization; }
        }

        public Text Level
        {
            get { return _level; }
        }

        public Text PlayerName
        {
            get { return _playerName; }
        }

        public bool IsLeftPanel
        {
            get { return _isLeftPanel; }
        }

        public int ContentIndex { get; set; }

        public bool IsOnTraining { get; set; }

        public CanvasGroup UiCanvasGroup
        {
            get { return _canvasGroup; }
        }

        public Image Avatar
        {
            get { return _avatar; }
        }

        public Text TimeToEnd
        {
            get { return _timeToEnd; }
        }

        public Text InitialPlayerName
        {
            get { return _initialPlayerName; }
        }

        public Text BetText
        {
            get { return _betText; }
        }

        public AuctionItem Item { get; set; }

        /// <summary>
        /// Only changes when UpdateTime runs, so it can lag behind the real clock between calls.
        /// </summary>
        public bool IsTimerEnded
        {
            get { return _timerEnded; }
        }
    }
}
