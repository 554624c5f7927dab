/*
 * Four request states: requested, loading, ready, not existing; implicitly numbered 0 to 3.
 */
namespace Game.Managers.EntityManager
{
    public enum RequestStatus
    {
        Requested,
        Loading,
        Ready,
        NotExists
    }
    
}
