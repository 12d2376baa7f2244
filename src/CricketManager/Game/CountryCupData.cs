/*
 * Inspector-filled pair linking a country to its cup sprite; code can only read both values.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
	[Serializable]
	public class CountryCupData
	{
		[SerializeField]
		private ECountryName _countryName;

		[SerializeField]
		private Sprite _cupSprite;

		public ECountryName CountryName
		{
			get { return _countryName; }
		}

		public Sprite CupSprite
		{
			get { return _cupSprite; }
		}
	}
}
