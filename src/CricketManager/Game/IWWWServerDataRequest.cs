using UnityEngine;

namespace CricketManager.Game
{
	/// <summary>
	/// Обертка для UnityEngine.WWW обработки html запросов
	/// </summary>
	public interface IWwwServerDataRequest : IServerDataRequest
	{
		/// <summary>
		/// Загруженный с помощью www спрайт
		/// </summary>
		Sprite SpriteFromWww { get; }
		
		/// <summary>
		/// Возвращает данные загрузки с помощью www
		/// </summary>
		WWW WwwData { get; }
	}

	public interface IWwwServerDataRequest<out T> : IWwwServerDataRequest, IServerDataRequest<T> where T : class, new()
	{
	}
}
