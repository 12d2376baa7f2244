/*
 * Immutable details of a failed server request, built through a chain of three constructors that
 * each fill in defaults for the next.
 */
namespace CricketManager.Game
{
	/// <summary>
	/// Why a server request failed, as its caller is told.
	/// </summary>
	public class RequestErrorData
	{
		#region - Constructors -
		/// <summary>
		/// Message only: the description becomes an empty string, not null, and the type is
		/// UnknownError.
		/// </summary>
		public RequestErrorData(string message)
			: this(message, string.Empty, EServerErrorType.UnknownError)
		{
		}

		/// <summary>
		/// ErrorCode is the enum's underlying integer, so type and code agree unless the
		/// four-argument constructor is called directly.
		/// </summary>
		public RequestErrorData(string message, string description, EServerErrorType type)
			: this(message, description, type, (int)type)
		{
		}

		public RequestErrorData(string message, string description, EServerErrorType type, int code)
		{
			ErrorMessage = message;
			ErrorDescription = description;
			ErrorType = type;
			ErrorCode = code;
		}
		#endregion - Constructors -

		#region - Properties -
		public string ErrorMessage { get; private set; }
		public string ErrorDescription { get; private set; }
		public EServerErrorType ErrorType { get; private set; }
		public int ErrorCode { get; private set; }
		#endregion - Properties -
	}
}
