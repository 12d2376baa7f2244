/*
 * Serializable pair of a daily quest reward type and a Unity Texture.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public struct DailyQuestRewardIcon
    {
        public EDailyQuestRewardType RewardType;
        public Texture Texture;

    }
}
