/*
 * Sound playback: Initialize takes the Unity audio manager, settings, source pool and resource
 * manager. PlayMainAudio is a coroutine taking a play flag and an optional switchStatusPlay flag,
 * and SetSoundVolume takes a float. Each other Play method takes no arguments and plays one named
 * effect.
 */
using System.Collections;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public interface ISoundsController
    {
        void Initialize(IUnityAudioManager audioManager, IApplicationSettings applicationSettings,
                        IAudioSourcePool audioSourcePool, IResourcesManager resourcesManager);

        void SetSoundVolume(float value);

        IEnumerator PlayMainAudio(bool playAudio, bool switchStatusPlay = false);

        void PlayButtonClickSound();

        void PlayWindowAppearSound();

        void PlayWindowDisappearSound();

        void PlaySliderSoundType();

        void PlayGetSoftCurrency();

        void PlayGetHardCurrency();

        void PlayScrolling();

        void PlayFanfares();

        void PlayBid();

        void PlayGetAchievement();

        void PlayCoinToss();

        void PlayChooseCoinSide();

        void PlayWinToss();

        void PlayLoseToss();

        void PlayRunPlayer();

        void PlayThrowBall();

        void PlayBatBall();

        void PlayHappyTeam1();

        void PlayHappyTeam2();

        void PlayHappyTeam3();

        void PlayHappyFans1();

        void PlayHappyFans2();

        void PlayHappyFans3();

        void PlayNoiseFans1();

        void PlayNoiseFans2();

        void PlayNoiseFans3();

        void PlayHitWicket();
    }
}
