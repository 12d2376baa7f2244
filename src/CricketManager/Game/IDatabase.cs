using System;

namespace CricketManager.Game
{
	/// <summary>
	/// Содержит общие методы для работы с данными нативной базы
	/// </summary>
	public interface IDatabase
	{
		/// <summary>
		/// Открывает соединение с локальной базой даных.
		/// </summary>
		void OpenDataBase();

		/// <summary>
		/// Возвращает время внесения изменений в данные из таблицы.
		/// </summary>
		/// <returns>The timestamp.</returns>
		/// <param name="type">Type.</param>
		/// <param name="itemId">Item identifier.</param>
		DateTime GetTimestamp(Type type, string itemId);

		/// <summary>
		/// Получает данные таблицы.
		/// </summary>
		/// <returns>The data as strings arrays.</returns>
		/// <param name="type">Тип элемента таблицы.</param>
		string[] GetAllDataFromTable(Type type);

		/// <summary>
		/// Возвращает данные из таблицы.
		/// </summary>
		/// <returns>The data text.</returns>
		/// <param name="type">Тип элемента таблицы.</param>
		/// <param name="itemId">Идентификатор</param>
		string GetDataText(Type type, string itemId);

		/// <summary>
		/// Обновляет данные в таблице.
		/// </summary>
		/// <param name="type">Тип элемента таблицы.</param>
		/// <param name="newData">Новые данные.</param>
		/// <param name="itemId">Идентификатор.</param>
		void UpdateData(Type type, string newData, string itemId);

		/// <summary>
		/// Inserts the data to database.
		/// </summary>
		/// <param name="type">Тип элемента таблицы.</param>
		/// <param name="idKey">Ключ - название столбца идентификатора в базе</param>
		/// <param name="data">Вносимые данные</param>
		void InsertData(Type type, string idKey, string data);

		/// <summary>
		/// Получает из локальной базы данных
		/// </summary>
		/// <returns>The data as strings array (select single row).</returns>
		/// <param name="type">Тип элемента таблицы.</param>
		/// <param name="itemId">Уникальный идентификатор.</param>
		string[] GetData(Type type, string itemId);

		/// <summary>
		/// Удаляет данные из базы.
		/// </summary>
		/// <param name="type">Тип элемента таблицы.</param>
		/// <param name="itemId">Уникальный идентификатор.</param>
		void DeleteData(Type type, string itemId);

		/// <summary>
		/// Удаляет таблицу из базы данных. Также все данные внутри этой таблицы удалятся.
		/// </summary>
		/// <param name="type">Тип элемента таблицы.</param>
		void DeleteTable(Type type);

		/// <summary>
		/// Проверяет существует ли таблица в базе даных.
		/// </summary>
		/// <returns><c>true</c>, if table exists, <c>false</c> otherwise.</returns>
		/// <param name="type">Тип объекта с полями таблицы.</param>
		bool IsTableExist(Type type);

		/// <summary>
		/// Создает таблицу в базе данных.
		/// </summary>
		/// <param name="type">Тип объекта с полями таблицы.</param>
		void CreateTable(Type type);

		/// <summary>
		/// Проверяет существует ли требуемый элемент в таблице.
		/// </summary>
		/// <returns><c>true</c>, if data exist, <c>false</c> otherwise.</returns>
		/// <param name="type">Тип объекта с полями таблицы.</param>
		/// <param name="itemId">Искомый идентификатор.</param>
		bool IsDataExist(Type type, string itemId);

		/// <summary>
		/// Удаляет все таблицы из базы данных.
		/// </summary>
		void DeleteAllTables();

		/// <summary>
		/// Проверят принадлежит ли база текущему пользователю.
		/// </summary>
		/// <returns><c>true</c>, Данные принадлежат севревному пользователю.</returns>
		/// <param name="userMail">почта юзера.</param>
		bool IsDatabaseLinkedWithUser(string userMail);

		/// <summary>
		/// Проверяет того ли сервера база данных.
		/// </summary>
		/// <returns><c>true</c>Для продакшн сервера, <c>false</c>.</returns>
		/// <param name="isProduction">тип сервера 1-продакшн 0-дев.</param>
		bool IsDatabaseLinkedWithServer(bool isProduction);
	}
}
