/*
 * One row in a list of players under treatment. It exposes its inspector-set widgets through
 * read-only properties: name and avatar, health and accept texts, the healing time text, the
 * progress object and filler image, the full-health marker, and the heal button with its image,
 * currency icon and cost text. Outside code fills these widgets and decides which to show.
 * PlayerInfo, ContentIndex and IsOnTraining are plain settable values that this class stores but
 * never reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class HealingPlayersPanel : MonoBehaviour
    {
        //--------Variables------//
        [SerializeField]
        private GameObject _elementGo;

        [SerializeField]
        private Text _playerName;

        [SerializeField]
        private Image _avatar;

        [SerializeField]
        private GameObject _progressObject;

        [SerializeField]
        private Text _healthText;

        [SerializeField]
        private Text _acceptText;

        [SerializeField]
        private Text _healingTime;

        [SerializeField]
        private Image _progressFiller;

        [SerializeField]
        private GameObject _fullHealthImage;

        [SerializeField]
        private Button _healButton;

        [SerializeField]
        private Image _healButtonImage;

        [SerializeField]
        private Image _currencyImage;

        [SerializeField]
        private Text _healCostText;

        //--------Properties------//

        public HospitalPlayerInfo PlayerInfo { get; set; }

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public Text PlayerName
        {
            get { return _playerName; }
        }

        /// <summary>
        /// Not read or changed inside this class, so its meaning is set entirely by the code that
        /// assigns it.
        /// </summary>
        public int ContentIndex { get; set; }

        public bool IsOnTraining { get; set; }

        public Image Avatar
        {
            get { return _avatar; }
        }
        public GameObject ProgressObject
        {
            get { return _progressObject; }
        }
        public Text HealthText
        {
            get { return _healthText; }
        }
        public Text AcceptText
        {
            get { return _acceptText; }
        }
        public Text HealingTIme
        {
            get { return _healingTime; }
        }
        public Image ProgressFiller
        {
            get { return _progressFiller; }
        }
        public GameObject FullHealthImage
        {
            get { return _fullHealthImage; }
        }
        public Button HealButton
        {
            get { return _healButton; }
        }
        public Image HealButtonImage
        {
            get { return _healButtonImage; }
        }
        public Image CurrencyImage
        {
            get { return _currencyImage; }
        }
        public Text HealCostText
        {
            get { return _healCostText; }
        }
    }
}
