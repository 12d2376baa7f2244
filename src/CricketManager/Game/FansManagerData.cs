/*
 * Serializable settings for building the crowd: parent objects, idle and movable materials, a
 * colour palette, a fill value, a cycles-per-second count and the tile grid's width and height.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public struct FansManagerData
    {
        public GameObject[] FansParent;
        public Material IdleMaterial;
        public Material MovableMaterial;
        public Color[] Colors;
        public float FansFill;
        public int CyclesPerSecond;
        public int TilesCountWidth;
        public int TilesCountHeight;
    }
}
