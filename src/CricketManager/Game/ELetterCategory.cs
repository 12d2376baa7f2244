namespace CricketManager.Game {
	public enum ELetterCategory {
		Offers,				// Предложения
		Team,				// Команда
		Finance,			// Финансы
		Stadium,			// Стадион
		News,				// Новости

		// The categories under the names the mail screens ask for them by
		COMMON = Team,
		FINANCE = Finance,
		STADIUM = Stadium,
		Mail = Offers
	}
}
