/*
 * Serializable holder for the UI references of one group-table row: rank, team name, two points
 * labels, team and extra images, and an info button object. Unity fills the private fields from
 * the inspector when this plain class is embedded in a component. The read-only properties expose
 * the references without allowing them to be replaced, though callers can still change the
 * referenced components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    [Serializable]
    public class UiElemContainerCareerGroup
    {
        [SerializeField]
        private GameObject _elementGo;
        [SerializeField]
        private Text _rank;
        [SerializeField]
        private Text _teamName;
        [SerializeField]
        private Text _points1;
        [SerializeField]
        private Text _points2;
        [SerializeField]
        private Image _teamImage;
        [SerializeField]
        private Image _uiImage;
        [SerializeField]
        private GameObject _infoButton;

        public GameObject ElementGo
        {
            get { return _elementGo; }
        }

        public Text Rank
        {
            get { return _rank; }
        }

        public Text TeamName
        {
            get { return _teamName; }
        }

        public Image TeamImage
        {
            get { return _teamImage; }
        }

        public Text Points1
        {
            get { return _points1; }
        }

        public Text Points2
        {
            get { return _points2; }
        }

        public Image UiImage
        {
            get { return _uiImage; }
        }

        public GameObject InfoButton
        {
            get { return _infoButton; }
        }
    }
}
