/*
 * Device preferences: music and sound switches and volumes, graphic level and notification flags,
 * plus user settings passed in through Initialize, with LoadSettings and SaveSettings to read and
 * write them.
 */
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public interface IApplicationSettings
    {
        bool IsMusicEnabled { get; set; }

        bool IsSoundsEnabled { get; set; }

        EGraphicLevel CurrentGraphicLevel { get; set; }

        IUserSettings UserSettings { get; }

        float MusicVolume { get; set; }

        float SoundVolume { get; set; }

        bool IsNotificationEnabled { get; set; }

        bool IsMatchResultNotificationEnabled { get; set; }

        bool IsSundayPlayOffShown { get; set; }

        void Initialize(IUserSettings userSettings);

        void LoadSettings();

        void SaveSettings();
    }
}
