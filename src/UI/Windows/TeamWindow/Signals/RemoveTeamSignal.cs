/*
 * Signal class whose Id names the team that UITeamList removes from its list.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class RemoveTeamSignal
    {
        public ulong Id;
    }
}
