using System;
using Game.Managers.ConnectionManager;
using Zenject;

namespace Game.Managers.GameManager
{
    /// <summary>
    /// Moves the game into the Disconnected state whenever the connection reports Disconnected,
    /// unless it is in Terminate, the final state; other connection states are ignored.
    /// </summary>
    public class DisconnectionHandler : IDisposable, IInitializable
    {
        private readonly GameManager _gameManager;
        private readonly SignalBus _signalBus;

        public DisconnectionHandler(SignalBus signalBus, GameManager gameManager)
        {
            _signalBus = signalBus;
            _gameManager = gameManager;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }

        private void OnConnectionStateChanged(ConnectionStateChangedSignal signal)
        {
            if (signal.State == ConnectionManager.ConnectionManager.EState.Disconnected && _gameManager.GetCurrentState() != GameState.Terminate)
            {
                _gameManager.ChangeState(GameState.Disconnected);
            }
        }
    }
}
