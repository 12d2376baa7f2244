/*
 * Contract for a gameplay state: set up with arguments, tear down, receive later parameters and
 * report its duration.
 */
namespace CricketManager.Game
{
    public interface IPlayGameState
    {
        void Initialize(params object[] args);
        void Deinitialize();
        void ReceiveParams(params object[] args);
        float GetStateDuration();
    }
}
