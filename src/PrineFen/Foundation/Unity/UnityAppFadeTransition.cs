/*
 * Coroutine-driven cross-fade between two UnityAppState objects, drawn with a temporary
 * full-screen overlay canvas. Execute builds the overlay and raises _fadeFactor from 0 to 1 over
 * FadeTime. While the screen is fully covered, it switches which state's content is enabled, then
 * lowers the factor back to 0 and destroys the overlay. Update reads _fadeFactor each frame and
 * applies it as the alpha of FadeColor on the overlay image, so the coroutine only changes the
 * number and the drawing follows it. IsActive is true while the overlay exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrineFen.Foundation.Unity
{
	internal class UnityAppFadeTransition : MonoBehaviour, IUnityAppFadeTransition
	{
		#region Transition time
		/// <summary>
		/// Fade transition time in seconds
		/// </summary>
		public float FadeTime
		{
			get { return _fadeTime; }
			// The setter clamps to 0.1–10 seconds, so a value set through this property cannot
			// make the t / _fadeTime divisions below divide by zero.
			set { _fadeTime = Mathf.Clamp(value, 0.1f, 10.0f); }
		}

		[SerializeField]
		private float _fadeTime = 1.0f;

		#endregion
		#region Fade color

		/// <summary>
		/// Color to fade to/from
		/// </summary>
		public Color FadeColor
		{
			get { return _fadeColor; }
			set { _fadeColor = value; }
		}

		[SerializeField]
		private Color _fadeColor = Color.black;

		#endregion
		#region IUnityAppStateTransition

		public bool IsActive { get { return _fadePlaneRootGo != null; } }

		public IEnumerator Execute(UnityAppState stateFrom, UnityAppState stateTo)
		{
			// Make fade plane to overlay parent UI
			InitFadePlane();

			// Disable next state
			stateTo.ContentEnabled = false;

			// Fade out current state
			for (float t = 0; t < _fadeTime; t += Time.deltaTime)
			{
				// Example: with _fadeTime 1.0 and frames of 0.25 s, the factor goes 0, 0.25, 0.5,
				// 0.75, then the loop exits and the next assignment snaps it to 1.
				_fadeFactor = t / _fadeTime;

				yield return null;
			}

			// Wait a bit in fade color
			_fadeFactor = 1.0f;

			yield return null;
			// Disable old and Enable next state
			stateFrom.ContentEnabled = false;
			// The next state's content was hidden at the start so that it cannot appear under the
			// overlay before the screen is fully covered.
			stateTo.ContentEnabled = true;
			stateTo.gameObject.SetActive(true);

			// Fade in next state
			for (float t = 0; t < _fadeTime; t += Time.deltaTime)
			{
				_fadeFactor = 1.0f - t / _fadeTime;

				yield return null;
			}

			// Switch off transition
			_fadeFactor = 0.0f;

			yield return null;

			// Delete fade plane
			ReleaseFadePlane();
		}

		#endregion

		#region Privates

		private float _fadeFactor;
		private GameObject _fadePlaneRootGo;
		private Image _fadeImage;

		private void InitFadePlane()
		{
			// Create hierarchy
			GameObject fadePlaneRootGo = new GameObject("_FadePlane", typeof(Canvas));
			GameObject fadePlaneGo = new GameObject("Panel", typeof(CanvasRenderer), typeof(Image));
			Canvas canvas = fadePlaneRootGo.GetComponent<Canvas>();
			Image image = fadePlaneGo.GetComponent<Image>();

			fadePlaneRootGo.transform.SetParent(gameObject.transform, false);
			fadePlaneGo.transform.SetParent(fadePlaneRootGo.transform, false);

			// Setup
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;

			image.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			image.rectTransform.anchorMin = new Vector2(0.0f, 0.0f);
			image.rectTransform.anchorMax = new Vector2(1.0f, 1.0f);
			image.rectTransform.offsetMin = Vector2.zero;
			image.rectTransform.offsetMax = Vector2.zero;

			// Finalize
			_fadeImage = fadePlaneGo.GetComponent<Image>();
			_fadePlaneRootGo = fadePlaneRootGo;
		}

		private void ReleaseFadePlane()
		{
			if (_fadePlaneRootGo)
			{
				Destroy(_fadePlaneRootGo);
				_fadePlaneRootGo = null;
			}
		}

		private void Update()
		{
			if (_fadeImage != null)
				_fadeImage.color = new Color(_fadeColor.r, _fadeColor.g, _fadeColor.b, _fadeFactor);
		}

		#endregion
	}
}
