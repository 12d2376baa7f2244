/*
 * Exception that carries a message together with the exception that caused it.
 */
using System;

namespace Cricket.Messaging {
	class InvalidResponseException : Exception {
		public InvalidResponseException (string msg, Exception e) : base (msg, e) {

		}
	}
}
