/*
 * Represents an in-game letter with a date, theme, category, message and colour scheme. The
 * content fields are read-only after construction, while IsRead and ColorScheme stay settable.
 */
namespace CricketManager.Game
{
    public class Letter
    {
        public Letter(string date, string theme, ELetterCategory category, string message, int colorScheme)
        {
            Date = date;
            Theme = theme;
            Category = category;
            Message = message;
            ColorScheme = colorScheme;

            // Every new letter starts unread.
            IsRead = false;
        }

        public bool IsRead { get; set; }
        public int ColorScheme { get; set; }
        public string Date { get; private set; }
        public string Theme { get; private set; }
        public ELetterCategory Category { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// Declared inside Letter, so outside code refers to it as Letter.ELetterCategory.
        /// </summary>
        public enum ELetterCategory
        {
            Community,
            Team,
            Tips
        }
    }
}
