/*
 * Wraps one highlights entry of a scrolling list for IUIScrollingElement. It exposes the entry's
 * GameObject, Transform and CanvasGroup, plus its icon, name and duration widgets. Offset is the
 * only settable property and starts at 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class UiElementStatisticsHighlights : IUIScrollingElement
    {
        /// <summary>
        /// Copies references out of the container. The CanvasGroup is looked up on the root
        /// GameObject, and Unity's GetComponent returns null when none is attached.
        /// </summary>
        public UiElementStatisticsHighlights(UiElemContainerStatisticsHighlights buttonObject)
        {
            UiGameObject = buttonObject.ElementGo;
            UiTransform = UiGameObject.transform;
            UiCanvasGroup = UiGameObject.GetComponent<CanvasGroup>();
            HighlightIcon = buttonObject.HighlightIcon;
            HighlightName = buttonObject.HighlightName;
            HighlightDuration = buttonObject.HighlightDuration;
        }

        public CanvasGroup UiCanvasGroup { get; private set; }

        public GameObject UiGameObject { get; private set; }

        public Transform UiTransform { get; private set; }

        public Image HighlightIcon { get; private set; }

        public Text HighlightName { get; private set; }

        public Text HighlightDuration { get; private set; }

        public float Offset { get; set; }
    }
}
