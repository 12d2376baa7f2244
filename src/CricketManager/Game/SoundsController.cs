/*
 * Plays game audio: a looping main music track with fade-in and fade-out, and one-shot effects
 * drawn from a pool of audio sources. Initialize must run first; it stores the services, loads
 * settings and reads the sound list, whose entries map a sound type to an asset name in the
 * "sounds" bundle. Every effect method, such as PlayButtonClickSound, looks up its type, asks the
 * resources manager for the clip and plays it from the load callback. When the fade coroutine
 * runs, it saves the main track's position in user settings on fade-out and restores it on
 * fade-in.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
	public class SoundsController : UnityServiceManager, ISoundsController
	{
		private const string cPlayerPreferensAudioTimeName = "MainAudioTime";

		private const string cMainSoundPath       = "Sounds/Data/";
		private const string cSoundFile           = "Sounds/SoundList";
		private const string cSoundBundleName     = "sounds";
		
		private const float cMainSoundFadeTime		= 2f;

		private IUnityAudioManager _audioManager;
		private IApplicationSettings _applicationSettings;
		private IAudioSourcePool _audioSourcePool;
		private IResourcesManager _resourcesManager;

		/// <summary>
		/// Sound list read in Initialize; null until then.
		/// </summary>
		private SoundData[] _sounds;

		public void Initialize(IUnityAudioManager audioManager, IApplicationSettings applicationSettings, 
		                       IAudioSourcePool audioSourcePool, IResourcesManager resourcesManager)
		{
			_audioManager = audioManager;
			_applicationSettings = applicationSettings;

			_audioSourcePool = audioSourcePool;
			// The pool gets the same settings object before LoadSettings runs on it.
			_audioSourcePool.AppSettings = applicationSettings;
			
			_resourcesManager = resourcesManager;
			
			_applicationSettings.LoadSettings();
			
			_sounds = LoadSounds(cSoundFile);

			// With no sound list, Initialize stops here and no main music is requested.
			if (_sounds == null)
			{
				return;
			}
			
			// Only a MainSound entry triggers the music load. OnMainMusicLoaded then sets the clip
			// and starts the fade-in coroutine.
			var soundData = FindNeedSound(ESoundType.MainSound);
			
			if (soundData != null)
			{
				_resourcesManager.GetAsset<AudioClip>(cSoundBundleName, soundData.Name, OnMainMusicLoaded);
			}
		}

		/// <summary>
		/// Only pooled sources change here; the music source's volume is driven by PlayMainAudio.
		/// </summary>
		public void SetSoundVolume(float value)
		{
			foreach (var source in _audioSourcePool.AudioSources)
			{
				source.volume = value;
			}
		}

		/// <summary>
		/// A coroutine, so it must run through StartCoroutine, as OnMainMusicLoaded does. It ends
		/// at once when music is disabled, unless switchStatusPlay is true.
		/// </summary>
		public IEnumerator PlayMainAudio(bool playAudio, bool switchStatusPlay = false)
		{
			if (!_applicationSettings.IsMusicEnabled && !switchStatusPlay)
			{
				yield break;
			}

			float startTime = Time.unscaledTime;

			var audioSource = _audioManager.MusicSource;

			audioSource.loop = true;

			// Starting resumes from the time saved by the last fade-out, and that time is applied
			// after Play. Stopping saves the current time for the next start.
			if (playAudio)
			{
				audioSource.Play();
			
				float audioSourceTime;
			
				_applicationSettings.UserSettings.GetValue(cPlayerPreferensAudioTimeName, out audioSourceTime);
				audioSource.time = audioSourceTime;
			}
			else
			{
				_applicationSettings.UserSettings.SetValue(cPlayerPreferensAudioTimeName, audioSource.time);
			}

			float startVolume = playAudio ? 0f : _applicationSettings.MusicVolume;
			float endVolume = !playAudio ? 0f : _applicationSettings.MusicVolume;

			// Each call also resets every pooled effect source to the sound volume setting.
			foreach (var source in _audioSourcePool.AudioSources)
			{
				source.volume = _applicationSettings.SoundVolume;
			}

			// lerpDelta is elapsed unscaled seconds times 2, so the fade lasts about half a second
			// and still runs when Time.timeScale is 0. Example: 0.25 s in, lerpDelta is 0.5 and
			// the volume is halfway between start and end. The loop ends after the frame in which
			// lerpDelta passes 1.
			float lerpDelta = 0f;
			while (lerpDelta <= 1f)
			{
				lerpDelta = (Time.unscaledTime - startTime) * cMainSoundFadeTime;
				audioSource.volume = Mathf.Lerp(startVolume, endVolume, lerpDelta);

				yield return null;
			}

			if (!playAudio)
			{
				audioSource.Stop();
			}
			
			audioSource.volume = endVolume;
		}

		public void PlayButtonClickSound()
		{
			LoadAndPlaySound(ESoundType.ButtonClick);
		}

		public void PlayWindowAppearSound()
		{
			LoadAndPlaySound(ESoundType.AppearWindow);
		}

		public void PlayWindowDisappearSound()
		{
			LoadAndPlaySound(ESoundType.DisappearWindow);	
		}

		public void PlaySliderSoundType()
		{
			LoadAndPlaySound(ESoundType.SliderSoundType);
		}

		public void PlayGetSoftCurrency()
		{
			LoadAndPlaySound(ESoundType.GetSoftCurrency);	
		}

		public void PlayGetHardCurrency()
		{
			LoadAndPlaySound(ESoundType.GetsHardCurrency);
		}

		public void PlayScrolling()
		{
			LoadAndPlaySound(ESoundType.ScrollingList);
		}

		public void PlayFanfares()
		{
			LoadAndPlaySound(ESoundType.Fanfares);
		}

		public void PlayBid()
		{
			LoadAndPlaySound(ESoundType.Bid);
		}

		public void PlayGetAchievement()
		{
			LoadAndPlaySound(ESoundType.GetAchievement);
		}

		public void PlayCoinToss()
		{
			LoadAndPlaySound(ESoundType.CoinToss);
		}

		public void PlayChooseCoinSide()
		{
			LoadAndPlaySound(ESoundType.ChooseCoinSide);
		}
		
		public void PlayWinToss()
		{
			LoadAndPlaySound(ESoundType.WinToss);
		}
		
		public void PlayLoseToss()
		{
			LoadAndPlaySound(ESoundType.LoseToss);
		}
		
		public void PlayRunPlayer()
		{
			LoadAndPlaySound(ESoundType.RunPlayer);
		}
		
		public void PlayThrowBall()
		{
			LoadAndPlaySound(ESoundType.ThrowBall);
		}
		
		public void PlayBatBall()
		{
			LoadAndPlaySound(ESoundType.BatBall);
		}
		
		public void PlayHappyTeam1()
		{
			LoadAndPlaySound(ESoundType.HappyTeam1);
		}
		
		public void PlayHappyTeam2()
		{
			LoadAndPlaySound(ESoundType.HappyTeam2);
		}

		public void PlayHappyTeam3()
		{
			LoadAndPlaySound(ESoundType.HappyTeam3);
		}

		public void PlayHappyFans1()
		{
			LoadAndPlaySound(ESoundType.HappyFans1);
		}

		public void PlayHappyFans2()
		{
			LoadAndPlaySound(ESoundType.HappyFans2);
		}

		public void PlayHappyFans3()
		{
			LoadAndPlaySound(ESoundType.HappyFans3);
		}

		public void PlayNoiseFans1()
		{
			LoadAndPlaySound(ESoundType.NoiseFans1);
		}

		public void PlayNoiseFans2()
		{
			LoadAndPlaySound(ESoundType.NoiseFans2);
		}

		public void PlayNoiseFans3()
		{
			LoadAndPlaySound(ESoundType.NoiseFans3);
		}

		public void PlayHitWicket()
		{
			LoadAndPlaySound(ESoundType.HitWicket);
		}
		
		private SoundData[] LoadSounds(string pathSoundDataFile)
		{
			var sounds	= new SoundData[0];
			var deserializer = new SoundSerializer();
			
			sounds = deserializer.Deserialize(pathSoundDataFile);
			
			return sounds;
		}

		/// <summary>
		/// The clip is requested by the name from the sound list and played in OnSoundLoaded. A
		/// type with no entry plays nothing.
		/// </summary>
		private void LoadAndPlaySound(ESoundType soundType)
		{
			var soundData = FindNeedSound(soundType);
			
			if (soundData != null)
			{
				_resourcesManager.GetAsset<AudioClip>(cSoundBundleName, soundData.Name, OnSoundLoaded);
			}
		}
		
		private void OnMainMusicLoaded(AudioClip audioClip)
		{
			if (audioClip != null)
			{
				_audioManager.MusicSource.clip = audioClip;
				_audioManager.MusicSource.loop = true;

				StartCoroutine(PlayMainAudio(true));
			}
		}
		
		private void OnSoundLoaded(AudioClip audioClip)
		{
			if (audioClip != null)
			{
				PlaySoundClip(audioClip);
			}
		}

		/// <summary>
		/// Scans the whole list and returns the last entry of the given type, or null when none
		/// matches.
		/// </summary>
		private SoundData FindNeedSound(ESoundType soundType)
		{
			SoundData foundSoundData = null;

			foreach (var soundData in _sounds)
			{   
				if (soundData.Type == soundType)
				{
					foundSoundData = soundData;
				}
			}
			
			return foundSoundData;
		}
		
		/// <summary>
		/// The sounds-enabled setting is checked when the clip arrives, not when the Play method
		/// was called. If the pool returns null the sound is dropped, and Play is skipped for a
		/// source that already reports it is playing.
		/// </summary>
		private void PlaySoundClip(AudioClip clip)
		{
			if(clip != null && _applicationSettings.IsSoundsEnabled)
			{												
				var source = _audioSourcePool.PopAudioSource(clip);
				
				if(source == null)
				{
					return;
				}
				
				source.loop 	= false;
				source.clip		= clip;
				
				if(!source.isPlaying)
				{
					source.Play();
				}
			}
		}
	}
}
