/*
 * Empty class with no fields, so it carries nothing beyond its type.
 */
namespace Game.Managers.ChildManager
{
    public class ChildCountResetSignal
    {
    }
}
