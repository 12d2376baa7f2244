/*
 * Inspector-filled pair linking a dismissal name string to its sprite; both values are exposed
 * read-only to code.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
	[Serializable]
	public class DismissIconContainer
	{
		[SerializeField]
		private string _dismissName;
		[SerializeField]
		private Sprite _dismissSprite;

		public string DismissName
		{
			get { return _dismissName; }
		}

		public Sprite DismissSprite
		{
			get { return _dismissSprite; }
		}
	}
}
