/*
 * Signal class pairing a team Id with the join status that UITeamList applies.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class SetJoinStatusSignal
    {
        public ulong Id;
        public bool Status;
    }
}
