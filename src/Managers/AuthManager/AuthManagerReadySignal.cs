/*
 * Signal payload carrying one boolean flag for auth-manager readiness.
 */
namespace Game.Managers.AuthManager
{
    public class AuthManagerReadySignal
    {
        public bool Flag;
    }
}
