/*
 * Calls a remote procedure by URL, with optional string parameters and an optional typed response
 * callback.
 */
using System.Collections.Generic;

namespace Cricket.Messaging
{
	public interface IRemoteProcedureCaller
	{
		void CallRemoteProcedure(string url, IDictionary<string, string> parameters = null, IAsyncCallback<IResponse> callback = null);
	}
}
