namespace Game.Managers.PingManager
{
    /// <summary>
    /// The last measured round trip, in milliseconds.
    /// </summary>
    public class PingUpdateSignal
    {
        public int Ping;
    }
}
