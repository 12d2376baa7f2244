/*
 * Cycles an Image through a sprite array at a fixed interval, using a coroutine started by name.
 * It either loops forever, or stops after the last frame, runs an optional callback and hides the
 * object. StartAnimation stops any running instance before starting a new one, and StopAnimation
 * halts it and hides the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace CricketManager.Game
{
    public class SpriteLoopAnimator : MonoBehaviour
    {
        private const string cSwapCoroutineName = "SwapSprites";
        [SerializeField] private Image _image;

        private Sprite[] _sprites;
        private Action _callback;
        private float _time = 0.03f;
        private bool _infinite = true;

        public void StartAnimation(Sprite[] sprites, bool infinite = true, float time = 0.03f, Action callback = null)
        {
            _sprites = sprites;
            // The object is activated before the coroutine starts, because Unity does not run
            // coroutines on an inactive object.
            gameObject.SetActive(true);
            _time = time;
            _infinite = infinite;
            _callback = callback;
            // Stopping by name first keeps a second call from leaving two loops writing to the
            // same image.
            StopCoroutine(cSwapCoroutineName);
            StartCoroutine(cSwapCoroutineName);
        }

        public void StopAnimation()
        {
            StopCoroutine(cSwapCoroutineName);
            gameObject.SetActive(false);
        }

        private IEnumerator SwapSprites()
        {
            // The delay is read once when the coroutine starts, so changing _time later has no
            // effect on a running loop.
            var waitTime = new WaitForSeconds(_time);

            var index = 0;
            while (true)
            {
                _image.sprite = _sprites[index];
                if ((!_infinite) && (index == _sprites.Length - 1))
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                    gameObject.SetActive(false);
                    yield break;
                }
                // The modulo wraps the frame index. With 3 sprites the frames run 0, 1, 2, 0, and
                // so on.
                index = (index + 1)%_sprites.Length;
                yield return waitTime;
            }
        }
    }
}
