using System;
using UnityEngine;


namespace CricketManager.Game
{
	/// <summary>
	/// Container for trophy data.
	/// </summary>
	[Serializable]
	public class TrophyInfoContainer
	{
		/// <summary>
		/// Identifier exposed through Id; serialized from the inspector.
		/// </summary>
		[SerializeField]
		private int
			_id;
		/// <summary>
		/// Type of trophy.
		/// </summary>
		[SerializeField]
		private ETournamentLeagueType
			_type;

		/// <summary>
		/// Name of sprite that will be used as trophy sprite.
		/// </summary>
		[SerializeField]
		private string
			_enabledSpriteName;

		/// <summary>
		/// League country.
		/// </summary>
		[SerializeField]
		private ECountryName
			_countryName;

		/// <summary>
		/// Type of this trophy.
		/// </summary>
		public ETournamentLeagueType
			Type
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Sprite name for enabled trophy.
		/// </summary>
		public string
			EnabledSpriteName
		{
			get
			{
				return _enabledSpriteName;
			}
		}

		/// <summary>
		/// Identifier set in the inspector.
		/// </summary>
		public int Id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// Country of the league this trophy belongs to.
		/// </summary>
		public ECountryName Country
		{
			get
			{
				return _countryName;
			}
		}
    }
}
