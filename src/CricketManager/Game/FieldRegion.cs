/*
 * Ties a field region and point index to a scene Transform.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public struct FieldRegion
    {
        public int PointIndex;
        public EFieldRegion FieldZone;
        public Transform Point;
    }
}
