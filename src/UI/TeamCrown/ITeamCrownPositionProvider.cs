/*
 * Supplies the position at which a team crown is placed.
 */
namespace Game.UI.TeamCrown
{
    public interface ITeamCrownPositionProvider
    {
        UnityEngine.Vector3 GetTeamCrownPosition();
    }
}
