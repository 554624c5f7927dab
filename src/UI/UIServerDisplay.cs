/*
 * Shows the label of the server the client is connected to. Construct takes the text component,
 * listens for ClientConnected messages and writes the current label, or empty text when there is
 * no server yet. Each connection message rewrites the label, and OnDestroy stops listening.
 */
using Game.Managers.ConnectionManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIServerDisplay : MonoBehaviour
    {
        private ConnectionManager _connectionManager;
        private TextMeshProUGUI _text;

        public void OnDestroy()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.ClientConnected, OnConnected);
        }

        [Inject]
        public void Construct(ConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _text = GetComponent<TextMeshProUGUI>();
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.ClientConnected, OnConnected);
            // With no current server yet, the ?. and ?? give an empty label instead of throwing.
            _text.text = _connectionManager.GetCurrentServer()?.Label ?? "";
        }

        private void OnConnected(ServerDefinitions.NetworkMessage obj)
        {
            // Unlike Construct, this assumes a current server exists once a connection message
            // arrives.
            _text.text = _connectionManager.GetCurrentServer().Label;
        }
    }
}
