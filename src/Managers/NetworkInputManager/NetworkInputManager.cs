/*
 * Each tick while connected, reads the movement and look directions and the primary action, and
 * sends them as one InputMsg only when any of them differs from the last values sent. The last
 * sent values live in fields. Losing the connection clears the sent flag, so the first connected
 * tick after it always sends.
 */
using Game.Managers.InputManager;
using ServerDefinitions;
using UnityEngine;
using Zenject;
using EState = Game.Managers.ConnectionManager.ConnectionManager.EState;

namespace Game.Managers.NetworkInputManager
{
    /// <summary>
    /// Polls the local input each tick and sends it to the server as InputMsg whenever it changes.
    /// </summary>
    public class NetworkInputManager : ITickable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly IInputManager _inputManager;
        private bool _isSent;
        private Vector2 _move;
        private Vector2 _look;
        private bool _primaryAction;

        public NetworkInputManager(IInputManager inputManager, ConnectionManager.ConnectionManager connectionManager)
        {
            _inputManager = inputManager;
            _connectionManager = connectionManager;
        }

        public void Tick()
        {
            // Clearing the flag here makes the first connected tick send even if the input matches
            // what was sent before the disconnect.
            if (_connectionManager.GetState() != EState.Connected)
            {
                _isSent = false;
                return;
            }

            var move = _inputManager.GetMovementDirection();
            var look = _inputManager.GetLookDirection();
            var primaryAction = _inputManager.IsActionPressed();
            // Unity's Vector2 equality allows a tiny tolerance, so extremely small changes in
            // direction are not sent.
            if (_isSent && move == _move && look == _look && primaryAction == _primaryAction)
                return;

            _isSent = true;
            _move = move;
            _look = look;
            _primaryAction = primaryAction;
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.InputMsg,
                Content = new InputMsg
                {
                    Move = new Vector2Msg { X = move.x, Y = move.y },
                    Look = new Vector2Msg { X = look.x, Y = look.y },
                    PrimaryAction = primaryAction,
                },
            });
        }
    }
}
