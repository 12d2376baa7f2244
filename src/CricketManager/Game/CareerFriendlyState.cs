/*
 * Holds the state for the career friends list. On push it records whether the list opens on
 * friends. It pre-fetches the team logos of the listed players and passes page-index queries on to
 * the career scene behaviour.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class CareerFriendlyState : CricketSubstate<CareerFriendlyBehaviour>
    {
        #region Properties

        public bool StartWithFriends { get; set; }

        public ISoundsController SoundsController { get; private set; }

        #endregion //Properties

        #region Inheritance

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            SoundsController = ResolveDependency<ISoundsController>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Any bool among the push arguments sets StartWithFriends. With several bools the last
            // one wins, and with none the previous value stays.
            foreach (var arg in args)
            {
                if (arg is bool)
                {
                    StartWithFriends = (bool)arg;
                }
            }
        }

        #endregion //Inheritance

        #region Methods

        /// <summary>
        /// Downloads the team logos of the listed players.
        /// </summary>
        /// <param name="onDataDownloaded">On data downloaded.</param>
        public void DownloadTeamLogos(Action onDataDownloaded)
        {
            // Logo URLs are collected without duplicates so each distinct logo is requested once;
            // players from teams A, A and B give two URLs. onDataDownloaded is handed straight to
            // GetSprites.
            var urls = new List<string>();

            foreach (var item in UserGameDataController.CareerFriendlyPlayers)
            {
                if (!urls.Contains(item.TeamLogoUrl))
                {
                    urls.Add(item.TeamLogoUrl);
                }
            }

            UserGameDataController.GetSprites(urls.ToArray(), onDataDownloaded);
        }

        /// <summary>
        /// Increments the index of the current career team page
        /// </summary>
        public int IncrementTeamListPageIndex()
        {
            // The page index lives in CareerSceneBehaviour; this state only forwards the call and
            // returns its result.
            return GetLevelBehaviour<CareerSceneBehaviour>().IncrementTeamListPageIndex();
        }

        /// <summary>
        /// Gets amount of players listed per page.
        /// </summary>
        public int PlayerLimitPerPage()
        {
            return GetLevelBehaviour<CareerSceneBehaviour>().cPlayerListLimit;
        }

        #endregion //Methods
    }
}
