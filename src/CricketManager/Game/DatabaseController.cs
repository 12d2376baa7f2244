/*
 * Stores strings in a local SQLite file with one table per C# type, named after Type.Name, each
 * holding ID, Data and Timestamp text columns. CreateDatabaseController attaches the component
 * under a root object and keeps the user data and the server flag in static fields. OpenDataBase
 * must run next: until LoadDataBase opens the connection, ExecuteQuery does nothing and reads
 * return empty arrays. The Type-based public methods build SQL through private string-based
 * helpers that share one command and one reader. The public writes also refresh the UserInfo rows
 * that the IsDatabaseLinked checks compare.
 */
using System;
using Mono.Data.Sqlite;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using UnityEngine;

namespace CricketManager.Game
{
    public class DatabaseController : MonoBehaviour, IDatabase
    {
        #region Private consts

        private const string cDatabaseName = "CricketDB.sqlite";
        private const string cComaSign = ",";
        private const string cIdColumnName = "ID";
        private const string cDataColumnName = "Data";
        private const string cTimeStampColumnName = "Timestamp";
        private const string cServiceObjectName = "Database controller";
        /// <summary>
        /// SQLite treats varchar(255) as TEXT affinity and does not enforce the 255 length.
        /// </summary>
        private const string cVarcharTypeName = "varchar(255)";
        /// <summary>
        /// These two IDs name fixed rows in the UserInfo table that record the signed-in mail and
        /// whether writes happened against the production server.
        /// </summary>
        private const string cUserMailRowName = "UserMail";
        private const string cServerRowName = "Server";

        #endregion
        #region Private variables

        private string _databasePath = string.Empty;

        // Contacter the database
        private SqliteConnection _connection;
        // Creats query
        private IDbCommand _dbCommand;
        // reads loaded data
        private IDataReader _dataReader;

        /// <summary>
        /// Static, so the factory sets these once and InsertUserData reads them from any instance.
        /// </summary>
        private static IUserGameData _userGameData;

        private static bool _isOnProductionServer;

        #endregion
        #region Public methods

        /// <summary>
        /// The new GameObject becomes a child of root, so it follows root's lifetime. The database
        /// is not opened here, so OpenDataBase must be called before any query has an effect.
        /// </summary>
        public static IDatabase CreateDatabaseController(GameObject root, IUserGameData gameData, bool isOnProductionServer)
        {
            var controllerObject = new GameObject(cServiceObjectName);
            var controller = controllerObject.AddComponent<DatabaseController>();
            controllerObject.transform.SetParent(root.transform);
            _userGameData = gameData;
            _isOnProductionServer = isOnProductionServer;
            return controller;
        }

        /// <summary>
        /// Off Android the coroutine has no yield and opens the connection before this returns. On
        /// Android the connection opens only after any first-run copy of the file finishes.
        /// </summary>
        public void OpenDataBase()
        {
            StartCoroutine(LoadDataBase());
        }

        #endregion

        #region Private methods

        #region Database interface

        public DateTime GetTimestamp(Type type, string itemId)
        {
            var tableName = type.Name;
            return GetTimestamp(tableName, itemId);
        }

        public string[] GetAllDataFromTable(Type type)
        {
            var tableName = type.Name;
            return GetAllData(tableName);
        }

        public string GetDataText(Type type, string itemId)
        {
            var tableName = type.Name;
            return GetDataText(tableName, itemId);
        }

        public void UpdateData(Type type, string newData, string itemId)
        {
            var tableName = type.Name;
            UpdateData(tableName, newData, itemId, true);
        }

        /// <summary>
        /// Acts as an upsert: an existing ID is updated in place, which keeps this path from adding
        /// a second row with the same ID. Both branches also refresh the UserInfo rows.
        /// </summary>
        public void InsertData(Type type, string idKey, string data)
        {
            var tableName = type.Name;
            if (IsDataExist(type, idKey))
            {
                UpdateData(type, data, idKey);
            }
            else
            {
                InsertData(tableName, idKey, data, true);
            }
        }

        public string[] GetData(Type type, string itemId)
        {
            var tableName = type.Name;
            return GetData(tableName, itemId);
        }

        public void DeleteData(Type type, string itemId)
        {
            var tableName = type.Name;
            DeleteData(tableName, itemId);
        }

        public void DeleteTable(Type type)
        {
            var tableName = type.Name;
            DeleteTable(tableName);
        }

        public bool IsTableExist(Type type)
        {
            var tableName = type.Name;
            return IsTableExist(tableName);
        }

        public void CreateTable(Type type)
        {
            var tableName = type.Name;
            CreateTable(tableName);
        }

        public bool IsDataExist(Type type, string itemId)
        {
            var tableName = type.Name;
            return IsDataExist(tableName, itemId);
        }

        public void DeleteAllTables()
        {
            DeleteAllTablesFromDatabase();
        }

        /// <summary>
        /// Without a UserInfo table the result is false. A missing mail row reads as an empty
        /// string, which matches only an empty userMail.
        /// </summary>
        public bool IsDatabaseLinkedWithUser(string userMail)
        {
            if (IsTableExist(typeof(UserInfo)))
            {
                var userMailFromDatabase = GetDataText(typeof(UserInfo), cUserMailRowName);
                return string.Equals(userMailFromDatabase, userMail);
            }
            return false;
        }

        public bool IsDatabaseLinkedWithServer(bool isProduction)
        {
            // Defaults to true: a missing Server row reads as "", Convert.ToBoolean("") throws
            // FormatException, and the catch leaves the stored flag counted as production, so
            // isProduction true with no row gives true.
            var isProductionFromDatabase = true;
            if (IsTableExist(typeof(UserInfo)))
            {
                try
                {
                    var stringFromDatabase = GetDataText(typeof(UserInfo), cServerRowName);
                    // The stored text comes from Convert.ToString(bool), so it is "True" or
                    // "False", and Convert.ToBoolean parses either back regardless of case.
                    isProductionFromDatabase = Convert.ToBoolean(stringFromDatabase);
                }
                catch (Exception)
                {
                    // ignored
                }
                return isProduction == isProductionFromDatabase;
            }
            return false;
        }

        #endregion
        #region Table methods

        private DateTime GetTimestamp(string tableName, string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return DateTime.MinValue;
            }

            // The table name goes into the text in brackets, while the ID is bound as @p0; with
            // several matching rows, the first timestamp read is used.
            var query = string.Format("SELECT {0} FROM [{1}] WHERE {2} = @p0", cTimeStampColumnName, tableName, cIdColumnName);

            var result = GetTableData(query, itemId);
            // No matching row gives the default value; the text was written with the current
            // culture.
            if (result.Length == 0)
            {
                return DateTime.MinValue;
            }
            return DateTime.Parse(result[0]);
        }

        private string GetDataText(string tableName, string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return string.Empty;
            }
            var query = string.Format("SELECT {0} FROM [{1}] WHERE {2} = @p0", cDataColumnName, tableName, cIdColumnName);

            var result = GetTableData(query, itemId);

            // GetTableData drops empty values, so a row whose Data is empty also yields
            // string.Empty here; with several matches the first is returned.
            if (result.Length >= 1)
            {
                return result[0];
            }
            return string.Empty;
        }

        private void InsertUserData()
        {
            if (_userGameData == null
                || _userGameData.UserInfo == null
                || _userGameData.UserInfo.BaseInfo == null
                || string.IsNullOrEmpty(_userGameData.UserInfo.BaseInfo.Email))
            {
                return;
            }
            var userMail = _userGameData.UserInfo.BaseInfo.Email;
            Debug.Log("userMail : " + userMail);
            var tableName = typeof(UserInfo).Name;

            if (!IsTableExist(tableName))
            {
                CreateTable(tableName);
            }

            // Every write here passes false for insertUserData, because true would call this
            // method again from UpdateData or InsertData and recurse without end.
            if (IsDataExist(tableName, cUserMailRowName))
            {
                // The email is passed as newData and the row name as itemId.
                UpdateData(tableName, userMail, cUserMailRowName, false);
            }
            else
            {
                InsertData(tableName, cUserMailRowName, userMail, false);
            }

            // Convert.ToString(bool) gives "True" or "False", the form IsDatabaseLinkedWithServer
            // parses back.
            var isOnProductionServer = Convert.ToString(_isOnProductionServer);

            if (IsDataExist(tableName, cServerRowName))
            {
                UpdateData(tableName, isOnProductionServer, cServerRowName, false);
            }
            else
            {
                InsertData(tableName, cServerRowName, isOnProductionServer, false);
            }
        }

        private void UpdateData(string tableName, string newData, string itemId, bool insertUserData)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }

            // Data and Timestamp change together. If no row has the ID, nothing is written and no
            // row is created. @p0, @p1 and @p2 bind newData, the timestamp and itemId in that
            // order.
            var query = string.Format("UPDATE [{0}] SET {1} = @p0, {2} = @p1 WHERE {3} = @p2", tableName, cDataColumnName,
                cTimeStampColumnName, cIdColumnName);

            // The UTC time is written as text in the current culture's default format, and
            // GetTimestamp parses it back with DateTimeKind.Unspecified.
            ExecuteQuery(query, newData, DateTime.UtcNow.ToString(), itemId);

            if (insertUserData)
            {
                InsertUserData();
            }
        }

        private void InsertData(string tableName, string idKey, string data, bool insertUserData)
        {
            if (string.IsNullOrEmpty(idKey))
            {
                return;
            }
            var query = string.Format("INSERT INTO {0} ", tableName);
            // The column order matches CreateTable, and @p0, @p1 and @p2 bind idKey, data and the
            // timestamp in that order.
            query += "(ID,Data,Timestamp) VALUES(";
            query += "@p0" + cComaSign;
            query += "@p1" + cComaSign;
            query += "@p2";
            query += ")";

            ExecuteQuery(query, idKey, data, DateTime.UtcNow.ToString());
            if (insertUserData)
            {
                InsertUserData();
            }
        }

        private string[] GetData(string tableName, string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return new string[] { };
            }
            // Returns every column of each matching row, flattened and with empty values dropped,
            // so one row ("42", "x", t) gives the three strings "42", "x" and t.
            var query = string.Format("SELECT * FROM [{0}] WHERE {1} = @p0", tableName, cIdColumnName);
            var result = GetTableData(query, itemId);
            return result;
        }

        private string[] GetAllData(string tableName)
        {
            // Returns only the non-empty Data values of all rows; row order is whatever SQLite
            // returns.
            var query = string.Format("SELECT {0} FROM [{1}]", cDataColumnName, tableName);
            var result = GetTableData(query);
            return result;
        }

        private void DeleteData(string tableName, string itemId)
        {
            if (string.IsNullOrEmpty(itemId) || !IsTableExist(tableName))
            {
                return;
            }

            var query = string.Format("DELETE FROM [{0}] WHERE {1} = @p0", tableName, cIdColumnName);
            ExecuteQuery(query, itemId);
        }

        private void DeleteTable(string tableName)
        {
            if (!IsTableExist(tableName))
            {
                return;
            }

            var query = string.Format("DROP TABLE {0}", tableName);
            ExecuteQuery(query);
        }

        private bool IsTableExist(string tableName)
        {
            // sqlite_master lists the schema objects, and the table name is bound as a parameter
            // here rather than pasted into the text.
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name=@p0;";
            var result = GetTableData(query, tableName).Length != 0;
            return result;
        }

        private bool IsDataExist(string tableName, string itemId)
        {
            // Any matching row counts, because its non-empty ID column survives GetTableData's
            // filter of empty values.
            var query = string.Format("SELECT * FROM {0} WHERE {1}=@p0", tableName, cIdColumnName);
            var result = GetTableData(query, itemId).Length != 0;
            return result;
        }

        private void CreateTable(string name)
        {
            // For "UserInfo" the result is "CREATE TABLE UserInfo ( ID varchar(255), Data
            // varchar(255), Timestamp varchar(255));". There is no key constraint, so ID
            // uniqueness depends on callers checking IsDataExist first.
            var query = string.Format(" {0} {1}", cIdColumnName, cVarcharTypeName)
                        + cComaSign;
            query += string.Format(" {0} {1}", cDataColumnName, cVarcharTypeName)
                     + cComaSign;
            query += string.Format(" {0} {1}", cTimeStampColumnName, cVarcharTypeName);

            var tableQuery = string.Format("CREATE TABLE {0} ({1});", name, query);

            ExecuteQuery(tableQuery);
        }

        #endregion

        #region Database controll

        /// <summary>
        /// Releases the reader first, then the command, then the connection, so nothing is disposed
        /// while an object built on it is still open.
        /// </summary>
        private void CloseDataBase()
        {
            // end of database access
            if (_dataReader != null)
            {
                _dataReader.Close();
                _dataReader.Dispose();
                _dataReader = null;
            }

            if (_dbCommand != null)
            {
                _dbCommand.Dispose();
                _dbCommand = null;
            }

            if (_connection != null)
            {
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>
        /// On Android the database is shipped inside the APK, where it can't be opened in place, so
        /// on first run it is copied into the app's data directory. On other platforms the file
        /// path under persistentDataPath is used directly.
        /// </summary>
        private IEnumerator LoadDataBase()
        {
            var path = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {
                var androidFolder = Constants.GetAndroidPath();

                _databasePath = string.Format("{0}/{1}", androidFolder, cDatabaseName);

                // On Android, Application.dataPath is the APK itself, and this jar URL addresses
                // the file in its assets folder.
                path = string.Format("jar:file://{0}!/assets/{1}", Application.dataPath, cDatabaseName);
                if (!File.Exists(_databasePath))
                {
                    var loadDb = new WWW(path);

                    yield return loadDb;

                    // The yield waits for the read to finish before the bytes are written. Later
                    // launches find the copied file and skip this step.
                    File.WriteAllBytes(_databasePath, loadDb.bytes);
                }

                // The prefix turns the plain path into the same connection-string form that the
                // other branch builds.
                _databasePath = "URI=file:" + _databasePath;
            }
            else
            {
                var format = "URI=file:{0}/{1}";
                _databasePath = string.Format(format, Application.persistentDataPath, cDatabaseName);
            }

            if (!string.IsNullOrEmpty(_databasePath))
            {
                _connection = new SqliteConnection(_databasePath);
                _connection.Open();
            }
        }

        /// <summary>
        /// Unity calls this as the application exits, so the shared reader, command and connection
        /// are released there.
        /// </summary>
        void OnApplicationQuit()
        {
            CloseDataBase();
        }

        /// <summary>
        /// Every statement, writes included, runs through ExecuteReader, and the reader is left in
        /// _dataReader for GetTableData to consume. Before OpenDataBase has opened a connection,
        /// the call is silently skipped.
        /// </summary>
        void ExecuteQuery(string query, params string[] values)
        {
            if (_connection == null)
            {
                return;
            }

            // A connection that is no longer open is replaced by a new one on the same connection
            // string.
            if (_connection.State != ConnectionState.Open)
            {
                _connection = new SqliteConnection(_databasePath);
                _connection.Open();
            }
            // The previous command and reader are disposed before being replaced.
            if (_dataReader != null)
            {
                _dataReader.Close();
                _dataReader.Dispose();
                _dataReader = null;
            }
            if (_dbCommand != null)
            {
                _dbCommand.Dispose();
                _dbCommand = null;
            }
            _dbCommand = _connection.CreateCommand();
            _dbCommand.CommandText = query;
            if (values != null)
            {
                for (var i = 0; i < values.Length; i++)
                {
                    var parameter = _dbCommand.CreateParameter();
                    // Values bind by position, so ("UserInfo", "x") sets @p0 to "UserInfo" and @p1
                    // to "x", and a null value is bound as an empty string.
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i] ?? string.Empty;
                    _dbCommand.Parameters.Add(parameter);
                }
            }
            _dataReader = _dbCommand.ExecuteReader();
        }

        /// <summary>
        /// Flattens the result row by row and column by column and skips empty values, so two rows
        /// of ("a", "") give just ["a"].
        /// </summary>
        private string[] GetTableData(string query, params string[] values)
        {
            ExecuteQuery(query, values);
            if (_dataReader == null)
            {
                return new string[] { };
            }

            var fieldCount = _dataReader.FieldCount;
            var result = new List<string>();
            while (_dataReader.Read())
            {
                for (var i = 0; i < fieldCount; i++)
                {
                    var value = _dataReader.GetString(i);
                    if (!string.IsNullOrEmpty(value))
                    {
                        result.Add(value);
                    }
                }
            }
            return result.ToArray();
        }

        private void DeleteAllTablesFromDatabase()
        {
            // The whole name list is read into an array first, because each DeleteTable call
            // replaces the shared reader this query used.
            var tables = GetTableData("select name from sqlite_master where type = 'table';");

            foreach (var table in tables)
            {
                DeleteTable(table);
            }
        }

        #endregion

        #endregion
    }
}
