using System;

namespace CricketManager.Game
{
	/// <summary>
	/// Сериализует и десериализует данные для сервера и с сервера.
	/// </summary>
	public interface IServerRequestSerializer
	{
		/// <summary>
		/// Задает локальную базу данных.
		/// </summary>
		/// <param name="database">Локальная база данных.</param>
		void SetDatabaseController(IDatabase database);

		/// <summary>
		/// Deserializes the response status data.
		/// </summary>
		/// <param name="response">Статус код.</param>
		/// <param name="errorCode">Error code.</param>
		/// <param name="errorMessage">Error message.</param>
		void DeserializeResponseStatusData (string response, out int errorCode, out string errorMessage);

		/// <summary>
		/// Преобразует json в типизированный объект.
		/// </summary>
		/// <returns>Типизированный объект.</returns>
		/// <param name="response">Response - пришедшие с сервера данные.</param>
		/// <typeparam name="T">Тип, в который десериализуются данные.</typeparam>
		T DeserializeResponse<T>(string response) where T : class, new();

		/// <summary>
		/// Преобразует json в типизированный объект.
		/// </summary>
		/// <param name="dataType">Data type.</param>
		/// <param name="response">Response - пришедшие с сервера данные.</param>
		object DeserializeResponse(Type dataType, string response);

		/// <summary>
		/// Десериализует данные.
		/// далоен обработать все исключения, если они есть при попытке десериализации данных.
		/// </summary>
		/// <returns>The deserialize.</returns>
		/// <param name="data">Было бы воможно происходить из метода GetCorrectResponse, обработанных данных.</param>
		/// <typeparam name="T">Тип, в который десериализуются данные.</typeparam>
		T Deserialize<T>(string data) where T : class, new();

		/// <summary>
		/// Десериализует данные.
		/// далоен обработать все исключения, если они есть при попытке десериализации данных.
		/// </summary>
		/// <returns>The deserialize.</returns>
		/// <param name="dataType">Тип, в который десериализуются данные.</param>
		/// <param name="data">Было бы воможно происходить из метода GetCorrectResponse, обработанных данных.</param>
		object Deserialize(Type dataType, string data);
	}
}
