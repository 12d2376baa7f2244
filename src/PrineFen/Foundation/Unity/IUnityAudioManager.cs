using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Interface for Unity based audio manager for the engine.
	/// </summary>
	public interface IUnityAudioManager: IAudioManager
	{
		AudioSource MusicSource { get; }
		AudioSource SoundSource { get; }
		/// <summary>
		/// The game object that the audio listener is attached to.
		/// </summary>
		GameObject ListenerParentGo { get; set; }
	}
}
