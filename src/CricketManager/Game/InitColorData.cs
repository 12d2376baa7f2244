/*
 * Holds color arrays for UI backgrounds and text. The parameterless constructor supplies
 * one-element white arrays, while the other constructor stores whatever arrays it is given, null
 * included.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class InitColorData
    {
        public InitColorData(Color[] backgroundColors, Color[] textColors)
        {
            UiElementColor = backgroundColors;
            UiTextColor = textColors;
        }

        public InitColorData()
        {
            UiElementColor = new Color[1] { Color.white };
            UiTextColor = new Color[1] { Color.white };
        }

        public Color[] UiElementColor { get; private set; }
        public Color[] UiTextColor { get; private set; }
    }
}
