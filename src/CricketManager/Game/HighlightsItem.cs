/*
 * Plain data holder pairing a highlight's name with its duration string.
 */
namespace CricketManager.Game
{
    public class HighlightsItem
    {
        public string HighlightName{ get; set; }

        public string HighlightDuration{ get; set; }
    }
}
