/*
 * Holds the data for one server entry, with public fields filled by its creator. The Private flag
 * changes what the label and region accessors report, hiding a label suffix and the real region.
 */
namespace Game.Managers.ConnectionManager
{
    public class ServerInfo
    {
        public int    ClientCount;
        public uint   ConnectionsLimit;
        public bool   CustomMode;
        public string GameMode;
        public string Ip;
        public string Label;
        public int    LoadAvg;
        public int    LoadMax;
        public string Map;
        public long   Ping;
        public long   PingPort;
        public ushort Port;
        public bool   Private;
        public string Region;
        public string SslHost;
        public ushort SslPingPort;
        public ushort SslPort;
        public int    TopPlayerLevel;
        public string TopPlayerName;
        public int    TopPlayerScore;

        public string GetLabel()
        {
            // Private labels lose their last nine characters; a 12-character label, for example,
            // returns its first 3. A label shorter than nine characters makes Substring throw, and
            // a null label throws as well.
            if (Private)
                return Label.Substring(0, Label.Length - 9);

            return Label;
        }

        public string GetRegion()
        {
            // Private servers report the literal "private" instead of their Region field.
            if (!Private)
                return Region;
            return "private";
        }
    }
}
