namespace CricketManager.Game
{
	/// <summary>
	/// Marks the reply types of ServerApiData: each one names a server method and its reply.
	/// </summary>
	public interface IServerApiResponse
	{
	}
}
