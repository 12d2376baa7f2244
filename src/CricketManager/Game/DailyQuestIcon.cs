/*
 * Serializable pair of a daily quest section type and a texture string.
 */
using System;

namespace CricketManager.Game
{
    [Serializable]
    public struct DailyQuestIcon
    {
        public EDailyquestSectionType SectionType;
        public string Texture;
    }
}
