/*
 * Tracks which build-zone tags the server last replicated and answers whether one zone, or every
 * zone in a set, is among them. Construct subscribes to the replication message and Dispose
 * removes that subscription. Each message replaces the tag array and fires BuildZoneChangedSignal
 * so listeners can re-query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using ModestTree;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    public class BuildZoneSensor : IDisposable
    {
        /// <summary>
        /// Starts empty, so single-tag queries made before the first replication return false
        /// instead of failing.
        /// </summary>
        private ServerDefinitions.Tag[] _tags = new Tag[0];
        private ConnectionManager.ConnectionManager _connectionManager;
        private SignalBus _signalBus;

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.BuildZoneSensorComponentRepl, OnSensorStateReplicated);
        }

        [Inject]
        public void Construct(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.BuildZoneSensorComponentRepl, OnSensorStateReplicated);
        }

        private void OnSensorStateReplicated(NetworkMessage obj)
        {
            var content = obj.Content as BuildZoneSensorComponentRepl;
            // Replaces the set rather than merging into it, so a tag missing from the new message
            // stops being available.
            _tags = content.Tags.Select(x => (Tag) x).ToArray();
            _signalBus.Fire<BuildZoneChangedSignal>();
        }

        public bool IsZoneAviable(Tag zone)
        {
            return _tags.IndexOf(zone) > -1;
        }

        public bool IsZoneAviable(IEnumerable<ServerDefinitions.Tag> zone)
        {
            // An empty sequence returns true, because All has no element that can fail.
            return zone.All(x => _tags.IndexOf(x) > -1);
        }
    }
}
