namespace CricketManager.Game
{
    /// <summary>
    /// Менеджер для регионов и моделей игроков
    /// </summary>
    public interface IPlayerModelRegionManager
    {
        PlayerModelRegionInfo[] PlayerModelsContainer { get; }

        PlayerModelInfo[] PlayerRegionInfos { get; }

        void SetupPlayers(PlayerInfo[] playerInfos, ECountryName country);

        void UnloadModels();
    }
}
