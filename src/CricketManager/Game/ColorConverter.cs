using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Kit colours by the names the server gives them, with a capital first letter ("Red").
    /// </summary>
    public static class ColorConverter
    {
        private static readonly Color cOrange = new Color(1f, 0.5f, 0f);

        /// <summary>
        /// An unknown name gives white.
        /// </summary>
        public static Color StringToColor(string colorName)
        {
            switch (colorName)
            {
                case "Yellow": return Color.yellow;
                case "Orange": return cOrange;
                case "Red": return Color.red;
                case "Green": return Color.green;
                case "Blue": return Color.blue;
                case "Grey": return Color.grey;
                case "Black": return Color.black;
                default: return Color.white;
            }
        }
    }
}
