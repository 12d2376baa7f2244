using PrineFen.Foundation;

namespace CricketManager.Game
{
	/// <summary>
	/// Если запрос завершен, то описывает состояние запроса на сервер и управляет его исходом. 
	/// </summary>
	public interface IServerDataRequest : IServerRequestErrorHandler, IServerRequestBuilder, IServerRequest
	{
		/// <summary>
		/// Возвращает код - тип ошибки серверного запроса.
		/// </summary>
		EServerErrorType ErrorType { get; }
		/// <summary>
		/// Получить описание ошибки от сервера.
		/// </summary>
		string ErrorDescription { get; }
		/// <summary>
		/// Возвращает сырые данные для десериализации.
		/// </summary>
		object RawData { get; }
	}
	/// <summary>
	/// Если запрос завершен, то описывает состояние запроса на сервер и управляет его исходом. 
	/// </summary>
	public interface IServerDataRequest<out T> : IServerDataRequest, IServerRequestErrorHandler, IServerRequestBuilder, IServerRequest where T : class, new()
	{
		/// <summary>
		/// Возвращает десериализованные данные запроса
		/// </summary>
		T Data { get; }
	}
}
