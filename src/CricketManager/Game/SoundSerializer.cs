/*
 * Deserialize loads a SoundsContainer asset from Resources by path and returns its sound array. If
 * no asset exists at that path, it throws NullReferenceException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
	public class SoundSerializer : ISoundSerializer
	{
		#region Methods

		public void Serialize(List<SoundData> sounds, string path)
		{
		}

		public SoundData[] Deserialize(string resourcePath)
		{
			SoundsContainer container = Resources.Load<SoundsContainer>(resourcePath);
			return container.SoundData;
		}

		#endregion
	}
}
