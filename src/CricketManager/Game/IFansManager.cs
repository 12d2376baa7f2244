/*
 * Crowd lifecycle: build the fans from settings, update them, and switch their state.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public interface IFansManager
    {
        void CreateFans(FansManagerData managerData);
        void UpdateFans();
        void ChangeFansState(EFansState fansState);
    }
}
