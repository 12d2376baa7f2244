/*
 * Once: skipped by SendRequests after it completes; Always: sent again on every SendRequests call.
 */
namespace CricketManager.Game
{
    public enum ERequestDependencyCallType
    {
        Once,
        Always
    }
}
