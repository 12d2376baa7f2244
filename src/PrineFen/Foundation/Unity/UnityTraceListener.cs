/*
 * TraceListener named "Debug" that passes trace output to the IConsole with itself as the context,
 * sending Fail as an error and both Write and WriteLine as plain log lines.
 */
using System.Diagnostics;

namespace PrineFen.Foundation.Unity
{
	internal sealed class UnityTraceListener : TraceListener, INamedContext
	{
		public UnityTraceListener(IConsole console) : base("Debug")
		{
			_console = console;
		}

		public override void Fail(string message)
		{
			_console.LogError(this, message);
		}

		public override void Write(string message)
		{
			_console.Log(this, message);
		}

		public override void WriteLine(string message)
		{
			_console.Log(this, message);
		}

		private readonly IConsole _console;
	}
}
