/*
 * Loads the new current scene in two phases. Start begins Resources.UnloadUnusedAssets, and only
 * after that finishes does Tick ask SceneManager to unload the old scene and load the new one
 * additively.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.SceneManager.States {
    public class CommandStateLoad : ISceneLoaderCommandState {
        private readonly SceneManager _sceneManager;
        private readonly string _sceneName;

        private AsyncOperation _op;
        private AsyncOperation _cleanup;

        public class Factory : PlaceholderFactory<string, CommandStateLoad> {}

        public CommandStateLoad(string sceneName, SceneManager sceneManager) {
            _sceneName = sceneName;
            _sceneManager = sceneManager;
        }

        public void Tick() {
            // The _op null check makes the load request happen only once, and IsComplete needs
            // both operations done.
            if ( _cleanup is { isDone: true } && _op == null ) {
                _op = _sceneManager.SetCurrentSceneAsync(_sceneName);
            }
        }

        public void Start() {
            _op = null;
            _cleanup = Resources.UnloadUnusedAssets();
        }
        
        public bool IsComplete() {
            if ( _op?.isDone ?? false ) {
                return _cleanup?.isDone ?? false;
            }
            return false;
        }
    }
}
