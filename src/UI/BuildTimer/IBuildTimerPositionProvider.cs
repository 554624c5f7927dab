/*
 * Supplies the position at which a build timer is placed.
 */
namespace Game.UI.BuildTimer
{
    public interface IBuildTimerPositionProvider
    {
        UnityEngine.Vector3 GetBuildTimerPosition();
    }
}
