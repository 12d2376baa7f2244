/*
 * Image-swapping on/off indicator: setting IsOn stores the state and shows the on or off sprite.
 * The sprite is left untouched until IsOn is first assigned.
 */
using UnityEngine;
using PrineFen.Foundation.Unity;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class SpriteSwitchToggle : UnityMonoBehaviour
	{
		[SerializeField]
		private Image _targetGraphics;

		[SerializeField]
		private Sprite _onSprite;

		[SerializeField]
		private Sprite _offSprite;

		private bool _isOn;

		public bool IsOn
		{
			get { return _isOn; }
			set { SetValue( value ); }
		}

		private void SetValue( bool isOn )
		{
			_isOn = isOn;

			_targetGraphics.sprite = isOn ? _onSprite : _offSprite;
		}
	}
}
