/*
 * Tracks the server's current interaction target and turns interact presses into network requests.
 * Initialize subscribes to target replies and game state changes, and Dispose removes both. Each
 * reply hides the prompt and shows it again for a known target entity. Tick sends an InputInteract
 * message when the interact key is pressed and a target has been received, and leaving gameplay
 * hides the prompt.
 */
using System;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.UI.InteractionLabel;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.InteractManager
{
    public class InteractManager : IInitializable, IDisposable, ITickable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly EntityManager.EntityManager _entityManager;
        private readonly IInputManager _inputManager;
        private readonly InteractLabel _interactLabel;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// This binding is optional; every use is null-conditional, so the manager works when no
        /// InteractButton is bound.
        /// </summary>
        private readonly InteractButton _interactButton;
        
        /// <summary>
        /// ulong.MaxValue marks that no target has been received; any other value is an entity id
        /// taken from a reply.
        /// </summary>
        private ulong _currentTarget = ulong.MaxValue;
        
        public InteractManager(IInputManager inputManager, ConnectionManager.ConnectionManager connectionManager,
            EntityManager.EntityManager entityManager, InteractLabel interactLabel, SignalBus signalBus,
            [InjectOptional] InteractButton interactButton)
        {
            _inputManager = inputManager;
            _connectionManager = connectionManager;
            _entityManager = entityManager;
            _interactLabel = interactLabel;
            _signalBus = signalBus;
            _interactButton = interactButton;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.InteractSearchComponentRepl, OnInteractTargetRepl);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }


        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.InteractSearchComponentRepl, OnInteractTargetRepl);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Tick()
        {
            if (_inputManager.IsInteractButtonWasPressed() && _currentTarget < ulong.MaxValue)
            {
                // The request carries no target id; only the press itself is sent.
                _connectionManager.SendMessage(new NetworkMessage
                {
                    MessageType = MessageType.InputInteract,
                    Content = new InputInteract()
                });
            }
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if(signal.CurrentGameState != GameState.Gameplay)
            {
                _interactLabel.Hide();
                _interactButton?.Hide();
            }
        }

        private void OnInteractTargetRepl(NetworkMessage obj)
        {
            _interactLabel.Hide();
            _interactButton?.Hide();
            // A reply without a target leaves _currentTarget as it was, while the label and button
            // stay hidden.
            var target = ((InteractSearchComponentRepl)obj.Content).CurrentTarget;
            var interactLabel = ((InteractSearchComponentRepl)obj.Content).CurrentInteractLabel;
            if (target != null)
            {
                _currentTarget = target.Value;
                IEntity entity = _entityManager.GetById(_currentTarget);

                // The label is shown only if the entity is known locally; otherwise the id is
                // stored but nothing is shown.
                if (entity != null)
                {
                    _interactLabel.Show(entity);
                    _interactButton?.Show();
                }
            }

            if(interactLabel != null)
            {
                // The label value is cast straight to InteractLabelType, so the values the server
                // sends must match that enum.
                var type = (InteractLabelType)interactLabel.Value;
                _interactLabel.SetMessage(type);
                _interactButton?.SetIcon(type);
            }
        }
    }
}
