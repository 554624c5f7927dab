/*
 * Network connection contract with three states: Disconnected, Connecting and Connected. Callers
 * register listeners for connecting, disconnecting (with a string) and incoming messages. They
 * send raw byte arrays, can force a disconnect with a reason, and can read sent and received byte
 * counts.
 */
using System;
using ServerDefinitions;

namespace Game.Managers.ConnectionManager
{
    public enum eConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public interface IConnection
    {
        void Connect(string url);
        eConnectionState GetStatus();
        void AddConnectListener(Action action);
        void AddDisconnectListener(Action<string> action);
        void AddMessageListener(Action<NetworkMessage> action);
        void SendMessage(byte[] msg);
        void ForceDisconnect(string reason);
        int GetReceivedBytes();
        int GetSendedBytes();
    }
}
