/*
 * Shows fitness and morale booster badges with the time left. Start resolves IUserGameData and
 * flags a refresh. Update retries Refresh each frame until the user data holds booster items. From
 * then on, every frame it recomputes the remaining time and hides a badge once it runs out, or
 * else rewrites its label and tooltip through SetData. BoosterItems entries 0 and 1 feed fitness
 * and entries 2 and 3 feed morale, so the list needs at least four entries.
 */
using System;

using PrineFen.Foundation.Unity;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class BoosterPanel : UnityMonoBehaviour
    {
        private const string cFitnessFormatRegular = "\n\nAll players don't get the injuries\nand they always have full fitness.\n\n";
        private const string cFitnessFormatBold = "Full fitness\n\n\n\n\nTime left: {0}";

        private const string cMoraleFormatRegular = "\n\nAll players always have full morale.\n\n";
        private const string cMoraleFormatBold = "Full morale\n\n\n\nTime left: {0}";

        private const string cTimeFormat = "{0} days {1} hours";
        private const string cDaysLeftFormat = "{0}d.";
        private const string cHoursLeftFormat = "{0}h.";

        [SerializeField] private GameObject _fitnessRoot;
        [SerializeField] private GameObject _moraleRoot;

        [SerializeField] private TooltipButton _fitnessButton;
        [SerializeField] private TooltipButton _moraleButton;
        [SerializeField] private Text _fitnessText;
        [SerializeField] private Text _moraleText;

        private DateTime _fitnessEndTime;
        private DateTime _moraleEndTime;
        private TimeSpan _fitnessTimeLeft;
        private TimeSpan _moraleTimeLeft;
        private bool _fitnessEnabled;
        private bool _moraleEnabled;
        /// <summary>
        /// _requireRefresh stays true until a Refresh call succeeds. _isRequestSent stops Refresh
        /// from sending more than one list request.
        /// </summary>
        private bool _requireRefresh;
        private bool _isRequestSent;

        private IUserGameData _data;

        private void Start()
        {
            _data = ResolveDependency<IUserGameData>();

            _requireRefresh = true;
        }

        private void Processupdate()
        {
            _data.Shop.GetBoostersList(null, null);
        }

        /// <summary>
        /// Returns false while BoosterItems is null, sending the shop request only on the first
        /// such call. Once data exists, it derives the enabled flags and end times and shows or
        /// hides both roots.
        /// </summary>
        private bool Refresh()
        {
            if (_data.BoosterItems == null)
            {
                if (!_isRequestSent)
                {
                    _isRequestSent = true;
                    _data.Shop.GetBoostersList(null, null);
                }

                return false;
            }

            _moraleEnabled = _data.BoosterItems[2].IsBought || _data.BoosterItems[3].IsBought;
            _fitnessEnabled = _data.BoosterItems[0].IsBought || _data.BoosterItems[1].IsBought;

            if (_moraleEnabled)
            {
                // A booster counts as active if either of its two items is bought. Its end time is
                // the later ExpireDate of the pair.
                _moraleEndTime = _data.BoosterItems[2].ExpireDate > _data.BoosterItems[3].ExpireDate
                                     ? _data.BoosterItems[2].ExpireDate
                                     : _data.BoosterItems[3].ExpireDate;
            }

            if (_fitnessEnabled)
            {
                _fitnessEndTime = _data.BoosterItems[0].ExpireDate > _data.BoosterItems[1].ExpireDate
                                      ? _data.BoosterItems[0].ExpireDate
                                      : _data.BoosterItems[1].ExpireDate;
            }

            _fitnessRoot.SetActive(_fitnessEnabled);
            _moraleRoot.SetActive(_moraleEnabled);

            return true;
        }

        private void Update()
        {
            if (_requireRefresh)
            {
                _requireRefresh = !Refresh();
            }

            if (_fitnessEnabled)
            {
                // Time left is measured against DateTime.UtcNow, and a negative span means the
                // booster has expired.
                _fitnessTimeLeft = _fitnessEndTime - DateTime.UtcNow;

                if (_fitnessTimeLeft.Ticks < 0)
                {
                    _fitnessEnabled = false;
                    _fitnessRoot.SetActive(false);
                    // Returning here skips the morale update for this frame; morale is handled
                    // again on the next frame.
                    return;
                }
                else
                {
                    SetData(_fitnessButton, _fitnessText, cFitnessFormatRegular, cFitnessFormatBold, _fitnessTimeLeft);
                }
            }

            if (_moraleEnabled)
            {
                _moraleTimeLeft = _moraleEndTime - DateTime.UtcNow;

                if (_moraleTimeLeft.Ticks < 0)
                {
                    _moraleEnabled = false;
                    _moraleRoot.SetActive(false);
                }
                else
                {
                    SetData(_moraleButton, _moraleText, cMoraleFormatRegular, cMoraleFormatBold, _moraleTimeLeft);
                }
            }
        }

        private void SetData(TooltipButton button, Text text, string tooltipFormatRegular, string tooltipFormatBold, TimeSpan timeLeft)
        {
            // With a day or more left the label shows days, otherwise hours. For example, 2 days 5
            // hours gives 2d. with a tooltip time of 2 days 5 hours, while 7 hours gives 7h.
            bool moreThanOneDay = timeLeft.Days > 0;
            string labelFormat = moreThanOneDay ? cDaysLeftFormat : cHoursLeftFormat;
            int daysLeft = moreThanOneDay ? timeLeft.Days : timeLeft.Hours;
            text.text = string.Format(labelFormat, daysLeft);

            var tooltipBoldTime = string.Format(cTimeFormat, timeLeft.Days, timeLeft.Hours);

            button.TooltipText = tooltipFormatRegular;
            button.TooltipTextBold = string.Format(tooltipFormatBold, tooltipBoldTime);
        }
    }
}
