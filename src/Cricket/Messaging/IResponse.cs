/*
 * A read-only server reply: raw text, success flag, error details, parsed JSON data, originating
 * request id, response kind and event names.
 */
using SimpleJSON;

namespace Cricket.Messaging
{
	public interface IResponse
	{
		string RawResponse { get; }
		bool IsSuccess { get; }
		int ErrorCode { get; }
		JSONNode GetData();
		IRequestIdentificator RequestId { get; }
		string ErrorMessage { get; }
		EWebSocketResponseType ResponseType { get; }
		string EventName { get; }
		string EventType { get; }
	}
}
