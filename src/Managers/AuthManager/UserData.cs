/*
 * Plain data holder for a user's id, name, keys and paying status.
 */
namespace Game.Managers.AuthManager
{
    public class UserData
    {
        public string Id;
        public string Name;
        public string Qkey;
        public string PaystationToken;
        public bool IsPaying;
    }
}
