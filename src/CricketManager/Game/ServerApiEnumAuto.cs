namespace CricketManager.Game
{
    /// <summary>
    /// Уведомления о результатах матча с соперником
    /// </summary>
    public enum EWebsocketMatchEventTypes
    {
        /// <summary>
        /// Соперник готов играть матч
        /// </summary>
        ReadyToMatch = 0,

        /// <summary>
        /// Соперник отыграл овер
        /// </summary>
        OverPlayed = 1,

        /// <summary>
        /// Игрок готов сыграть следующий овер
        /// </summary>
        ReadyToNextOver = 2,

        /// <summary>
        /// Результат подкидывания монеты
        /// </summary>
        CoinTossResult = 3,

        /// <summary>
        /// Соперник выбрал сторону команды в начале матча в результате выйгранного подбрасывания монеты
        /// </summary>
        CoinTossTeamSideChosen = 4,

        /// <summary>
        /// Соперник покинул матч
        /// </summary>
        OpponentLeftMatch = 5,

        /// <summary>
        /// Оба игрока покинули матч
        /// </summary>
        BothPlayersLeftMatch = 6,

        /// <summary>
        /// Матч отыгран до конца и закончен
        /// </summary>
        Finished = 7,

        /// <summary>
        /// Состояние иннинга при загрузке
        /// </summary>
        Inited = 8,
    }

    /// <summary>
    /// Events types of notifications
    /// </summary>
	public enum EWebsocketNotificationEventTypes
	{
		/// <summary>
		/// Values match the integer codes in notification payloads; renumbering any member changes
		/// how incoming events are read.
		/// </summary>
		Hospital = 0,

	    /// <summary>
	    /// Событие, связанное с операциями трансфера игроков
	    /// </summary>
		PlayerTransferOffer = 1,

		/// <summary>
		/// Обучение закончено 
		/// </summary>
		TrainingFinished = 2,

		/// <summary>
		/// Матч в рамках дружеской лиги
		/// </summary>
		FriendlyMatch = 3,

		/// <summary>
		/// Tournament events carry a sub-type from EWebsocketTournamentTypes, read in the context
		/// of this value.
		/// </summary>
		Tournament = 4,
		/// <summary>
		/// Playoff events carry a sub-type from EWebsocketPlayoffTypes, so the two enums are read
		/// together.
		/// </summary>
		Playoff    = 5,
		PromoAction = 6,
		UserNewLevel = 7,
		AchievementCompleted = 8,
		DailyBonus = 9,
		BuildingUpgraded = 10,
		News = 11
	}

    /// <summary>
    /// Uспомогательные типы событий для плейофов тптп конкретного события EWebsocketNotificationEventTypes.Playoff
    /// </summary>
	public enum EWebsocketPlayoffTypes
	{
	    /// <summary>
	    /// Only meaningful as a sub-type of a Playoff notification; the same number means something
	    /// else in other sub-type enums.
	    /// </summary>
	    Participant = 0,
		Started = 1,
		Finished = 2,
		Won = 3
	}

    /// <summary>
    /// Хэлперы связанные с типом нотификации EWebsocketNotificationEventTypes.Tournament
    /// </summary>
	public enum EWebsocketTournamentTypes
	{
		/// <summary>
		/// Only meaningful under a Tournament notification; Started and Finished share numbers with
		/// the playoff sub-types but are separate codes.
		/// </summary>
		Generated = 0, // Сгенерирован турнир
		Started = 1, // турнир начался, и матчи пошли
		Finished = 2, // Турнир окльчательно закончился
		/// <summary>
		/// A single match inside the tournament has finished, as opposed to Finished for the whole
		/// tournament.
		/// </summary>
		MatchFinished = 3,
	}

	/// <summary>
	/// Уведомление о результатах запроса на трансфер.
	/// </summary>
    public enum EWebsocketTransferTypes
    {
        /// <summary>
        /// Поступил новый запрос на перевод игрока в вашу команду
        /// </summary>
        New = 0,

        /// <summary>
        /// Игрок, добавленный в предложение трансфера покинул вашу команду
        /// </summary>
        Canceled = 1,

        /// <summary>
        /// Игрок ушел в команду оппонента
        /// </summary>
        Accepted = 2,

        /// <summary>
        /// Игрок, добавленный в предложение трансфера отказался переходить в ваш клуб
        /// </summary>
        Refused = 3,
    }
}
