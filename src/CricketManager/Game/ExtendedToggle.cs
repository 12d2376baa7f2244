/*
 * Toggle that plays a click sound on pointer clicks and offers SetValue to change isOn without
 * side effects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class ExtendedToggle : Toggle
	{
		private static ISoundsController _soundController;

		public static ISoundsController SoundController
		{
			set { _soundController = _soundController ?? value; }
		}

		private Toggle.ToggleEvent _currentEvent;
		private ToggleGroup _group;

		private readonly ToggleEvent _emptyEvent = new ToggleEvent();

		public override void OnPointerClick( PointerEventData eventData )
		{
			base.OnPointerClick( eventData );
			if( _soundController != null )
			{
				_soundController.PlayButtonClickSound();
			}
		}

		public void SetValue( bool value )
		{
			// Listeners and the group are detached before isOn is set, so no onValueChanged
			// callback fires and the group does not adjust this or other toggles. Both are
			// restored afterwards.
			_currentEvent = onValueChanged;
			onValueChanged = _emptyEvent;
			_group = group;
			group = null;
			isOn = value;
			group = _group;
			onValueChanged = _currentEvent;
		}
	}
}
