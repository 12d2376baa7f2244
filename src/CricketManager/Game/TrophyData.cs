using System;
using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Container for trophies on <see cref="TrophyItem"/>.
	/// </summary>
	public class TrophyData : ScriptableObject
	{
		/// <summary>
		/// Array of <see cref="TrophyInfoContainer"/>, edited in inspector.
		/// </summary>
		[SerializeField]
		private TrophyInfoContainer[]
			_infos;
		
		/// <summary>
		/// Return array of <see cref="_infos"/>
		/// </summary>
		public TrophyInfoContainer[] TrophyContainer
		{
			get
			{
				return _infos;
			}
		}
	}
}
