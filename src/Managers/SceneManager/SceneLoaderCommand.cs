/*
 * Runs one scene switch as a fixed chain of states: initialized, fade in, unload, load, fade out,
 * finished. Each state object comes from its own Zenject factory once the previous one reports
 * complete, and it is started right away. Only the load state receives the scene name captured at
 * construction. SceneManager ticks the command every frame and polls IsComplete, and completion of
 * each state is checked right after that state's own Tick.
 */
using Game.Managers.SceneManager.States;
using Zenject;

namespace Game.Managers.SceneManager {
    public class SceneLoaderCommand {
        private readonly string _sceneName;

        private readonly CommandStateFadeIn.Factory _stateFadeInFactory;
        private readonly CommandStateUnload.Factory _stateUnloadFactory;
        private readonly CommandStateLoad.Factory _stateLoadFactory;
        private readonly CommandStateFadeOut.Factory _stateFadeOutFactory;

        private EState _state;
        private ISceneLoaderCommandState _stateEntity;

        private enum EState {
            Initialized,
            FadeIn,
            Unload,
            Load,
            FadeOut,
            Finished,
        }
        
        /// <summary>
        /// Zenject factory whose string argument becomes the scene name passed later to the load
        /// state.
        /// </summary>
        public class Factory : PlaceholderFactory<string, SceneLoaderCommand> { }
        
        public SceneLoaderCommand(
            string sceneName,
            CommandStateInitialized.Factory stateInitializedFactory,
            CommandStateFadeIn.Factory stateFadeInFactory,
            CommandStateUnload.Factory stateUnloadFactory,
            CommandStateLoad.Factory stateLoadFactory,
            CommandStateFadeOut.Factory stateFadeOutFactory
        ) {
            _sceneName = sceneName;
            _stateFadeInFactory = stateFadeInFactory;
            _stateUnloadFactory = stateUnloadFactory;
            _stateLoadFactory = stateLoadFactory;
            _stateFadeOutFactory = stateFadeOutFactory;

            _state = EState.Initialized;
            // Begins on a state that completes on the first Tick, so a command can be ticked
            // without Start ever having been called.
            _stateEntity = stateInitializedFactory.Create();
        }
        
        public void Start() {
            _stateEntity.Start();
        }

        public void Tick() {
            // Null only after FadeOut completes, so ticks on a finished command do nothing.
            if ( _stateEntity == null ) return;
            _stateEntity.Tick();
            if ( _stateEntity.IsComplete() ) {
                SetupNextState();
            }
        }

        /// <summary>
        /// Advances one step per call. Example: from Unload it builds the load state for _sceneName
        /// and starts it, so loading begins in the same frame that unloading is seen complete.
        /// </summary>
        private void SetupNextState() {
            switch ( _state ) {
                case EState.Initialized:
                    _state = EState.FadeIn;
                    _stateEntity = _stateFadeInFactory.Create();
                    _stateEntity.Start();
                    break;
                case EState.FadeIn:
                    _state = EState.Unload;
                    _stateEntity = _stateUnloadFactory.Create();
                    _stateEntity.Start();
                    break;
                case EState.Unload:
                    _state = EState.Load;
                    _stateEntity = _stateLoadFactory.Create(_sceneName);
                    _stateEntity.Start();
                    break;
                case EState.Load:
                    _state = EState.FadeOut;
                    _stateEntity = _stateFadeOutFactory.Create();
                    _stateEntity.Start();
                    break;
                case EState.FadeOut:
                    _state = EState.Finished;
                    _stateEntity = null;
                    break;
                case EState.Finished:
                    break;
            }
        }

        public bool IsComplete() {
            return _state == EState.Finished;
        }
    }
}
