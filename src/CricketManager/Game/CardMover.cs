/*
 * Rotates a card between two serialized Euler angles as ProcessUpdate adds to a progress value,
 * and swaps which face object is shown when the card turns past a right angle. The read-only
 * properties give callers the card's child elements.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace CricketManager.Game
{
    public class CardMover : MonoBehaviour
    {
        private const float cRightAngle = 90f;

        [SerializeField] private Text _name;
        [SerializeField] private Image _avatar;
        [Range(0f, 1f)] [SerializeField] private float _rotator;
        [SerializeField] private bool _isOnFrondSide;
        [SerializeField] private Vector3 _initialAngle;
        [SerializeField] private Vector3 _targetAngle;
        [SerializeField] private GameObject _frontSide;
        [SerializeField] private GameObject _backSide;
        [SerializeField] private GameObject _shadow;

        [SerializeField]
        private readonly bool _switchSides = true;

        private bool _lastStateIsFront;

        public void ProcessUpdate(float value)
        {
            // Nothing clamps the total here, but Vector3.Lerp clamps its factor to 0..1. Values
            // above 1 therefore hold the card at _targetAngle.
            _rotator += value;
            transform.localRotation = Quaternion.Euler(Vector3.Lerp(_initialAngle, _targetAngle, _rotator));
            // eulerAngles reports each axis in 0..360, so an axis turned to -10 reads as 350 and
            // counts as past the right angle. For example, going from (0,0,0) to (0,180,0) at
            // progress 0.5 gives y = 90, which is not below 90, so the back is shown.
            var xAngle = transform.localRotation.eulerAngles.x < cRightAngle;
            var yAngle = transform.localRotation.eulerAngles.y < cRightAngle;
            var zAngle = transform.localRotation.eulerAngles.z < cRightAngle;
            _isOnFrondSide = xAngle && yAngle && zAngle;
            // Faces are toggled only when the state differs from the previous call. That state
            // starts as false, so a card that begins on its back is not toggled on the first call.
            if (_switchSides && _isOnFrondSide != _lastStateIsFront)
            {
                _frontSide.SetActive(_isOnFrondSide);
                _backSide.SetActive(!_isOnFrondSide);
            }
            _lastStateIsFront = _isOnFrondSide;
        }

        public GameObject Shadow
        {
            get { return _shadow; }
        }

        public Image Avatar
        {
            get { return _avatar; }
        }

        public GameObject BackSide
        {
            get { return _backSide; }
        }

        public float Rotator
        {
            get { return _rotator; }
        }

        public Text Name
        {
            get { return _name; }
        }
    }
}
