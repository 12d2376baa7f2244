namespace CricketManager.Game
{
	/// <summary>
	/// Settings screen in menu.
	/// </summary>
	public class SettingsData
	{
		/// <summary>
		/// Gets or sets Scene name to acess from this settings screen.
		/// </summary>
		public string SceneName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets show or hide back button.
		/// </summary>
		public bool ShowBackButton
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether to show or not login button.
		/// </summary>
		public bool ShowLoginButton
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether to disable login button.
		/// </summary>
		public bool DisableLoginButton
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets whether to hide replay tutorial button.
        /// </summary>
        public bool HideReplayTutorialButton
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets module arguments.
        /// </summary>
        public object[] Arguments
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether to show or not Feedback button.
        /// </summary>
        public bool HideFeedbackButton
        {
            get;
            set;
        }
    }
}
