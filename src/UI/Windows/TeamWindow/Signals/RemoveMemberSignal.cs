/*
 * Signal class carrying only a ulong Id to its subscribers.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class RemoveMemberSignal
    {
        public ulong Id;
    }
}
