/*
 * Declares switching between substates, picked by Type or by index, and between whole states by
 * Type, with arbitrary arguments passed along.
 */
using PrineFen.Foundation;
using System;

namespace CricketManager.Game
{
    public interface IStateSwitcher
    {
        Type CurrentSubstate { get; }

        bool SwitchToSubstate(Type nextSubstate, params object[] args);

        bool SwitchToSubstate(int index, params object[] args);

        void SwitchToState(Type nextState, params object[] args);
    }
}
