using PrineFen.Foundation;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Использует ControllerManager.
	/// Занимается отправкой и получением серверных запросов. Все делает через корутины и Web Api.
	/// В этом адаптере нужно реализовать все метода для переопределения из интерфейса.
	/// </summary>
    public interface IServerApi : IServiceManager, INamedContext
    {
		/// <summary>
		/// Processes the request.
		/// использьется при создании IServerDataRequest методом CreateRequest для обработки запроса с сервера.
		/// </summary>
		/// <returns>The coroutine.</returns>
		/// <param name="args">Arguments - аргументы для серверного запроса.</param>
		/// <typeparam name="T">Тип объекта, из которого проишло деериализация.</typeparam>
		IServerDataRequest<T> ProcessRequest<T>(IServerApiArgument[] args) where T : class, IServerApiResponse, new();

		/// <summary>
		/// Возвращает IServerDataRequest
		/// Processes the request.
		/// </summary>
		/// <returns>Данные запроса одного из типов сервер респонсов.</returns>
		/// <param name="dataType">Data type.</param>
		/// <param name="args">Аргументы execute запроса.</param>
		IServerDataRequest ProcessRequest(System.Type dataType, IServerApiArgument[] args);

		/// <summary>
		/// Сохранение выбранного состава битсменов при назначении состава перед матчем
		/// </summary>
		IServerDataRequest<ServerApiData.SaveDefaultBowlers> SaveMatchBowlers(string token, TacticsItem[] bowlers, int matchId);

		/// <summary>
		/// Сохранение порядка битсменов перед матчем включая позиции на филдинг
		/// </summary>
		IServerDataRequest<ServerApiData.SaveDefaultBatsmenOrder> SaveMatchBatsmenOrder(string token, TacticsItem[] batsmenOrder, int matchId);		

		/// <summary>
		/// Ищет игроков выставленных на торги
		/// </summary>
        IServerDataRequest<ServerApiData.GetAuctionPlayers> GetAuctionPlayers(string token);

		/// <summary>
		/// Ищет все активные торги в игре
		/// </summary>
        IServerDataRequest<ServerApiData.GetAuctions> GetAuctions(string token);

		/// <summary>
		/// Игроки, выставленные на торги SwissSale
		/// </summary>
        IServerDataRequest<ServerApiData.GetFreeAgentsBuyingPlayers> GetFreeAgentsBuyingPlayers(string token);

		/// <summary>
		/// Ищет после матча сохраненную статистику + данные о матче в Play by Play
		/// </summary>
        IServerDataRequest<ServerApiData.GetMatchStatistics> GetMatchStatistics(string token, int matchId);

		/// <summary>
		/// Get list of players in hospital
		/// </summary>
        IServerDataRequest<ServerApiData.GetHospitalPlayers> GetHospitalPlayers(string token);

		/// <summary>
		/// Сохранение выбранного состава битсменов при назначении состава и отправки запроса
		/// </summary>
		IServerDataRequest<ServerApiData.SaveDefaultBowlers> SaveDefaultBowlers(string token, TacticsItem[] bowlers);

		/// <summary>
		/// Сохранение порядка битсменов включая позиции на филдинг
		/// </summary>
		IServerDataRequest<ServerApiData.SaveDefaultBatsmenOrder> SaveDefaultBatsmenOrder(string token, TacticsItem[] batsmenOrder);

		/// <summary>
		/// Завершена ли сессия в которой работает сервер.
		/// </summary>
		bool IsSessionInitialized{ get; }

		/// <summary>
		/// Получение списка игроков пользователя
		/// </summary>
        IServerDataRequest<ServerApiData.UserPlayers> GetUserPlayers(string token, int teamId = -1, bool byUser = false);

		/// <summary>
		/// Поиск команд
		/// </summary>
        IServerDataRequest<ServerApiData.FindTeams> FindTeams(int page, int limit, ETeamsSearchType teamsSearchType, EPlayerStatus onlineStatus, string token);

		/// <summary>
		/// Возвращает загружаемый по URL спрайт
		/// </summary>
		IWwwServerDataRequest<ServerApiData.GetSprite> GetSprite(string url);

		/// <summary>
		/// Сохранение состояния конструктора логотипа команды
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="userLogoConstructorInfo">User logo constructor info.</param>
		IServerDataRequest<ServerApiData.SaveLogoConstructorInfo> SaveLogoConstructorInfo(string token, UserLogoConstructorInfo logoConstructorInfo);

		/// <summary>
		/// Загрузка логотипа команды, на вход принимают png с транспарентностью
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="imageBytes">Image bytes.</param>
		IServerDataRequest<ServerApiData.UploadTeamLogo> UploadTeamLogo(string token, byte[] textureData);

		/// <summary>
		/// Покупает выбранные элементы для конструктмра логотипа
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="userLogoConstructorInfo">User logo constructor info.</param>
		IServerDataRequest<ServerApiData.BuyLogoElements> BuyLogoElements(string token, UserLogoConstructorInfo userLogoConstructorInfo);

		/// <summary>
		/// Сохранение аватарки вместе с инфой о рамке
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="avatarId">Avatar identifier.</param>
		/// <param name="avatarInfo">Avatar info.</param>
		/// <param name="frameInfo">Frame info.</param>
		IServerDataRequest<ServerApiData.SaveAvatarInfo> SaveAvatarInfo(string token, int avatarId, UserAvatarInfo avatarInfo, UserFrameInfo frameInfo);

		/// <summary>
		/// Сохранение формы команды
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="playerFormInfo">Player form info.</param>
		IServerDataRequest<ServerApiData.SavePlayerForm> SavePlayerForm(string token, PlayerFormConstructorInfo formConstructorInfo);

		/// <summary>
		/// Покупка формы команды
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="patternId">Pattern identifier.</param>
		/// <param name="primaryColor">Primary color.</param>
		/// <param name="patternColor">Pattern color.</param>
		IServerDataRequest<ServerApiData.BuyPlayerForm> BuyPlayerForm(string token, int patternId, string primaryColor, string patternColor);

		/// <summary>
		/// Возвращает список имейлов пользователя
		/// </summary>
		IServerDataRequest<ServerApiData.GetMailMessages> GetMailMessages(string token, int page, int limit, ELetterCategory[] letters);

        /// <summary>
        /// Base address of the game server; per-request addresses are reported through
        /// IServerRequest.Url.
        /// </summary>
        string ServerUrl { get; }
    }
}
