/*
 * Audio service that, on Awake, creates a child GameObject carrying an AudioListener and two
 * non-spatial audio sources, one for music and one for sound effects. ListenerParentGo moves that
 * listener object under another GameObject, and setting it to null moves the listener back under
 * this manager.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityAudioManager : UnityServiceManager, IUnityAudioManager
	{
		private void Awake()
		{
			_audioListenerGo = gameObject.CreateChild("AudioListener", typeof(AudioListener));

			// Configure audio sources
			_musicSource = _audioListenerGo.AddComponent<AudioSource>();
			// Music ignores AudioListener.volume, so SoundVolume below scales sound effects
			// without affecting music, which has its own MusicVolume.
			_musicSource.ignoreListenerVolume = true;
			_musicSource.spatialBlend = 0.0f;

			_soundSource = _audioListenerGo.AddComponent<AudioSource>();
			_soundSource.spatialBlend = 0.0f;
		}

		#region IUnityAudioManager

		public AudioSource MusicSource { get { return _musicSource; } }

		public AudioSource SoundSource { get { return _soundSource; } }

		public GameObject ListenerParentGo
		{
			get
			{
				Transform parent = _audioListenerGo.transform.parent;

				return (parent != null) ? parent.gameObject : gameObject;
			}
			set
			{
				if (value != null)
				{
					_audioListenerGo.transform.SetParent(value.transform, false);
				}
				else
				{
					_audioListenerGo.transform.SetParent(transform, false);
				}

				// The local position and rotation are reset so the listener sits exactly at the
				// new parent's origin and orientation.
				_audioListenerGo.transform.localPosition = Vector3.zero;
				_audioListenerGo.transform.localRotation = Quaternion.identity;
			}
		}

		public float MusicVolume
		{
			get { return _musicSource.volume; }
			set { _musicSource.volume = value; }
		}

		public float SoundVolume
		{
			get { return AudioListener.volume; }
			set { AudioListener.volume = value;}
		}

		#endregion
		#region IServiceManager

		public override string Name { get { return "AudioManager"; } }

		#endregion
		#region Privates

		[SerializeField, ReadOnlyField("Audio Listener")]
		private GameObject _audioListenerGo;

		private AudioSource _musicSource;
		private AudioSource _soundSource;

		#endregion
	}
}
