namespace CricketManager.Game
{
	/// <summary>
	/// Если запрос завершен, то описывает состояние запроса на сервер и управляет его исходом. 
	/// </summary>
	public interface IServerRequestErrorHandler
	{
		/// <summary>
		/// Возвращает код - тип ошибки серверного запроса.
		/// </summary>
		EServerErrorType ErrorType { get; }
		/// <summary>
		/// Получить описание ошибки от сервера.
		/// </summary>
		string ErrorDescription { get; }
	}
}
