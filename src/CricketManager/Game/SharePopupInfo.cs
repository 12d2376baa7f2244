namespace CricketManager.Game
{
    /// <summary>
    /// Text shown in a share pop-up. The parameterless form starts with empty title and
    /// description, but ShareImageUrl stays null.
    /// </summary>
    public class SharePopupInfo
    {
        public SharePopupInfo()
        {
            Title = string.Empty;
            Description = string.Empty;
        }

        public SharePopupInfo(string title, string description, string imageUrl)
        {
            Title = title;
            Description = description;
            ShareImageUrl = imageUrl;
        }

        public string Description { get; set; }
        public string Title { get; set; }
        public string ShareImageUrl { get; set; }
        public string TitleForApp { get; set; }
    }
}
