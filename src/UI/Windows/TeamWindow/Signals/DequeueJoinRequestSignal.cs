/*
 * Signal class carrying a single ulong Id for its subscribers.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class DequeueJoinRequestSignal
    {
        public ulong Id;
    }
}
