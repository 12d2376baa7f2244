/*
 * A publisher identity: a string id plus a generation time, also kept as a string.
 */
namespace Cricket.Messaging
{
	public interface IPublisherIdentifier
	{
        string Id { get; }
        string GeneratedAt { get; }
	}
}
