/*
 * Signal payload whose flag holds the coin manager's readiness after a change.
 */
namespace Game.Managers.CoinsManager
{
    public class CoinsManagerReadySignal
    {
        public bool Flag;
    }
}
