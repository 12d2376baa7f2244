/*
 * Contract for registering server requests per app section type S, keyed by response type R, and
 * for sending them when a section is processed. AddSectionDependency returns the index that
 * SetResponseCallback takes to subscribe to that request's result.
 */
using System;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public interface IRequestDependencyController
    {
        Type CurrentSection { get; }

        void ProcessSectionDependencies<S>() where S : UnityAppState;

        int AddSectionDependency<S, R>(ERequestDependencyCallType callType, params IServerApiArgument[] args);

        void SetResponseCallback<S, R>(Action<R> response, Action<RequestErrorData> error = null, int index = 0)
            where R : class, IServerApiResponse, new();

        int AddSectionDependency<S, R>(ERequestDependencyCallType callType, Action<R> callback,
            params IServerApiArgument[] args);

        void ResetDependencies();
    }
}
