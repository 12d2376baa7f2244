/*
 * Shows one opponent row: an avatar or a waiting placeholder, a name, an online toggle, and either
 * an invite button or a waiting marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class QuickMatchUIElement : MonoBehaviour {

        /// <summary>
        /// _playerAvatar represents UI element, which shows the player avatar
        /// </summary>
        [SerializeField]
        private Image _playerAvatar;

    [SerializeField]
    private SpriteSwitchToggle _onlineToggle;

    [SerializeField]
    private Text _playerName;

        /// <summary>
        /// Furher attributes are used to manage invite button state
        /// </summary>
        [SerializeField]
        private Button _inviteButton;

        [SerializeField]
        private Image _waitingImage;

        [SerializeField]
        private Image _avatarWaitingImage;

        /// <summary>
        /// An offline player shows neither the invite button nor the waiting image. An online
        /// player shows exactly one of them, depending on isWaiting. A null avatar hides the avatar
        /// image and shows its placeholder.
        /// </summary>
        public void SetData (Sprite avatar, string name, bool isOnline, bool isWaiting) {
            _playerAvatar.sprite = avatar;
            _playerName.text = name;
            _onlineToggle.IsOn = isOnline;
            _inviteButton.gameObject.SetActive(isOnline && !isWaiting);
            _waitingImage.gameObject.SetActive(isOnline && isWaiting);
            	_playerAvatar.gameObject.SetActive(avatar != null);
			_avatarWaitingImage.gameObject.SetActive(avatar == null);
        }
    }
}
