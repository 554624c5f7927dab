/*
 * Signal class carrying one TeamManager.Team; UITeamList creates a list entry from it.
 */
using Game.Managers.TeamManager;

namespace Game.UI.Windows.TeamWindow.Signals
{
    public class AddTeamSignal
    {
        public TeamManager.Team Team;
    }
}
