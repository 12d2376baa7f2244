/*
 * ScrollRect whose drag overrides just forward to the base class. After the base LateUpdate, if a
 * sound controller is set and the squared scroll velocity exceeds 0.1, it calls
 * OnContentScrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class ExtendedScrollRect : ScrollRect
	{
		private const float cScrollSpeedSensitivity = 0.1f;
		private static ISoundsController _soundController;

		public static ISoundsController SoundController
		{
			// Keeps the first non-null controller; later assignments are ignored.
			set { _soundController = _soundController ?? value; }
		}

		public override void OnBeginDrag( PointerEventData eventData )
		{
			base.OnBeginDrag( eventData );
		}

		public override void OnDrag( PointerEventData eventData )
		{
			base.OnDrag( eventData );
		}

		public override void OnEndDrag( PointerEventData eventData )
		{
			base.OnEndDrag( eventData );
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if( _soundController != null )
			{
				if( velocity.sqrMagnitude > cScrollSpeedSensitivity )
				{
					OnContentScrolling();
				}
			}
		}

		private void OnContentScrolling()
		{
		}
	}
}
