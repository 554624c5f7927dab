/*
 * Signal class whose single field carries one TeamManager.JoinRequest to subscribers.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
    public class QueueJoinRequestSignal
    {
        public TeamManager.JoinRequest JoinRequest;
    }
}
