namespace PrineFen.Foundation
{
	/// <summary>
	/// Anything that has a name to show in logs and to be looked up by.
	/// </summary>
	public interface INamedContext
	{
		string Name { get; }
	}

	/// <summary>
	/// A named service of the application; nothing is called through the interface itself.
	/// </summary>
	public interface IServiceManager : INamedContext
	{
	}
}
