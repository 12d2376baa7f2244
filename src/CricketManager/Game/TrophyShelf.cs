using System;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	/// <summary>
	/// Represents shelf with rack and container of trophies.
	/// </summary>
	[Serializable]
	public class TrophyShelf : MonoBehaviour
	{
		/// <summary>
		/// Container with trophies. 
		/// </summary>
		[SerializeField]
		private CanvasGroup[]
			_holders;

		/// <summary>
		/// Text component for trophy container.
		/// </summary>
		[SerializeField]
		private Text[]
			_texts;

		/// <summary>
		/// Image for enabled trophy state.
		/// </summary>
		[SerializeField]
		private Image[]
			_enabledTrophyImages;

		/// <summary>
		/// Image for disabled trophy state.
		/// </summary>
		[SerializeField]
		private Image[]
			_disabledTrophyImages;

		/// <summary>
		/// Toggle trophies UI element. 
		/// </summary>
		[SerializeField]
		private Toggle[]
			_trophyToggles;

		/// <summary>
		/// Trophies container.
		/// </summary>
		public CanvasGroup[]
			Holders
		{
			get
			{
				return _holders;
			}
		}	
		
		/// <summary>
		/// Texts container.
		/// </summary>
		public Text[]
			Texts
		{
			get
			{
				return _texts;
			}
		}

		/// <summary>
		/// Enabled images of trophies.
		/// </summary>
		public Image[]
			EnabledTrophyImages
		{
			get
			{
				return _enabledTrophyImages;
			}
		}

		/// <summary>
		/// Disabled images of trophies.
		/// </summary>
		public Image[]
			DisabledTrophyImages
		{
			get
			{
				return _disabledTrophyImages;
			}
		}

		/// <summary>
		/// Toggle elements for trophies.
		/// </summary>
		public Toggle[]
			TrophyToggles
		{
			get
			{
				return _trophyToggles;
			}
		}

		/// <summary>
		/// Holders, texts, images and toggles are expected to share indexes so slot i lines up
		/// across all arrays.
		/// </summary>
		public GameObject[]
			TrophyObjects
		{
			get
			{
				// A new array is built on every read; cache it if used in a loop.
				var result = new GameObject[_trophyToggles.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = _trophyToggles[i].gameObject;
				}

				return result;
			}
		}
	}
}
