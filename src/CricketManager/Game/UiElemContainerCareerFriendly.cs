/*
 * Serializable holder for the UI references of one friendly-match row: user and team names, team
 * and user logo images, an online toggle and a play button. Unity fills the private fields from
 * the inspector when this plain class is embedded in a component. The read-only properties hand
 * the references to callers without letting them be reassigned.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class UiElemContainerCareerFriendly
    {
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private Text _userName;
        [SerializeField]
        private Text _teamName;
        [SerializeField]
        private ExtendedToggle _isOnline;
        [SerializeField]
        private ExtendedButton _play;
        [SerializeField]
        private Image _teamImage;
        [SerializeField]
        private Image _userLogoImage;

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public Text UserName
        {
            get { return _userName; }
        }

        public Text TeamName
        {
            get { return _teamName; }
        }

        public ExtendedToggle IsOnline
        {
            get { return _isOnline; }
        }

        public ExtendedButton Play
        {
            get { return _play; }
        }

        public Image TeamImage
        {
            get { return _teamImage; }
        }

        public Image UserLogoImage
        {
            get { return _userLogoImage; }
        }
    }
}
