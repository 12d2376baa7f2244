/*
 * Wraps a delegate so that a response can be passed to it as a one-element argument array holding
 * the response's data; when the delegate is null, InvokeCallback does nothing.
 */
using System;

namespace Cricket.Messaging {
	public class Callback : IAsyncCallback<IResponse> {
		public System.Action<object[]> CallbackAction { get; set; }
		public IRequestIdentificator Id { get; set; }

		public Callback (System.Action<object[]> callbackProcedure) {
			this.CallbackAction = callbackProcedure;
		}

		public void InvokeCallback (IResponse response) {
			if (this.CallbackAction != null) {
				var data = new object[] {response.GetData ()};
				CallbackAction (data);
			}
		}
	}
}
