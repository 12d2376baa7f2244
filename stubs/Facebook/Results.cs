// Plain stand-in for the Facebook SDK for Unity (Facebook.Unity): only the members the project
// uses. Results carry what the stand-in FB answered: a raw text, an error or cancel flag, and the
// values of the call. (FacebookDelegate, IAccessTokenRefreshResult, IAppRequestResult, ... are the
// project's own files, in 007.)
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IAppInviteResult : IResult { }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            if (string.IsNullOrEmpty(tokenString)) throw new ArgumentNullException("tokenString");
            if (string.IsNullOrEmpty(userId)) throw new ArgumentNullException("userId");
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            // A null permissions list becomes empty and expirationTime is not checked; the SDK
            // constructor throws for a null list and for an unassigned expiration time.
            Permissions = permissions ?? new string[0];
            LastRefresh = lastRefresh;
        }

        // The signed-in session's token; null when no one is signed in.
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }

        public override string ToString()
        {
            return string.Format("AccessToken {{ UserId: {0}, ExpirationTime: {1} }}", UserId, ExpirationTime);
        }
    }

    // The raw answer of a call: its text and, when it has them, its values.
    public class ResultContainer
    {
        /// <summary>
        /// The text is not parsed here, so ResultDictionary starts empty; the SDK decodes the raw
        /// JSON answer into it.
        /// </summary>
        public ResultContainer(string result) : this(result, null) { }

        public ResultContainer(IDictionary<string, object> dictionary) : this(null, dictionary) { }

        internal ResultContainer(string result, IDictionary<string, object> dictionary)
        {
            RawResult = result ?? string.Empty;
            ResultDictionary = dictionary ?? new Dictionary<string, object>();
        }

        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    // Reads "error" and "cancelled" from the container's values.
    public abstract class ResultBase : IResult
    {
        internal ResultBase(ResultContainer resultContainer)
        {
            ResultContainer container = resultContainer ?? new ResultContainer(string.Empty);
            RawResult = container.RawResult;
            ResultDictionary = container.ResultDictionary;
            object error;
            if (ResultDictionary.TryGetValue("error", out error) && error != null) Error = error.ToString();
            object cancelled;
            if (ResultDictionary.TryGetValue("cancelled", out cancelled) && cancelled != null)
                Cancelled = cancelled is bool ? (bool)cancelled : string.Equals(cancelled.ToString(), "true", StringComparison.OrdinalIgnoreCase) || cancelled.ToString() == "1";
        }

        public virtual string Error { get; protected set; }
        public virtual IDictionary<string, object> ResultDictionary { get; protected set; }
        public virtual string RawResult { get; protected set; }
        public virtual bool Cancelled { get; protected set; }

        public override string ToString()
        {
            return string.Format("{0} {{ Error: {1}, Cancelled: {2}, RawResult: {3} }}", GetType().Name, Error, Cancelled, RawResult);
        }
    }

    public class LoginResult : ResultBase, ILoginResult
    {
        /// <summary>
        /// AccessToken is not read from the result's values here and stays null unless set; the SDK
        /// builds it from the answer's access token fields.
        /// </summary>
        public LoginResult(ResultContainer resultContainer) : base(resultContainer) { }

        public AccessToken AccessToken { get; set; }
    }

    public class AccessTokenRefreshResult : ResultBase, IAccessTokenRefreshResult
    {
        public AccessTokenRefreshResult(ResultContainer resultContainer) : base(resultContainer) { }

        public AccessToken AccessToken { get; set; }
    }

    public class ShareResult : ResultBase, IShareResult
    {
        public ShareResult(ResultContainer resultContainer) : base(resultContainer)
        {
            object id;
            if (ResultDictionary.TryGetValue("id", out id) && id != null) PostId = id.ToString();
        }

        public string PostId { get; private set; }
    }

    public class AppInviteResult : ResultBase, IAppInviteResult
    {
        public AppInviteResult(ResultContainer resultContainer) : base(resultContainer) { }
    }

    public class AppRequestResult : ResultBase, IAppRequestResult
    {
        public AppRequestResult(ResultContainer resultContainer) : base(resultContainer)
        {
            object id;
            if (ResultDictionary.TryGetValue("request", out id) && id != null) RequestID = id.ToString();
            object to;
            To = ResultDictionary.TryGetValue("to", out to) && to is IEnumerable<string> ? (IEnumerable<string>)to : new string[0];
        }

        public string RequestID { get; private set; }
        public IEnumerable<string> To { get; private set; }
    }
}
