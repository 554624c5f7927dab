/*
 * Shows the player's coin total as text. Construct subscribes to coin updates and writes the
 * current total at once, and later signals overwrite the text.
 */
using Game.Managers.CoinsManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UICoinDisplay : MonoBehaviour
    {

        /// <summary>
        /// Assigned in the inspector and written on every update.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _text;

        private CoinsManager _coinsManager;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus, CoinsManager coinsManager)
        {
            _signalBus = signalBus;
            _coinsManager = coinsManager;
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
            // Shows the current total right away, without waiting for the first update signal.
            SetCoins(_coinsManager.GetCoins());
        }

        private void OnCoinsUpdated(CoinsUpdatedSignal obj)
        {
            SetCoins(obj.Coins);
        }

        private void SetCoins(int coins)
        {
            _text.text = coins.ToString();
        }

        private void OnDestroy()
        {
            // Null-conditional because OnDestroy can run on an object that was never injected.
            _signalBus?.Unsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }
    }
}
