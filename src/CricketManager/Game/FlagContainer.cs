/*
 * Serializable pair of a flag sprite and an ECountryName value, so that lists of flags per country
 * can be edited in the inspector.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    [Serializable]
    public class FlagContainer
    {
        //-------------Variables--------------//
        [SerializeField]
        private Sprite _flagSprite;

        [SerializeField]
        private ECountryName _countryCode;

        //-------------Properties--------------//
        public Sprite FlagSprite
        {
            get { return _flagSprite; }
        }

        public ECountryName CountryCode
        {
            get { return _countryCode; }
        }
    }
}
