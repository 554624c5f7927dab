/*
 * Empty signal that AuthManager fires when the server reports the user logged out.
 */
namespace Game.Managers.AuthManager.Signals
{
    public class UserLoggedOutSignal
    { }
}
