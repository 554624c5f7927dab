/*
 * Mirrors the player's coin balance from server messages and rebroadcasts it as bus signals.
 * Initialize registers handlers for three message types and marks the manager ready. An
 * authorization message clears readiness until a coin update or a logout arrives. A logout zeroes
 * the balance and marks it ready again. Every readiness change fires a ready signal carrying the
 * new flag, and every balance change fires an update signal.
 */
using System;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.CoinsManager
{
    public class CoinsManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;

        private readonly SignalBus _signalBus;
        private int _coins;
        private bool _isReady;

        public CoinsManager(SignalBus signalBus, ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
        }

        public void Dispose()
        {
            // Each removal must pass the same handler that Initialize registered, so the
            // connection manager can match it.
            _connectionManager.UnlistenMessage(MessageType.CoinsUpdated, OnCoinsUpdated);
            _connectionManager.UnlistenMessage(MessageType.LoggedOut, OnLoggedOut);
            _connectionManager.UnlistenMessage(MessageType.Authorized, OnAuthorized);
        }


        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.CoinsUpdated, OnCoinsUpdated);
            _connectionManager.ListenMessage(MessageType.LoggedOut, OnLoggedOut);
            _connectionManager.ListenMessage(MessageType.Authorized, OnAuthorized);

            SetReady(true);
        }

        /// <summary>
        /// Readiness stays false from here until OnCoinsUpdated or OnLoggedOut sets it true again.
        /// </summary>
        private void OnAuthorized(NetworkMessage obj)
        {
            SetReady(false);
        }

        private void SetReady(bool b)
        {
            _isReady = b;
            _signalBus.Fire(new CoinsManagerReadySignal {Flag = _isReady});
        }

        private void OnLoggedOut(NetworkMessage obj)
        {
            _coins = 0;
            // PreviousCoins is left unset here, so listeners see 0 rather than the balance held
            // before logout.
            _signalBus.Fire(new CoinsUpdatedSignal {Coins = _coins});
            SetReady(true);
        }

        private void OnCoinsUpdated(NetworkMessage obj)
        {
            SetReady(true);
            // The cast assumes a CoinsUpdated message always carries CoinsUpdated content.
            var coinsUpdated = (CoinsUpdated) obj.Content;

            // Kept so listeners can compare both values; e.g. a balance of 100 followed by an
            // update to 150 fires Coins 150 and PreviousCoins 100.
            var previousCoins = _coins;

            _coins = coinsUpdated.Coins;

            _signalBus.Fire(new CoinsUpdatedSignal
            {
                Coins = _coins,
                PreviousCoins = previousCoins
            });
        }

        public int GetCoins()
        {
            return _coins;
        }

        public bool IsReady()
        {
            return _isReady;
        }
    }
}
