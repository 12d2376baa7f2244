/*
 * Contract for an open popup that callers can dismiss through ClosePopup.
 */
namespace CricketManager.Game
{
    public interface IPopupWindow
    {
        void ClosePopup();
    }
}
