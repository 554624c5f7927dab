/*
 * Shows the latest ping as text such as "42 ms" and clears it on disconnect. Two signal
 * subscriptions drive it; they are made at injection and removed on destroy.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.PingManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    public class UIPingDisplay : MonoBehaviour
    {
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<PingUpdateSignal>(OnPingUpdate);
            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnConnectionStateChanged(ConnectionStateChangedSignal signal)
        {
            if (signal.State == ConnectionManager.EState.Disconnected)
            {
                // The display stays blank until the next ping signal arrives.
                _text.text = "";
            }
        }

        private void OnPingUpdate(PingUpdateSignal obj)
        {
            _text.text = $"{obj.Ping} ms";
        }

        private void OnDestroy()
        {
            // The null-conditional covers destruction before injection ran, and TryUnsubscribe
            // tolerates a subscription that is already gone.
            _signalBus?.TryUnsubscribe<PingUpdateSignal>(OnPingUpdate);
            _signalBus?.TryUnsubscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }
    }
}
