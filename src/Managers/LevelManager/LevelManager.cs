/*
 * Holds the local player's level, which is 0 until the server's first ReplicateLocalLevel message.
 * Each such message overwrites the level and fires LevelUpdatedSignal with the same value, so
 * listeners and GetCurrentLevel agree.
 */
using System;
using Game.Managers.LevelManager.Signals;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.LevelManager
{
    /// <summary>
    /// Keeps the local player's level as the server replicates it.
    /// </summary>
    public class LevelManager : IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        private int _level;

        public LevelManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(MessageType.ReplicateLocalLevel, OnReplicateLocalLevel);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ReplicateLocalLevel, OnReplicateLocalLevel);
        }

        public int GetCurrentLevel()
        {
            return _level;
        }

        private void OnReplicateLocalLevel(NetworkMessage obj)
        {
            // The content is cast directly, so it must be a ReplicateLocalLevel. The signal fires
            // even when the level is unchanged.
            _level = ((ReplicateLocalLevel)obj.Content).Level;
            _signalBus.Fire(new LevelUpdatedSignal { Level = _level });
        }
    }
}
