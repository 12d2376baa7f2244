/*
 * Holds a request identifier with two handlers: a typed response method and an object-array
 * action.
 */
using System;

namespace Cricket.Messaging
{
	public interface IAsyncCallback<T> where T : IResponse
	{
		void InvokeCallback(T response);

		System.Action<object[]> CallbackAction { get; set; }
		IRequestIdentificator Id { get; set; }
	}
}
