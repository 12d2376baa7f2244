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

        // Registered states under the names the scenes use: a throw sequence always starts with
        // the bowler's throw, and the idle between throws is the intro state
        EThrowIdle = BowlerThrowBallState,
        BeginMoment = BowlerThrowBallState,
        EFinalCelebrationIdle = MatchIntroState,
        EndMoment = MatchIntroState,
        tutorialEpoch = MatchIntroState,
    }

    /// <summary>
    /// Replay skips the special moment animations and changes the depth-of-field use in the states.
    /// </summary>
    public enum EStateTransitionType
    {
        SmoothTransition,
        SwitchTransition,
        Replay,
        TransitionBySignal,

        // Chained from the previous state, from its current pose
        Mediumtime = SmoothTransition,
        Direct = SmoothTransition,
        FADE = SmoothTransition,
        // Set up from scratch
        Immidiate = SwitchTransition,
        INSTANT = SwitchTransition,
        Order = SwitchTransition,
        // The replay step
        Special = Replay
    }
    
    public enum EReplayCameraType
    {
        CameraNearWicket,
        CameraBehindBatsman,
        StadiumCamera,
    }
}
