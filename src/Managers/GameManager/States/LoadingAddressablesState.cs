/*
 * On entry, registers the sprite atlases listed in the installer settings with the AtlasManager.
 * It then polls each frame until the atlases are loaded and the custom server settings are
 * initialized, and moves to Connection.
 */
using System;
using Game.Managers.CustomServerSettingsManager;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class LoadingAddressablesState : GameStateEntity
    {
        private readonly AtlasManager _atlasManager;
        private readonly CustomServerSettingsManager.CustomServerSettingsManager _customServerSettingsManager;
        private readonly GameManager _gameManager;
        private readonly Settings _settings;
        
        public LoadingAddressablesState(
            GameManager gameManager, AtlasManager atlasManager, 
            CustomServerSettingsManager.CustomServerSettingsManager customServerSettingsManager,
            Settings settings) {
            _gameManager = gameManager;
            _atlasManager = atlasManager;
            _customServerSettingsManager = customServerSettingsManager;
            _settings = settings;
        }

        public override void Start()
        {
            // Atlases and Names are parallel arrays read by the same index, and the loop runs over
            // Atlases, so Names needs at least as many entries. Example: Atlases [a, b] with Names
            // [ui, items] adds a under ui and b under items.
            for (var i = 0; i < _settings.Atlases.Length; i++)
            {
                // Names the AtlasManager already holds are skipped, so entering this state again
                // does not add the same atlas twice.
                if (!_atlasManager.ContainsAtlas(_settings.Names[i]))
                {
                    _atlasManager.AddAtlas(_settings.Names[i], _settings.Atlases[i]);
                }
            }
        }

        public override void Tick()
        {
            // Both checks are polled every frame. ChangeState disposes this entity, so the move to
            // Connection happens once.
            if (_atlasManager.IsLoaded() && _customServerSettingsManager.IsInitialized())
            {
                _gameManager.ChangeState(GameState.Connection);
            }
        }

        public override void Dispose()
        {
        }
        
        public class Factory : PlaceholderFactory<LoadingAddressablesState>
        {
        }

        [Serializable]
        public class Settings
        {
            public UnityEngine.U2D.SpriteAtlas[] Atlases;
            public string[] Names;
        }
    }
}
