/*
 * Signal class with no fields, so only its type carries meaning.
 */
namespace Game.UI.Windows.TeamWindow.Signals
{
    public class ClearJoinRequestsSignal
    {
    }
}
