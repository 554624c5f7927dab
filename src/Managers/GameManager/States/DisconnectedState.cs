/*
 * Shows the disconnected scene, waits three seconds on the AsyncManager's coroutine runner, and
 * then restarts the flow by changing to Empty.
 */
using System.Collections;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class DisconnectedState : GameStateEntity
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly GameManager _gameManager;
        private readonly SceneManager.SceneManager _sceneManager;

        public DisconnectedState(AsyncManager.AsyncManager asyncManager, 
            SceneManager.SceneManager sceneManager, GameManager gameManager) {
            _asyncManager = asyncManager;
            _sceneManager = sceneManager;
            _gameManager = gameManager;
        }
        
        public override void Start() {
            // Unity does not start a coroutine on an inactive GameObject. When the AsyncManager is
            // inactive, this skips both the coroutine and the scene switch, and the game stays in
            // this state.
            if(_asyncManager.gameObject.activeInHierarchy) {
                _asyncManager.StartCoroutine(DisconnectCoroutine());
                _sceneManager.SwitchScene("disconnected");
            }
        }

        /// <summary>
        /// The coroutine is not tied to this entity's lifetime, because Dispose leaves it running.
        /// The change to Empty therefore happens three seconds after Start, even if another state
        /// was entered in the meantime.
        /// </summary>
        public IEnumerator DisconnectCoroutine()
        {
            yield return new WaitForSeconds(3);
            
            _gameManager.ChangeState(GameState.Empty);
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
        }

        public class Factory : PlaceholderFactory<DisconnectedState>
        {
        }
    }
}
