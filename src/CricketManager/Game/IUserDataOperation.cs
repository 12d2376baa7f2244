/*
 * Declares a request run as an enumerator, exposing whether it has finished and whether it
 * succeeded.
 */
using System.Collections;

namespace CricketManager.Game
{
    public interface IUserDataOperation
    {
        IEnumerator SendRequest();

        bool IsSuccessfull { get; }

        bool IsCompleted { get; }
    }
}
