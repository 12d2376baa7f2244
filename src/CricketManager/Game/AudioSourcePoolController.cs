/*
 * Hands out AudioSource components that are attached to the controller's own GameObject.
 * Initialize must run before the other methods, because it builds the AudioSources list, here with
 * one source. PopAudioSource returns the first entry, and ClearPoolAudioClips unassigns the clip
 * on every entry.
 */
using UnityEngine;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class AudioSourcePoolController : UnityServiceManager, IAudioSourcePool 
	{
		#region Variables

		private const int cStartPoolCapacity = 1;

		private int _lastIndex;

		#endregion


		#region Properties

		public List<AudioSource> AudioSources
		{
			get;
			private set;
		}

		public IApplicationSettings AppSettings 
		{ 
			get;
			set;
		}

		#endregion

		#region Methods

		public override void Initialize()
		{
			base.Initialize();

			AudioSources = new List<AudioSource>();

			for (int i = 0; i < cStartPoolCapacity; i++)
			{
				AudioSources.Add(AddAudioSource());
			}

			// With a capacity of 1, this is 0.
			_lastIndex = AudioSources.Count - 1;
		}

		public void ClearPoolAudioClips()
		{
			foreach (AudioSource source in AudioSources)
			{
				source.clip = null;
			}
		}


		public AudioSource PopAudioSource(AudioClip clip)
		{
			return AudioSources[0];
		}

		private AudioSource AddAudioSource()
		{
			// Each call attaches another AudioSource to the same GameObject, so every pooled
			// source plays from that object's position.
			return gameObject.AddComponent<AudioSource>();
		}

		#endregion

	}
}
