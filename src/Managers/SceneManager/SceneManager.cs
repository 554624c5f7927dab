/*
 * Manages scenes around a persistent kernel scene: one current scene is loaded additively next to
 * it, and named sub-scenes are stacked additively in reusable slots. SwitchScene queues
 * SceneLoaderCommands, and Tick runs them one at a time, while the load state calls back into
 * SetCurrentSceneAsync to swap the current scene. When sceneLoaded reports a sub-scene, its root
 * objects and a collider from Resources are pushed back along z according to its slot. Dispose
 * unloads the sub-scenes, the current scene and the kernel.
 */
using System.Collections.Generic;
using Game.Managers.SceneManager.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Game.Managers.SceneManager {
    public class SceneManager : ITickable, IInitializable, System.IDisposable {
        private readonly string _kernelScene;
        private readonly SceneLoaderCommand.Factory _sceneLoaderCommandFactory;
        private readonly Queue<SceneLoaderCommand> _cmdQueue = new Queue<SceneLoaderCommand>();

        private string _currentScene;
        /// <summary>
        /// Slot list of sub-scene names. Removed entries become null rather than shrinking the
        /// list, so the remaining scenes keep their index and z offset.
        /// </summary>
        private readonly List<string> _currentSubSceneList = new List<string>();
        private bool _isInitialized;

        public SceneManager(
            string kernelScene,
            SceneLoaderCommand.Factory sceneLoaderCommandFactory
        ) {
            _kernelScene = kernelScene;
            // Holds the scene that is active at construction until Initialize clears it, and
            // IsNeedToInitialize reads it in the meantime.
            _currentScene = UnitySceneManager.GetActiveScene().name;
            _sceneLoaderCommandFactory = sceneLoaderCommandFactory;
            if ( IsNeedToInitialize() ) {
                UnitySceneManager.sceneLoaded += OnSceneLoaded;
            }

            _isInitialized = false;
        }

        public void Dispose() {
            UnitySceneManager.sceneLoaded -= OnSceneLoaded;
            foreach ( string subSceneName in _currentSubSceneList ) {
                if ( subSceneName == null ) continue;
                UnitySceneManager.UnloadSceneAsync(subSceneName);
            }

            if ( _currentScene != null ) {
                UnitySceneManager.UnloadSceneAsync(_currentScene);
            }

            UnitySceneManager.UnloadSceneAsync(_kernelScene);
        }

        public void Initialize() {
            // When setup is needed, a non-kernel start scene is replaced by loading the kernel in
            // Single mode. Otherwise the kernel is added on top and IsInitialized stays false.
            // Either way _currentScene becomes null, so the first SetCurrentScene unloads nothing.
            if ( IsNeedToInitialize() ) {
                if ( _currentScene != _kernelScene ) {
                    UnitySceneManager.LoadScene(_kernelScene, LoadSceneMode.Single);
                    _currentScene = null;
                } else {
                    _currentScene = null;
                }

                _isInitialized = true;
            } else {
                UnitySceneManager.LoadScene(_kernelScene, LoadSceneMode.Additive);
                _currentScene = null;
            }
        }

        /// <summary>
        /// Only the head command runs. Example: with A and B queued, A is ticked each frame until
        /// complete; the next Tick dequeues A and starts B, whose first Tick comes a frame later.
        /// </summary>
        public void Tick() {
            if ( _cmdQueue.Count <= 0 ) return;
            if ( _cmdQueue.Peek().IsComplete() ) {
                _cmdQueue.Dequeue();
                if ( _cmdQueue.Count > 0 ) {
                    _cmdQueue.Peek().Start();
                }
            } else {
                _cmdQueue.Peek().Tick();
            }
        }

        public int GetSubSceneIndex(string sceneName) {
            return _currentSubSceneList.IndexOf(sceneName);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
            // Only scenes in the sub-scene list are offset: slot 0 moves 100 units along -z, slot
            // 1 moves 200, and so on.
            int index = _currentSubSceneList.IndexOf(scene.name);
            if ( index > -1 ) {
                var roots = scene.GetRootGameObjects();
                foreach ( GameObject gameObject in roots ) {
                    gameObject.transform.position += ( Vector3.back * ( index + 1 ) * 100f );
                }

                // New objects are created in the active scene, so the sub-scene is made active
                // just long enough to instantiate its collider there.
                Scene old = UnitySceneManager.GetActiveScene();
                UnitySceneManager.SetActiveScene(scene);
                GameObject colliderPrefab = Resources.Load("SubSceneCollider") as GameObject;
                var transform = Object.Instantiate(colliderPrefab).transform;
                transform.position += ( Vector3.back * ( index + 1 ) * 100f );
                UnitySceneManager.SetActiveScene(old);
            }
        }

        public void SwitchScene(string sceneName) {
            _cmdQueue.Enqueue(_sceneLoaderCommandFactory.Create(sceneName));
        }

        internal void SetCurrentScene(string sceneName) {
            // The old scene is unloaded only if Unity still reports it as loaded, and the new name
            // is recorded before loading starts.
            if ( _currentScene != null ) {
                if ( UnitySceneManager.GetSceneByName(_currentScene).isLoaded ) {
                    UnitySceneManager.UnloadSceneAsync(_currentScene);
                }

                _currentScene = null;
            }

            _currentScene = sceneName;
            UnitySceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Returns the load operation so CommandStateLoad can poll it for completion.
        /// </summary>
        internal AsyncOperation SetCurrentSceneAsync(string sceneName) {
            if ( _currentScene != null ) {
                if ( UnitySceneManager.GetSceneByName(_currentScene).isLoaded ) {
                    UnitySceneManager.UnloadSceneAsync(_currentScene);
                }

                _currentScene = null;
            }

            _currentScene = sceneName;
            return UnitySceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        public void AddSubScene(string sceneName) {
            if ( _currentSubSceneList.Contains(sceneName) ) {
                throw new System.Exception("Scene has been added twice: " + sceneName);
            }

            // LoadScene completes on a later frame, so the slot written below is already in place
            // when OnSceneLoaded looks it up.
            UnitySceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            // Reuses the first freed slot. Example: with [A, null, C], adding D gives [A, D, C],
            // and D takes slot 1's offset.
            int freeIndex = _currentSubSceneList.IndexOf(null);
            if ( freeIndex > -1 ) {
                _currentSubSceneList[freeIndex] = sceneName;
            } else {
                _currentSubSceneList.Add(sceneName);
            }
        }

        public void RemoveSubScene(string sceneName) {
            if ( !_currentSubSceneList.Contains(sceneName) ) {
                throw new System.Exception("Scene has been removed, but doesn't loaded: " + sceneName);
            }

            UnitySceneManager.UnloadSceneAsync(sceneName);
            // Frees the slot instead of removing it, so the other sub-scenes keep their indices.
            _currentSubSceneList[_currentSubSceneList.IndexOf(sceneName)] = null;
        }

        public bool IsReady() {
            // True once every queued switch has finished and been dequeued.
            return _cmdQueue.Count == 0;
        }

        public bool IsInitialized() {
            return _isInitialized;
        }

        public bool IsNeedToInitialize() {
            var scene = UnitySceneManager.GetActiveScene();
            // False when the current scene name starts with "InitTest" or the active scene's path
            // contains "Zenject". A null current scene counts as not matching.
            return !( _currentScene ?.StartsWith("InitTest") ?? false ) && !scene.path.Contains("Zenject");
        }
    }
}
