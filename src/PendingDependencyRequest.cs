/// <summary>
/// Holds one server data request for T, which must be a class with a parameterless constructor.
/// </summary>
public class PendingDependencyRequest<T> where T : class, new()
{
    public CricketManager.Game.IServerDataRequest<T> Request;
}
