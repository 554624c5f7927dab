using Google.Protobuf;

namespace ServerDefinitions
{
    public class NetworkMessage
    {
        public MessageType MessageType;
        /// <summary>
        /// Receivers cast this to the type that MessageType names.
        /// </summary>
        public IMessage Content;
    }
}
