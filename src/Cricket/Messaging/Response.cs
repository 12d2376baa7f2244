using System;
using SimpleJSON;

namespace Cricket.Messaging
{
	/// <summary>
	/// An incoming frame. Its "type" names the kind of frame (rpc, event, subscribe, publish,
	/// register); an rpc reply echoes the "requestId" it answers and carries "success", "data",
	/// and on failure "errorCode" and "message"; an event carries the subscribed "event" name,
	/// its "eventType" and its "data". The whole frame is the reply text the serializer reads.
	/// </summary>
	public class Response : IResponse
	{
		#region Constants

		private const string cType = "type";
		private const string cRequestId = "requestId";
		private const string cSuccess = "success";
		private const string cErrorCode = "errorCode";
		private const string cMessage = "message";
		private const string cData = "data";
		private const string cEvent = "event";
		private const string cEventType = "eventType";

		#endregion

		private readonly JSONNode _frame;

		private Response(string text, JSONNode frame)
		{
			RawResponse = text;
			_frame = frame;

			EWebSocketResponseType type;
			ResponseType = Enum.TryParse(frame[cType].Value, true, out type) ? type : EWebSocketResponseType.Empty;
			RequestId = new RequestId(frame[cRequestId].Value);
			IsSuccess = frame[cSuccess].Value == "true";
			ErrorCode = frame[cErrorCode] != null ? frame[cErrorCode].AsInt : 0;
			ErrorMessage = frame[cMessage].Value;
			EventName = frame[cEvent].Value;
			EventType = frame[cEventType].Value;
		}

		/// <summary>
		/// Throws FormatException for text that is not a JSON object.
		/// </summary>
		public static IResponse CreateFromString(string text)
		{
			JSONNode frame = JSON.Parse(text);
			if (!(frame is JSONClass))
			{
				throw new FormatException("Not a JSON object: " + text);
			}

			return new Response(text, frame);
		}

		#region IResponse

		public string RawResponse { get; private set; }
		public bool IsSuccess { get; private set; }
		public int ErrorCode { get; private set; }
		public IRequestIdentificator RequestId { get; private set; }
		public string ErrorMessage { get; private set; }
		public EWebSocketResponseType ResponseType { get; private set; }
		public string EventName { get; private set; }
		public string EventType { get; private set; }

		public JSONNode GetData()
		{
			return _frame[cData];
		}

		#endregion
	}
}
