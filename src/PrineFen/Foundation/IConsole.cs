using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// Application log. The context, when given, prefixes the message with its name.
	/// </summary>
	public interface IConsole
	{
		void Log(string format, params object[] args);
		void Log(INamedContext context, string format, params object[] args);
		void LogWarning(string format, params object[] args);
		void LogWarning(INamedContext context, string format, params object[] args);
		void LogError(string format, params object[] args);
		void LogError(INamedContext context, string format, params object[] args);
		void LogException(Exception e);
		void LogException(INamedContext context, Exception e);
		void LogDebug(string format, params object[] args);
	}
}
