/*
 * Shows a server-wide status message as pulsing text. At injection it subscribes to
 * connection-state signals, listens for ServerState network messages and starts hidden. A
 * non-empty message shows the text, and an empty message or a disconnect hides it. Both listeners
 * are removed on destroy.
 */
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    public class UIServerStatusDisplay : MonoBehaviour
    {
        private ConnectionManager _connectionManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(
            SignalBus signalBus,
            ConnectionManager connectionManager
            )
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
            _connectionManager.ListenMessage(MessageType.ServerState,OnServerStateReplicated);
            _text = GetComponent<TextMeshProUGUI>();
            // Starting inactive stops Update until a message arrives, but the signal and message
            // callbacks still fire, which is how Show can reactivate the object.
            Hide();
        }

        private void OnServerStateReplicated(NetworkMessage obj)
        {
            var state = obj.Content as ServerState;

            if (!string.IsNullOrEmpty(state.Message))
            {
                Show(state.Message);
            }
            else if (gameObject.activeSelf)
            {
                Hide();
            }
        }

        private void Show(string message)
        {
            gameObject.SetActive(true);
            _text.text = message;
        }

        private void OnConnectionStateChanged(ConnectionStateChangedSignal signal)
        {
            if (signal.State == ConnectionManager.EState.Disconnected)
            {
                Hide();
            }
        }

        private void Update()
        {
            // adding a little bit of flare to that thing
            _text.alpha = 0.2f + 0.8f* (1+Mathf.Sin(Time.realtimeSinceStartup))/ 2f;
        }

        private void Hide()
        {
            _text.text = "";
            gameObject.SetActive(false);
        }
        
        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
            _connectionManager?.UnlistenMessage(MessageType.ServerState,OnServerStateReplicated);
        }
    }
}
