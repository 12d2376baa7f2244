namespace CricketManager.Game
{
    /// <summary>
    /// A colour on sale for logos and player forms.
    /// </summary>
    public class ColorInfo
    {
        #region Properties

        public string ColorName { get; set; }
        public int ColorCost { get; set; }

        #endregion Properties
    }
}
