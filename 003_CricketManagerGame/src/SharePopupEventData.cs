namespace CricketManager.Game
{
    /// <summary>
    /// Text shown in a share pop-up. The parameterless form starts with empty title and
    /// description, but ImageUrl stays null.
    /// </summary>
    public class SharePopupEventData
    {
        public SharePopupEventData()
        {
            Title = string.Empty;
            Description = string.Empty;
        }

        public SharePopupEventData(string title, string description, string imageUrl)
        {
            Title = title;
            Description = description;
            ImageUrl = imageUrl;
        }

        public string Description { get; set; }
        public string Title { get; set; }
        public string ImageUrl { get; set; }
    }
}
