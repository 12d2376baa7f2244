/*
 * Maps EButtonType values to sprites through an inspector-filled array stored in a
 * ScriptableObject asset. ButtonItem is one serializable pair of type and sprite.
 */
using UnityEngine;

using System;

namespace CricketManager.Game
{
    [Serializable]
    public class ButtonItem
    {
        [SerializeField] private EButtonType _buttonType;
        [SerializeField] private Sprite _buttonSprite;

        public Sprite ButtonSprite
        {
            get { return _buttonSprite; }
        }

        public EButtonType ButtonType
        {
            get { return _buttonType; }
        }
    }

    public class ButtonsData : ScriptableObject
    {
        [SerializeField] private ButtonItem[] _buttons;

        /// <summary>
        /// Linear search that returns the sprite of the first matching entry, so later duplicates
        /// of a type are ignored. Returns null when no entry matches.
        /// </summary>
        public Sprite GetButtonSprite(EButtonType type)
        {
            foreach (var buttonItem in _buttons)
            {
                if (buttonItem.ButtonType == type)
                    return buttonItem.ButtonSprite;
            }

            return null;
        }

        public ButtonItem[] Buttons
        {
            get { return _buttons; }
        }
    }
}
