/*
 * Signal with no payload, fired after the current team's member set may have changed.
 */
namespace Game.Managers.TeamManager
{
    public class TeamMembersChangedSignal
    {
    }
}
