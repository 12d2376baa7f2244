namespace CricketManager.Game {
	public enum ELetterCategory {
		Offers,				// Предложения
		Team,				// Команда
		Finance,			// Финансы
		Stadium,			// Стадион
		News,				// Новости
	}
}
