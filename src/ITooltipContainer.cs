/*
 * Exposes a tooltip's container object, image and text, plus its UpsideSprite and DownsideSprite.
 */
using UnityEngine;
using UnityEngine.UI;
using CricketManager.Game;

public interface ITooltipContainer
{
    Sprite UpsideSprite { get; }

    Sprite DownsideSprite { get; }

    GameObject Container { get; }

    Image TooltipImage { get; }

    Text TooltipText { get; }
}
