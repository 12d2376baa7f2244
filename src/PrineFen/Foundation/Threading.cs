using System;
using System.Collections.Generic;

namespace PrineFen.Foundation
{
	public interface IAsyncOperation
	{
		bool IsCompleted { get; }
	}

	/// <summary>
	/// The work of a timed operation: started with the time since its last start, it may return
	/// an IAsyncOperation or IAsyncResult that is completed later.
	/// </summary>
	public interface ITimedOperationDelegate
	{
		object OnOperationStarted(float deltaTime);
		void OnOperationCompleted(object asyncResult);
	}

	[Flags]
	public enum TimedOperationFlags
	{
		Default = 0x0000,
		ScheduleAtStart = 0x0001,
	}

	public interface ITimedOperation : IDisposable
	{
		int RepeatTimeout { get; }
		int MinRepeatTimeout { get; }
		void Run();
		void Reset();
	}

	public interface ITimedOperationCollection : IEnumerable<ITimedOperation>
	{
		ITimedOperation Add(int repeatTimeout, int minRepeatTimeout, ITimedOperationDelegate op, TimedOperationFlags flags);
		void Clear();
		int Count { get; }
		bool IsEmpty { get; }
		bool Contains(ITimedOperation op);
		ITimedOperation[] ToArray();
	}

	public interface IThreadManager
	{
		ITimedOperationCollection TimedOperations { get; }
		void RunOnMainThread(Action action);
		void RunAsync(Action action);
		void Reset();
	}
}
