/*
 * IConsole implementation that passes each log level to Unity's Debug log, warning or error output
 * after building the message in one shared StringBuilder. When a context is given, its name in
 * brackets prefixes the message. Exceptions are written as errors using their ToString text, and
 * LogDebug writes at the normal log level.
 */
using System;
using System.Text;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityConsole : UnityServiceManager, IConsole
	{
		#region IConsole

		public void Log(string format, params object[] args)
		{
			Debug.Log(ComposeLogMessage(null, format, args));
		}

		public void Log(INamedContext context, string format, params object[] args)
		{
			Debug.Log(ComposeLogMessage(context, format, args));
		}

		public void LogWarning(string format, params object[] args)
		{
			Debug.LogWarning(ComposeLogMessage(null, format, args));
		}

		public void LogWarning(INamedContext context, string format, params object[] args)
		{
			Debug.LogWarning(ComposeLogMessage(context, format, args));
		}

		public void LogError(string format, params object[] args)
		{
			Debug.LogError(ComposeLogMessage(null, format, args));
		}

		public void LogError(INamedContext context, string format, params object[] args)
		{
			Debug.LogError(ComposeLogMessage(context, format, args));
		}

		public void LogException(Exception e)
		{
			Debug.LogError(ComposeLogMessage(null, e.ToString(), null));
		}

		public void LogException(INamedContext context, Exception e)
		{
			Debug.LogError(ComposeLogMessage(context, e.ToString(), null));
		}

		public void LogDebug(string format, params object[] args)
		{
			Debug.Log(ComposeLogMessage(null, format, args));
		}

		#endregion
		#region IServiceManager

		public override string Name { get { return "Console"; } }

		#endregion
		#region Privates

		private StringBuilder _text = new StringBuilder(1024);

		private string ComposeLogMessage(INamedContext context, string format, object[] args)
		{
			// Setting Length to zero empties the reused builder without allocating a new one.
			_text.Length = 0;

			if (context != null)
			{
				_text.Append('[');
				_text.Append(context.Name);
				_text.Append("]: ");
			}

			// Without args the format string is appended as written, so braces in exception text
			// or raw messages are not parsed as placeholders. With args, for example, context
			// "Audio", format "Loaded {0}" and argument 3 give "[Audio]: Loaded 3".
			if (args != null && args.Length > 0)
			{
				_text.AppendFormat(format, args);
			}
			else
			{
				_text.Append(format);
			}

			return _text.ToString();
		}

		#endregion
	}
}
