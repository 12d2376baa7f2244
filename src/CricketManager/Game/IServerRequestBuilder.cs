using SimpleJSON;

namespace CricketManager.Game
{
	/// <summary>
	/// Если запрос завершен, то описывает состояние запроса на сервер и управляет его исходом.
	/// </summary>
	public interface IServerRequestBuilder
	{
		/// <summary>
		/// Добавляет параметр запроса, текстовый вид.
		/// </summary>
		void AddParam(string key, string value);

		/// <summary>
		/// Добавляет параметр запроса, JSON вид.
		/// </summary>
		void AddParam(string key, JSONNode value);		
	}
}
