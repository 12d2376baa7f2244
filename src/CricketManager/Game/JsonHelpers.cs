
/*
 * Holds the fixed key names for a response's status, success, message, data and error-code fields,
 * and exposes each through a read-only static property.
 */
namespace CricketManager.Game {
	internal static class JsonHelpers {

		/// <summary>
		/// Each constant backs one property below, so editing a value here changes the key that
		/// property returns.
		/// </summary>
		private const string cResponseParamStatus		= "status";
		private const string cResponseParamSuccess		= "success";
		private const string cResponseParamMessage		= "message";
		private const string cResponseParamData			= "data";
		private const string cResponseParamErrorCode	= "errorCode";

		public static string ResponseParamErrorCode {
			get {
				return cResponseParamErrorCode;
			}
		}
	
		public static string ResponseParamStatus {
			get {
				return cResponseParamStatus;
			}
		}

		public static string ResponseParamSuccess {
			get {
				return cResponseParamSuccess;
			}
		}

		public static string ResponseParamMessage {
			get {
				return cResponseParamMessage;
			}
		}

		public static string ResponseParamData {
			get {
				return cResponseParamData;
			}
		}
	}
}
