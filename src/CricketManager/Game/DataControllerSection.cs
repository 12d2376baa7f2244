/*
 * Holds per-key values of one type and gives section controllers a shared way to reach the root
 * controller and send server requests. DataControllerPoolItem creates a value on first read, so a
 * lookup never returns a missing entry. DataControllerSection only forwards requests, and
 * UserGameDataController handles coroutine scheduling and the session token.
 */
namespace CricketManager.Game
{
    using System;
    using System.Collections.Generic;

    public class DataControllerPoolItem<T> where T : new()
    {
        /// <summary>
        /// Keys are stored as object, but the constructor and the indexer only take strings.
        /// </summary>
        private readonly Dictionary<object, T> _pool = new Dictionary<object, T>();

        public DataControllerPoolItem(string key, T value)
        {
            this._pool.Add(key, value);
        }

        /// <summary>
        /// Reading an absent key, or a key holding null, stores and returns a fresh new T(); for a
        /// value type T the null test never holds. Writing adds the key or replaces its value.
        /// </summary>
        public T this[string key]
        {
            get
            {
                if (this._pool.ContainsKey(key))
                {
                    if (this._pool[key] == null)
                    {
                        this._pool[key] = new T();
                    }
                }
                else
                {
                    this._pool.Add(key, new T());
                }

                return this._pool[key];
            }

            set
            {
                if (this._pool.ContainsKey(key))
                {
                    this._pool[key] = value;
                }
                else
                {
                    this._pool.Add(key, value);
                }
            }
        }
    }

    public class DataControllerSection
    {
        public DataControllerSection(UserGameDataController controller, IServerApi serverApi)
        {
            this.DataControllerRoot = controller;
            this.ServerApi = serverApi;
        }

        protected internal UserGameDataController DataControllerRoot { get; private set; }

        protected internal IServerApi ServerApi { get; private set; }

        /// <summary>
        /// Passes the call straight to the root controller, which runs it as a coroutine and
        /// returns at once.
        /// </summary>
        protected internal void SendRequest<T>(bool addToken, Action<T> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, params IServerApiArgument[] args)
            where T : class, IServerApiResponse, new()
        {
            this.DataControllerRoot.SendRequest<T>(addToken, onDataUpdated, onRequestFailed, args);
        }

        /// <summary>
        /// Token-adding form, the same as calling the other overload with addToken set to true.
        /// </summary>
        protected internal void SendRequest<T>(Action<T> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, params IServerApiArgument[] args)
            where T : class, IServerApiResponse, new()
        {
            this.SendRequest<T>(true, onDataUpdated, onRequestFailed, args);
        }
    }
}
