namespace CricketManager.Game
{
    /// <summary>
    /// The user's player form: its pattern, the two colour names and the template image.
    /// </summary>
    public class PlayerFormConstructorInfo
    {
        #region Properties

        public PlayerFormInfo PlayerFormInfo { get; set; }
        public string PrimaryColor { get; set; }
        public string PatternColor { get; set; }
        public string TemplateUrl { get; set; }

        #endregion Properties
    }
}
