/*
 * Mutable class joining a socket position, an AnimationInfo and a Transform; because AnimationInfo
 * is a struct property, its fields change only when a whole new value is assigned.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public class PlayerSocketInfo
    {
        public Vector3 SocketPosition { get; set; }

        public AnimationInfo AnimationInfo { get; set; }

        public Transform SocketPoint { get; set; }
    }
}
