/*
 * Graphic quality control: Initialize takes the settings, SetGraphicLevel takes the level as an
 * int.
 */
namespace CricketManager.Game
{
    public interface IGraphicController
    {
        void Initialize(IApplicationSettings applicationSettings);

        void SetGraphicLevel(int graphicLevel);

        void LoadGraphicLevel();
    }
}
