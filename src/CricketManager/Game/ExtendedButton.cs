/*
 * Button that plays a click sound after normal click handling, but only when it is interactable
 * and DisablePlaySound is false. The static controller is shared by all instances and keeps the
 * first non-null value assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class ExtendedButton : Button
	{
		private static ISoundsController _soundController;

		public static ISoundsController SoundController
		{
			set { _soundController = _soundController ?? value; }
		}

		public bool DisablePlaySound { get; set; }

		public override void OnPointerClick( PointerEventData eventData )
		{
			base.OnPointerClick( eventData );
			if( _soundController != null && interactable && !DisablePlaySound )
			{
				_soundController.PlayButtonClickSound();
			}
		}
	}
}
