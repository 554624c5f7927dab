/*
 * Maps each GameState value to a fresh state object by calling the injected Zenject factory for
 * that member, so GameManager.ChangeState can build whichever state it is asked for. Every call
 * creates a new instance. Constructor work, such as the signal and message subscriptions in
 * GameOverState and GameplayState, therefore runs again on each switch into that state.
 */
using Game.Managers.GameManager.States;
using ModestTree;

namespace Game.Managers.GameManager
{
    public class GameStateFactory
    {
        private readonly EmptyState.Factory _emptyFactory;
        private readonly MenuState.Factory _menuFactory;
        private readonly GameplayState.Factory _gameplayFactory;
        private readonly GameOverState.Factory _gameOverFactory;
        private readonly LevelLoadingState.Factory _levelLoadingStateFactory;
        private readonly ConnectionState.Factory _connectionFactory;
        private readonly SpectatingState.Factory _spectatingFactory;
        private readonly DisconnectedState.Factory _disconnectFactory;
        private readonly TerminateState.Factory _terminateFactory;
        private readonly LoadingAddressablesState.Factory _loadingAddressablesStateFactory;

        /// <summary>
        /// The parameter order differs from the field order, but each argument goes into its
        /// matching field. Zenject resolves constructor arguments by type, so the order does not
        /// affect injection.
        /// </summary>
        public GameStateFactory(EmptyState.Factory emptyFactory, MenuState.Factory menuFactory, 
            GameplayState.Factory gameplayFactory, GameOverState.Factory gameOverFactory,
            LevelLoadingState.Factory levelLoadingStateFactory, SpectatingState.Factory spectatingFactory,
            ConnectionState.Factory connectionFactory, DisconnectedState.Factory disconnectFactory,
            TerminateState.Factory terminateFactory, LoadingAddressablesState.Factory loadingAddressablesStateFactory)
        {
            _emptyFactory = emptyFactory;
            _menuFactory = menuFactory;
            _gameplayFactory = gameplayFactory;
            _gameOverFactory = gameOverFactory;
            _levelLoadingStateFactory = levelLoadingStateFactory;
            _spectatingFactory = spectatingFactory;
            _connectionFactory = connectionFactory;
            _disconnectFactory = disconnectFactory;
            _terminateFactory = terminateFactory;
            _loadingAddressablesStateFactory = loadingAddressablesStateFactory;
        }

        /// <summary>
        /// GameManager, the caller shown, owns the returned entity: it starts it, ticks it every
        /// frame and disposes it on the next change.
        /// </summary>
        internal GameStateEntity CreateState(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.Empty:
                    return _emptyFactory.Create();
                case GameState.Menu:
                    return _menuFactory.Create();
                case GameState.LevelLoading:
                    return _levelLoadingStateFactory.Create();
                case GameState.Gameplay:
                    return _gameplayFactory.Create();
                case GameState.GameOver:
                    return _gameOverFactory.Create();
                case GameState.Spectating:
                    return _spectatingFactory.Create();
                case GameState.Connection:
                    return _connectionFactory.Create();
                case GameState.Disconnected:
                    return _disconnectFactory.Create();
                case GameState.Terminate:
                    return _terminateFactory.Create();
                case GameState.LoadingAddressables:
                    return _loadingAddressablesStateFactory.Create();
                // An enum value with no case here throws. A new state needs a case here, a factory
                // field and parameter, and a BindFactory line in GameManagerInstaller.
                default:
                    throw Assert.CreateException("Code should not be reached");
            }
        }
    }
}
