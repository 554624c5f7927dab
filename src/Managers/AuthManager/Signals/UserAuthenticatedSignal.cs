/*
 * Payload AuthManager fires after sign-in: the Authorized message's Uid and the parsed user data.
 */
namespace Game.Managers.AuthManager.Signals
{
    public class UserAuthenticatedSignal
    {
        public string Token;
        public UserData UserData;
    }
}
