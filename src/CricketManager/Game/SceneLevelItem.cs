/*
 * Shows a level number and an experience bar. The three-argument SetLevel turns experience into a
 * ratio (for example, 30 of 120 gives 0.25) and hands it to the two-argument form, which fills the
 * image and writes the level text.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class SceneLevelItem : UnityMonoBehaviour
    {
        [SerializeField]
        private Text _levelText;

        [SerializeField]
        private Image _levelFiller;

        public Text LevelText { get { return _levelText; } }
        
        public Image Filler { get { return _levelFiller; } }

        public void SetLevel(int level, float currentExp, float expToNextLevel)
        {
            SetLevel(level, currentExp / expToNextLevel);
        }

        public void SetLevel(int level, float expPercent)
        {
            // Values above 1 are read as percentages: 45 becomes 0.45, while 0.3 stays 0.3.
            expPercent = expPercent > 1 ? expPercent / 100 : expPercent;

            if (_levelFiller != null)
            {
                _levelFiller.fillAmount = expPercent;
            }

            if (_levelText != null)
            {
                // Levels below 1 are shown as 1, so a level of 0 displays "1".
                _levelText.text = Convert.ToString(Mathf.Clamp(level, 1, int.MaxValue));
            }
        }

        private void Awake()
        {
            if (_levelText == null)
            {
                _levelText = GetComponentInChildren<Text>();
            }
        }
    }
}
