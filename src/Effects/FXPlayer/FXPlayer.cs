/*
 * Plays particle effects from a fixed prefab list through a CustomPrefabPool and returns finished
 * ones to the pool. The constructor indexes the prefabs by name and subscribes to connection state
 * changes, and Initialize warms the pool with each prefab. Play spawns and starts an FXPlayable
 * and tracks it in _playableList. Tick despawns tracked effects that report they are no longer
 * playing, while a disconnect or Dispose despawns all of them at once.
 */
using System;
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.ConnectionManager;
using UnityEngine;
using Zenject;
using Settings = Game.Managers.SettingsManager.SettingsManager;

namespace Game.Effects.FXPlayer
{
    public class FXPlayer : ITickable, IInitializable, IDisposable
    {
        private readonly CustomPrefabPool<FXPlayable.Settings, FXPlayable> _memoryPool;
        private readonly GameObject[] _prefabList;
        private readonly SignalBus _signalBus;
        private readonly Settings _settingsManager;
        private readonly Dictionary<string, GameObject> _nameToPrefab = new Dictionary<string, GameObject>();

        private readonly List<FXPlayable> _playableList = new List<FXPlayable>();

        public FXPlayer(GameObject[] prefabList, CustomPrefabPool<FXPlayable.Settings, FXPlayable> memoryPool,
            SignalBus signalBus, Settings settingsManager)
        {
            _prefabList = prefabList;
            _memoryPool = memoryPool;
            _signalBus = signalBus;
            _settingsManager = settingsManager;

            // создаем словарик по именам префабов с эффектами
            foreach (var prefab in _prefabList)
            {
                // When prefabs share a name, the last one in the list wins.
                _nameToPrefab[prefab.name] = prefab;
            }

            _signalBus.Subscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }

        public void Dispose()
        {
            foreach (var playable in _playableList)
            {
                Despawn(playable); // чистим все активные позиции от пула
            }

            _playableList.Clear(); // чистим список
            _signalBus.Unsubscribe<ConnectionStateChangedSignal>(OnConnectionStateChanged);
        }

        public void Initialize()
        {
            foreach (var prefab in _prefabList)
            {
                _memoryPool.WarmUp(prefab); // ставим все префабы в пул
            }
        }

        public void Tick()
        {
            foreach (var playable in _playableList)
            {
                // если позиция закончила играть - ретурним ее в пул
                if (!playable.IsPlaying())
                {
                    // Removing from the List invalidates its enumerator, so at most one finished
                    // effect is despawned per frame: three finished effects take three ticks.
                    _playableList.Remove(playable);
                    Despawn(playable);
                    break; // tick перезапустит цикл с оставшимися элементами
                }
            }
        }

        private void OnConnectionStateChanged(ConnectionStateChangedSignal signal)
        {
            if (signal.State == ConnectionManager.EState.Disconnected)
            {
                // A disconnect despawns every tracked effect, finished or not, without waiting for
                // its particles to die.
                foreach (var playable in _playableList)
                {
                    Despawn(playable);
                }

                _playableList.Clear();
            }
        }

        private FXPlayable Spawn(GameObject prefab, FXPlayable.Settings settings)
        {
            return _memoryPool.Spawn(prefab, settings);
        }

        private void Despawn(FXPlayable playable)
        {
            _memoryPool.Despawn(playable);
        }

        public FXPlayable PlayByName(string name, IPositionProvider target, float timeout = -1f)
        {
            // Unknown names return null without spawning anything.
            return _nameToPrefab.ContainsKey(name) ? Play(_nameToPrefab[name], target, timeout) : null;
        }

        /// <summary>
        /// A timeout of zero or less, including the default -1, leaves UseTimeout false, so the
        /// effect runs until its particles run out.
        /// </summary>
        public FXPlayable Play(GameObject prefab, IPositionProvider target, float timeout = -1f, IRotationProvider rotationProvider = null)
        {
            // At quality level 0 no effect is spawned and null is returned, so callers of both
            // play methods must accept null.
            if (_settingsManager.QualityLevel > 0)
            {
                //spawn
                var playable = Spawn(prefab, new FXPlayable.Settings
                {
                    Prefab = prefab,
                    PositionProvider = target,
                    RotationProvider = rotationProvider,
                    Timeout = timeout,
                    UseTimeout = timeout > 0
                });

                _playableList.Add(playable); // add to the list
                playable.Play(); // start playing effect
                return playable;
            }

            return null;
        }

    }
}
