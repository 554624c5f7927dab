/*
 * Debug overlay that shows network throughput. Whenever the timer ticks, Update reads the byte
 * totals from ConnectionManager and keeps the difference since the last tick. OnGUI draws these
 * values in kilobytes.
 */
using Game.Helpers;
using Game.Managers.ConnectionManager;
using UnityEngine;
using Zenject;

namespace Game.UI.NetworkMonitor
{
    public class UINetworkMonitor : MonoBehaviour
    {
        private readonly Timer _timer = new Timer(1f, -1);

        private ConnectionManager _connectionManager;
        private int _received;
        private int _receiveSpeed;
        private int _sended;
        private int _sendSpeed;

        [Inject]
        public void Construct(ConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
        }

        public void Update()
        {
            if (_timer.Tick(-1))
            {
                int currentSended = _connectionManager.GetSendedBytes();
                // Speed is the bytes counted since the previous tick. For example, totals of 10240
                // and then 15360 give 5120, which is drawn as 5.
                _sendSpeed = currentSended - _sended;
                _sended = currentSended;
                
                int currentReceived = _connectionManager.GetReceivedBytes();
                _receiveSpeed = currentReceived - _received;
                _received = currentReceived;
            }
        }

        public void OnGUI()
        {
            // Dividing by 1024 as a float gives fractional kilobytes. The + value is received and
            // the - value is sent.
            string output = $"+{(float) _receiveSpeed/1024} -{(float) _sendSpeed/1024} (total: +{(float) _received/1024} -{(float) _sended/1024}";
            GUI.Label(new Rect(0, 0, 400, 100), output);
        }
    }
}
