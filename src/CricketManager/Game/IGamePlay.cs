/*
 * Contract for the gameplay controller that the substates consult. A caller can switch to a
 * substate either by its enum value or by an integer index, and can pass extra parameters along.
 * The controller exposes a ThrowStates list and a CurrentStateIndex that callers may read or
 * replace, plus the innings result, special moment, replay camera and catch types. It also holds
 * the fielder lists and the current catcher and runner, and owns the fans manager, which is set up
 * from FansManagerData.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public interface IGamePlay
    {
        void SetSubState(EPlayGameSubStates newSubState, params object[] args);
        void SendParams(params object[] objs);
        void SetSubState(int stateIndex, params object[] args);
        
        List<EPlayGameSubStates> ThrowStates { get; set; }
        int CurrentStateIndex { get; set; }
        InningsResultData InningsResultData { get; }
        ESpecialMoments SpecialMoment { get; set; }
        EReplayCameraType CameraReplayType { get; }
        EPlayerCatchType FielderCatchType { get; }
        EPlayerCatchType WicketKeeperCatchType { get; }
        ECameraFollowThrowAnimationType CameraFollowThrowAnimationType { get; }
        List<FieldPlayer> FieldersToWaitBall { get; set; }
        List<FieldPlayer> PlayersToCatchBall { get; set; }
        FieldPlayer CatcherPlayer { get; set; }
        FieldPlayer PlayerToRun { get; set; }
        ThrowAnimationData ThrowData { get; }
        IFansManager FansManager { get; }

        void SetInningResultData(InningsResultData inningsResultData);
        void Dispose();
        void InitializeGameState();
        void SetThrowStates(bool addReplay);
        void SetThrowStates(ESpecialMoments specialMoment, bool addReplay);
        float GetStateDuration(EPlayGameSubStates subState);
        void SetFieldPlayersToCatchBall();
        void InitializeFansManager(FansManagerData data);
        TimeSpan GetSpecialMomentDuration(ESpecialMoments moment);
    }
}
