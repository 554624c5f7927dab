/*
 * Registers the game-state machine with Zenject. It sets up a signal bus with the game-state
 * signals, a GameManager component on its own GameObject, the state factory, and one factory per
 * state that only GameStateFactory may receive. It also registers the disconnection handler and
 * the anticheat manager. Settings edited on this asset are bound as instances, so the
 * GameOverState and LoadingAddressablesState constructors can receive them.
 */
using System;
using Game.Managers.AnticheatManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.GameManager.States;
using Game.UI.Windows;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager
{
    [CreateAssetMenu(fileName = "GameManagerInstaller", menuName = "Installers/GameManagerInstaller")]
    public class GameManagerInstaller : ScriptableObjectInstaller<GameManagerInstaller>
    {
        /// <summary>
        /// Both members are bound as instances below, which is how GameOverState and
        /// LoadingAddressablesState get their Settings objects.
        /// </summary>
        public GameStateSettings GameStatesSettings;

        [Serializable]
        public class GameStateSettings
        {
            public GameOverState.Settings GameOverState;
            public LoadingAddressablesState.Settings PreloadAtlasesSettings;
        }
        
        public override void InstallBindings()
        {
            InstallGameManager();
        }

        private void InstallGameManager()
        {
            // The signal bus is installed before the DeclareSignal calls, which register signal
            // types on it.
            SignalBusInstaller.Install(Container);
            Container.DeclareSignal<GameStateChangedSignal>();
            Container.DeclareSignal<RespawnButtonWasPressed>();
            Container.DeclareSignal<ExecuteCommandInGameContext>();
            
            // NonLazy creates the GameManager when the container is built, so its Unity Start runs
            // and enters Empty without anything having to resolve it first.
            Container.Bind<GameManager>()
                .FromNewComponentOnNewGameObject()
                .WithGameObjectName("GameManager")
                .AsSingle()
                .NonLazy();
            
            Container.Bind<GameStateFactory>()
                .AsSingle();

            Container.Bind<GamePauseManager>()
                .AsSingle();

            // WhenInjectedInto makes each state factory available only to GameStateFactory, so
            // states are created through GameManager.ChangeState and not directly by other
            // classes.
            Container.BindFactory<EmptyState, EmptyState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<MenuState, MenuState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<LevelLoadingState, LevelLoadingState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<GameplayState, GameplayState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<GameOverState, GameOverState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<ConnectionState, ConnectionState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<SpectatingState, SpectatingState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<DisconnectedState, DisconnectedState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<TerminateState, TerminateState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            Container.BindFactory<LoadingAddressablesState, LoadingAddressablesState.Factory>()
                .WhenInjectedInto<GameStateFactory>();

            // BindInterfacesAndSelfTo exposes IInitializable and IDisposable. Zenject then calls
            // the handler's Initialize and Dispose, which subscribe and unsubscribe it, and
            // NonLazy creates it at startup.
            Container.BindInterfacesAndSelfTo<DisconnectionHandler>()
                .AsSingle()
                .NonLazy();

            Container.BindInstance(GameStatesSettings.GameOverState);
            Container.BindInstance(GameStatesSettings.PreloadAtlasesSettings);
            
            // Bound the same way, so it is created at startup and the container drives whatever
            // lifecycle interfaces it implements.
            Container.BindInterfacesAndSelfTo<AntiCheatManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
