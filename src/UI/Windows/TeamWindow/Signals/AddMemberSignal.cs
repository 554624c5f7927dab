/*
 * Signal class whose single field carries one TeamManager.Member to subscribers.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
    public class AddMemberSignal
    {
        public TeamManager.Member Member;
    }
}
