/*
 * Carries the new state each time ConnectionManager's connection state changes.
 */
namespace Game.Managers.ConnectionManager
{
    public class ConnectionStateChangedSignal
    {
        public ConnectionManager.EState State;
    }
}
