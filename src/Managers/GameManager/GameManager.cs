/*
 * Runs the game's state machine. It holds the current GameState and the single live
 * GameStateEntity, swaps both in ChangeState, ticks the live entity every frame and fires
 * GameStateChangedSignal after each swap. Start enters Empty, so it relies on Construct having
 * already supplied the state factory and the signal bus.
 */
using Game.Managers.GameManager.Signals;
using Game.Managers.GameManager.States;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private GameState _currentGameState;

        private GameStateEntity _gameStateEntity;
        private GameStateFactory _gameStateFactory;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(GameStateFactory gameStateFactory, SignalBus signalBus)
        {
            _signalBus = signalBus;
            Application.targetFrameRate = 60;
            _gameStateFactory = gameStateFactory;
        }

        public GameState GetCurrentState()
        {
            return _currentGameState;
        }

        public GameStateEntity GetCurrentStateEntity()
        {
            return _gameStateEntity;
        }

        private void Start()
        {
            ChangeState(GameState.Empty);
        }

        private void Update()
        {
            _gameStateEntity?.Tick();
        }

        internal void ChangeState(GameState gameState)
        {
            // The null check lets the first call through even when the requested state equals the
            // serialized default value; asking again for the current state while an entity is live
            // does nothing.
            if (_currentGameState != gameState || _gameStateEntity == null)
            {
                if (_gameStateEntity != null)
                {
                    // The old entity is disposed and cleared before the new one is built and
                    // started, so the two never run side by side.
                    _gameStateEntity.Dispose();
                    _gameStateEntity = null;
                }

                var previousState = _currentGameState;
                _currentGameState = gameState;

                _gameStateEntity = _gameStateFactory.CreateState(gameState);
                // Start may itself call ChangeState, as LevelLoadingState does. The nested change
                // then finishes first, and this outer call afterwards logs and fires with the
                // nested state as CurrentGameState.
                _gameStateEntity.Start();

                Debug.Log($"Game state changed: {previousState} {_currentGameState}");

                _signalBus.Fire(new GameStateChangedSignal
                {
                    PreviousGameState = previousState,
                    CurrentGameState = _currentGameState
                });
            }
        }
    }
}
