/*
 * Grid entry for one friend, exposing its avatar image, name text and invite toggle, plus a
 * settable FriendInfo that other code assigns.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class FriendGridElement : UnityMonoBehaviour
    {
        [SerializeField]
        private Image _avatarImage;

        [SerializeField]
        private ExtendedToggle _inviteToggle;

        [SerializeField]
        private Text _name;

        public FriendInfo Info { get; set; }

        /// <summary>
        /// Reads the toggle's current state on every call, so it reflects clicks without any cached
        /// copy.
        /// </summary>
        public bool IsInvited
        {
            get { return _inviteToggle.isOn; }
        }

        public Image AvatarImage
        {
            get { return _avatarImage; }
        }

        public Text Name
        {
            get { return _name; }
        }

        public ExtendedToggle InviteToggle
        {
            get { return _inviteToggle; }
        }
    }
}
