/*
 * Writes a SoundData list to a path and reads an array back from a resource path.
 */
using System.Collections.Generic;

namespace CricketManager.Game
{
    public interface ISoundSerializer
    {
        void Serialize(List<SoundData> sounds, string path);

        SoundData[] Deserialize(string resourcePath);
    }
}
