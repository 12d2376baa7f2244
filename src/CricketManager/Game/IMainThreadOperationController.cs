using System;

namespace CricketManager.Game
{
    /// <summary>
    /// Интерфейс для запросов в главный поток
    /// </summary>
    public interface IMainThreadOperationController
    {
        /// <summary>
        /// Queues the action to run on the Unity main thread.
        /// </summary>
        void RunOnMainThread(Action action);
    }
}
