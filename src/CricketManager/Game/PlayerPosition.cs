/*
 * Mutable class pairing a position with a rotation, so every reference to one instance sees the
 * same edits.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public class PlayerPosition
    {
        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }
    }
}
