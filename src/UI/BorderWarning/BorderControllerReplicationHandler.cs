/*
 * Turns server replication of the border controller into showing or hiding the border warning, and
 * hides the warning whenever the game leaves the Gameplay state. The constructor subscribes to
 * both the network message and the state signal, so the handler listens as soon as the container
 * builds it. Dispose removes both handlers.
 */
using System;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.BorderWarning
{
    public class BorderControllerReplicationHandler : IDisposable
    {
        private readonly BorderWarning _borderWarning;
        private readonly ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;

        public BorderControllerReplicationHandler(BorderWarning borderWarning, ConnectionManager connectionManager, SignalBus signalBus)
        {
            _borderWarning = borderWarning;
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.BorderControllerComponentRepl, OnBorderControllerReplicated);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.BorderControllerComponentRepl, OnBorderControllerReplicated);
            _signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Only leaving Gameplay hides the warning; entering Gameplay does not show it until
            // the next replication arrives.
            if (signal.CurrentGameState != GameState.Gameplay)
            {
                _borderWarning.Toggle(false);
            }
        }

        private void OnBorderControllerReplicated(ServerDefinitions.NetworkMessage message)
        {
            BorderControllerComponentRepl repl = (BorderControllerComponentRepl)message.Content;
            // A null IsInBorders leaves the warning as it is; false shows it and true hides it.
            if (repl.IsInBorders != null)
            {
                _borderWarning.Toggle(!repl.IsInBorders.Value);
            }
        }
    }
}
