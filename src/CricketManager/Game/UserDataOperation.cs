/*
 * Base for the batch-refresh operations: each one keeps the data controller and exposes
 * IsCompleted and IsSuccessfull, which its SendRequest coroutine sets and the controller polls.
 */
namespace CricketManager.Game
{
    using System.Collections;

    public abstract class UserDataOperation : IUserDataOperation
    {
        protected UserDataOperation(IUserGameData dataController)
        {
            this.UserGameData = dataController;
        }

        protected IUserGameData UserGameData { get; }

        public bool IsSuccessfull { get; protected set; }

        public bool IsCompleted { get; protected set; }

        public abstract IEnumerator SendRequest();
    }
}
