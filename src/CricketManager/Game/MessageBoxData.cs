/*
 * Holds a rival team sprite, set once through the constructor.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class MessageBoxData
    {
        public MessageBoxData(Sprite rivalTeamSprite)
        {
            RivalTeamSprite = rivalTeamSprite;
        }

        public Sprite RivalTeamSprite { get; private set; }
    }
}
