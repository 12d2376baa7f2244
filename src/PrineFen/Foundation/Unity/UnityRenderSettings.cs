/*
 * Snapshot of Unity's global RenderSettings. Save copies the ambient, reflection, flare, fog, halo
 * and skybox values into private fields, and Restore writes them back. Restore does nothing until
 * Save has been called at least once, so a fresh instance cannot overwrite the scene with default
 * field values. Each Save replaces the previous snapshot, so only the latest one can be restored.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace PrineFen.Foundation.Unity
{
	internal class UnityRenderSettings
	{
		public void Save()
		{
			_ambientEquatorColor = RenderSettings.ambientEquatorColor;
			_ambientGroundColor = RenderSettings.ambientGroundColor;
			_ambientIntensity = RenderSettings.ambientIntensity;
			_ambientLight = RenderSettings.ambientLight;
			_ambientMode = RenderSettings.ambientMode;
			// SphericalHarmonicsL2 is a struct, so the stored ambient probe is a copy and later
			// scene changes do not alter the snapshot.
			_ambientProbe = RenderSettings.ambientProbe;
			_ambientSkyColor = RenderSettings.ambientSkyColor;
			// The cubemap and the skybox Material are stored as references, not copies, so Restore
			// does not undo edits made to those assets after Save.
			_customReflection = RenderSettings.customReflection;
			_defaultReflectionMode = RenderSettings.defaultReflectionMode;
			_defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
			_flareFadeSpeed = RenderSettings.flareFadeSpeed;
			_flareStrength = RenderSettings.flareStrength;
			_fog = RenderSettings.fog;
			_fogColor = RenderSettings.fogColor;
			_fogDensity = RenderSettings.fogDensity;
			_fogEndDistance = RenderSettings.fogEndDistance;
			_fogMode = RenderSettings.fogMode;
			_fogStartDistance = RenderSettings.fogStartDistance;
			_haloStrength = RenderSettings.haloStrength;
			_reflectionBounces = RenderSettings.reflectionBounces;
			_reflectionIntensity = RenderSettings.reflectionIntensity;
			_skybox = RenderSettings.skybox;

			_saved = true;
		}

		public void Restore()
		{
			// Without a prior Save the fields hold type defaults, such as black colors and a null
			// skybox, so nothing is written in that case.
			if (_saved)
			{
				RenderSettings.ambientEquatorColor = _ambientEquatorColor;
				RenderSettings.ambientGroundColor = _ambientGroundColor;
				RenderSettings.ambientIntensity = _ambientIntensity;
				RenderSettings.ambientLight = _ambientLight;
				RenderSettings.ambientMode = _ambientMode;
				RenderSettings.ambientProbe = _ambientProbe;
				RenderSettings.ambientSkyColor = _ambientSkyColor;
				RenderSettings.customReflection = _customReflection;
				RenderSettings.defaultReflectionMode = _defaultReflectionMode;
				RenderSettings.defaultReflectionResolution = _defaultReflectionResolution;
				RenderSettings.flareFadeSpeed = _flareFadeSpeed;
				RenderSettings.flareStrength = _flareStrength;
				RenderSettings.fog = _fog;
				RenderSettings.fogColor = _fogColor;
				RenderSettings.fogDensity = _fogDensity;
				RenderSettings.fogEndDistance = _fogEndDistance;
				RenderSettings.fogMode = _fogMode;
				RenderSettings.fogStartDistance = _fogStartDistance;
				RenderSettings.haloStrength = _haloStrength;
				RenderSettings.reflectionBounces = _reflectionBounces;
				RenderSettings.reflectionIntensity = _reflectionIntensity;
				RenderSettings.skybox = _skybox;
			}
		}

		#region Privates

		/// <summary>
		/// This stays false until the first Save and is never reset, so any Restore after a Save
		/// reapplies the latest snapshot.
		/// </summary>
		private bool _saved = false;

		private Color _ambientEquatorColor;
		private Color _ambientGroundColor;
		private float _ambientIntensity;
		private Color _ambientLight;
		private AmbientMode _ambientMode;
		private SphericalHarmonicsL2 _ambientProbe;
		private Color _ambientSkyColor;
		private Cubemap _customReflection;
		private DefaultReflectionMode _defaultReflectionMode;
		private int _defaultReflectionResolution;
		private float _flareFadeSpeed;
		private float _flareStrength;
		private bool _fog;
		private Color _fogColor;
		private float _fogDensity;
		private float _fogEndDistance;
		private FogMode _fogMode;
		private float _fogStartDistance;
		private float _haloStrength;
		private int _reflectionBounces;
		private float _reflectionIntensity;
		private Material _skybox;

		#endregion
	}
}
