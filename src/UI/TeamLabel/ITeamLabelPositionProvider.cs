/*
 * Supplies the position at which a team label is placed.
 */
namespace Game.UI.TeamLabel
{
    public interface ITeamLabelPositionProvider
    {
        UnityEngine.Vector3 GetTeamLabelPosition();
    }
}
