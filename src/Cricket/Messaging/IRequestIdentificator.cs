/*
 * Identifies a request by a string id and a numeric generation time.
 */
namespace Cricket.Messaging
{
	public interface IRequestIdentificator
	{
		string Id { get; }
		long GeneratedAt { get; }
	}
}
