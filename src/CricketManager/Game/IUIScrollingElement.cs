/*
 * Exposes what a scrolling list needs from an item: its GameObject, its Transform, a CanvasGroup
 * for fading, and an offset.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public interface IUIScrollingElement
    {
        GameObject UiGameObject { get; }

        Transform UiTransform { get; }

        CanvasGroup UiCanvasGroup { get; }

        float Offset { get; }
    }
}
