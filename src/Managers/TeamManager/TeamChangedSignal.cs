/*
 * Empty signal type that carries no data and only marks a team change.
 */
using ServerDefinitions;

namespace Game.Managers.TeamManager
{
    public class TeamChangedSignal
    {
        
    }
}
