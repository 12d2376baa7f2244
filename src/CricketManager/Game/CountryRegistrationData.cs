/*
 * Inspector-filled pair linking a country to a UI toggle; code reads both but cannot reassign
 * either reference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	[Serializable]
	public class CountryRegistrationData
	{
		[SerializeField]
		private ECountryName _countryName;

		[SerializeField]
		private Toggle _toggleGo;

		public ECountryName CountryName
		{
			get { return _countryName; }
		}

		public Toggle ToggleGo
		{
			get { return _toggleGo; }
		}
	}
}
