using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Описывает состояние запроса на сервер.
	/// </summary>
	public interface IServerRequest
	{
		/// <summary>
		/// Возвращает имя серверного запроса.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Возвращает Url по которому отправлен запрос на сервер.
		/// </summary>
		string Url { get; }
		/// <summary>
		/// Возвращает сообщение об ошибке.
		/// </summary>
		string ErrorMessage { get; }
		/// <summary>
		/// Возвращает код ошибки.
		/// </summary>
		int ErrorCode { get; }
		/// <summary>
		/// Проверяет были ли ошибки в запросе.
		/// </summary>
		bool IsCompetedSuccessfully { get; }
		/// <summary>
		/// Возвращает состояние сервера.
		/// </summary>
		EServerRequestStatus Status { get; }
		/// <summary>
		/// Выполняет запрос к серверу.
		/// </summary>
		Coroutine Execute();
	}
}
