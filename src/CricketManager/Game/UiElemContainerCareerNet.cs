/*
 * Serializable holder for the UI references of one match entry. It holds names, images and toggles
 * for a first and a second team, top and bottom score labels, a scheduled-time label, and separate
 * objects for a played score and a scheduled score. Unity fills the private fields from the
 * inspector when this plain class is embedded in a component, and callers reach them through
 * read-only properties.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class UiElemContainerCareerNet
    {
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private Text _firstTeamName;
        [SerializeField]
        private Text _secondTeamName;
        [SerializeField]
        private ExtendedToggle _firstToggle;
        [SerializeField]
        private ExtendedToggle _secondToggle;
        [SerializeField]
        private Text _topScore;
        [SerializeField]
        private Text _botScore;
        [SerializeField]
        private Text _scheduledMatchTime;
        /// <summary>
        /// The played score and the scheduled score are separate objects, so callers can switch
        /// either one on or off independently of the other.
        /// </summary>
        [SerializeField]
        private GameObject _playedMatchScore;
        [SerializeField]
        private GameObject _scheduledScore;
        [SerializeField]
        private Image _firstTeamImage;
        [SerializeField]
        private Image _secondTeamImage;

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public Text FirstTeamName
        {
            get { return _firstTeamName; }
        }

        public Text SecondTeamName
        {
            get { return _secondTeamName; }
        }

        public Image FirstTeamImage
        {
            get { return _firstTeamImage; }
        }

        public Image SecondTeamImage
        {
            get { return _secondTeamImage; }
        }

        public ExtendedToggle FirstToggle
        {
            get { return _firstToggle; }
        }

        public ExtendedToggle SecondToggle
        {
            get { return _secondToggle; }
        }

        /// <summary>
        /// These properties only return the references, so all text and visibility changes happen
        /// in the calling code.
        /// </summary>
        public Text TopScore
        {
            get { return _topScore; }
        }

        public Text BotScore
        {
            get { return _botScore; }
        }

        public Text ScheduledMatchTime
        {
            get { return _scheduledMatchTime; }
        }

        public GameObject PlayedMatchScore
        {
            get { return _playedMatchScore; }
        }

        public GameObject ScheduledScore
        {
            get { return _scheduledScore; }
        }
    }
}
