using SimpleJSON;

namespace CricketManager.Game
{
	/// <summary>
	/// Аргументы для загрузки не пришедших с сервера данных.
	/// </summary>
	public interface IServerApiArgument
	{
		/// <summary>
		/// Возвращает наименование объекта.
		/// </summary>
		string NodeName { get; }

		/// <summary>
		/// Возвращает значение объекта.
		/// </summary>
		JSONNode NodeValue { get;}
	}
}
