using SimpleJSON;

namespace Cricket.Messaging
{
	/// <summary>
	/// An outgoing frame: the JSON object the controller filled, sent as its text.
	/// </summary>
	public class Request
	{
		private readonly JSONClass _data;

		public Request(JSONClass data)
		{
			_data = data;
		}

		public override string ToString()
		{
			return _data.ToString();
		}
	}
}
