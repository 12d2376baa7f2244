namespace CricketManager.Game
{
    /// <summary>
    /// Stored values follow declaration order, so adding a member anywhere but the end renumbers
    /// every later state.
    /// </summary>
    public enum EPlayGameSubStates
    {
        CaughtState,
        BowledState,
        StumpedState,
        Boundary6State,
        Boundary4State,
        LbwState,
        BowlerThrowBallState,
        ThrowResultState,
        WideBallState,
        MatchIntroState,
        BatsmanResultState,
        HitWicketState,
        NoBallState,
        BowlerResultState,
        RunOutState,
        RunsState,
    }

    /// <summary>
    /// Replay skips the special moment animations and changes the depth-of-field use in the states.
    /// </summary>
    public enum EStateTransitionType
    {
        SmoothTransition,
        SwitchTransition,
        Replay
    }
    
    public enum EReplayCameraType
    {
        CameraNearWicket,
        CameraBehindBatsman,
        StadiumCamera,
    }
}
