/*
 * Defines a ScriptableObject asset that holds an inspector-edited array of sound entries. Each
 * entry pairs a sound type with a name, both read-only in code. SoundSerializer loads this asset
 * from Resources.
 */
using UnityEngine;

namespace CricketManager.Game
{
	[System.Serializable]
	public class SoundData
	{
		#region Variables

		[SerializeField]
		private ESoundType _type;
		[SerializeField]
		private string _name;

		#endregion

		#region Properties

		public ESoundType Type
		{
			get
			{
				return _type;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		#endregion
	}

	public class SoundsContainer : ScriptableObject
	{
		#region Variables

		[SerializeField]
		private SoundData[] _sounds;

		#endregion

		#region Properties

		public SoundData[] SoundData
		{
			get
			{
				return _sounds;
			}
		}

		#endregion
	}
}
