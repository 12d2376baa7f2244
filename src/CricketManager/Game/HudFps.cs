/*
 * Shows a frame-rate readout with a build label in the top-left corner using the immediate-mode
 * GUI. Update adds one rate sample and counts one frame each frame. A coroutine started in Start
 * averages those sums every half second into a string and resets them, and OnGUI draws that
 * string. Sizes come from one scale ratio, worked out once in Start against a 2048 by 1536
 * reference.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class HudFps : MonoBehaviour
    {
        private const int cHudWidth = 300;
        private const int cHudHeight = 120;
        private const int cFontSize = 40;
        private const string cTextFormat = "f";
        private const string cBuildData = "\nVersion: 0.9.45\n";

        private const float cFpsMaxClamp = 10;
        private const float cFrequency = 0.5f; // The update frequency of the fps
        private const int cNbDecimal = 2;
        private const int cStartPosX = 10;

        private float _accum; // FPS accumulated over the interval
        private int _frames; // Frames drawn over the interval
        private string _sFps = string.Empty; // The fps formatted into a string.
        private GUIStyle _style;

        private readonly Vector2 _referenceResolution = new Vector2(2048f, 1536f);

        private int _startPosY = cStartPosX;
        private float _scaleRatio;
        private Rect _startRect;

        public void Start()
        {
            var scaleFactorHeight = Screen.height / _referenceResolution.y;
            var scaleFactorWidth = Screen.width / _referenceResolution.x;
            // Taking the smaller axis ratio keeps the box inside both axes. For 1920 by 1080,
            // 1080/1536 = 0.70 is smaller than 1920/2048 = 0.94, so the box is about 211 by 84 and
            // the font is 28.
            _scaleRatio = Mathf.Min(scaleFactorHeight, scaleFactorWidth);
            _startPosY = Screen.height / 2;
            var hudWidth = cHudWidth * _scaleRatio;
            var hudHeight = cHudHeight * _scaleRatio;

            _startRect = new Rect(cFpsMaxClamp, _startPosY, hudWidth, hudHeight);

            StartCoroutine(FPS());
        }

        public void Update()
        {
            // Time.deltaTime is already scaled by Time.timeScale, so this quotient cancels the
            // scaling and gives the real rate, e.g. 1 / 0.02 s = 50.
            _accum += Time.timeScale / Time.deltaTime;
            _frames++;
        }

        public void OnGUI()
        {
            if (_style == null)
            {
                _style = new GUIStyle
                {
                    fontSize = (int) (cFontSize * _scaleRatio),
                    normal = {textColor = Color.white},
                    alignment = TextAnchor.MiddleCenter
                };
            }

            GUI.Label(new Rect(0, 0, _startRect.width, _startRect.height), cBuildData + _sFps, _style);
        }

        private IEnumerator FPS()
        {
            while (true)
            {
                var fps = _accum / _frames;
                // The first pass runs inside Start before any Update, so 0 / 0 gives NaN until the
                // next pass. The clamp returns 2, making the format "f2", so 59.876 shows as
                // 59.88.
                _sFps = fps.ToString(cTextFormat + Mathf.Clamp(cNbDecimal, 0, cFpsMaxClamp));

                _accum = 0.0F;
                _frames = 0;
                yield return new WaitForSeconds(cFrequency);
            }
        }
    }
}
