/*
 * Scrolling-list element for one mail letter row: the constructor copies image, theme, date,
 * message and match-image references from a UiElementContainer and caches the root transform and
 * CanvasGroup. Only Offset changes after construction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class LetterUiComponent : IUIScrollingElement
    {
        public LetterUiComponent(UiElementContainer buttonObject)
        {
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            LetterImage = buttonObject.Image;
            Theme = buttonObject.Theme;
            Date = buttonObject.Date;
            var unreadIcon = buttonObject.UnreadIcon;
            Message = buttonObject.Message;
            // Keeps the unread icon's CanvasGroup rather than the icon itself; a missing icon
            // reference makes this constructor throw.
            UnreadIconAlpha = unreadIcon.GetComponent<CanvasGroup>();
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            MatchImage = buttonObject.MatchImage;
        }

        public CanvasGroup UiCanvasGroup { get; private set; }
        public GameObject UiGameObject { get; private set; }
        public Transform UiTransform { get; private set; }
        public CanvasGroup UnreadIconAlpha { get; private set; }
        public Text Date { get; private set; }
        public Text Theme { get; private set; }
        public Text Message { get; private set; }
        public RawImage LetterImage { get; private set; }
        public GameObject MatchImage { get; private set; }
        public float Offset { get; set; }
    }
}
