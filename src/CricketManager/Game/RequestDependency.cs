/*
 * Mutable record of one registered request. It says how to send it: Request, or RawRequest with a
 * completion action when IsRaw is set. It also holds its Once or Always call type, its last
 * outcome, and its one-shot success and error handlers.
 */
using System;

namespace CricketManager.Game
{
    public class RequestDependency
    {
        public bool IsRaw { get; set; }
        public Action<Action> RawRequest { get; set; }
        public Action Request { get; set; }
        public bool RequestCompleted { get; set; }
        public object Response { get; set; }
        public Action<object> Callback { get; set; }
        public Action<IServerApiResponse> OnResponseCompleted;
        public Action<RequestErrorData> OnError;
        public RequestErrorData Error { get; set; }
        public bool IsSuccessful { get; set; }
        public ERequestDependencyCallType CallType { get; set; }  
    }
}
