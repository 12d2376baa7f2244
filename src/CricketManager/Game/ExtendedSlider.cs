/*
 * Slider that asks the shared sound controller to play its slider sound on every drag event, after
 * the base handling moves the value.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class ExtendedSlider : Slider
	{
		private static ISoundsController _soundController;

		public static ISoundsController SoundController
		{
			set { _soundController = _soundController ?? value; }
		}

		public override void OnDrag( PointerEventData eventData )
		{
			base.OnDrag( eventData );
			if( _soundController != null )
			{
				_soundController.PlaySliderSoundType();
			}
		}
	}
}
