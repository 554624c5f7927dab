/*
 * Keeps the latest temperature sent by the server and passes it on to the rest of the game. The
 * constructor subscribes to TemperatureComponentRepl messages on the connection. Each message
 * overwrites the cached value and fires a TemperatureChangedSignal, and Dispose removes the
 * subscription. GetTemperature returns the cached value, which is 0 until the first message
 * arrives.
 */
using System;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.ColdTemperature;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.TemperatureManager
{
    public class TemperatureManager : IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly IEntity                             _entity;
        private readonly SignalBus _signalBus;

        private float _temperature;

        public TemperatureManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(MessageType.TemperatureComponentRepl, OnTemperatureReplicated);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.TemperatureComponentRepl, OnTemperatureReplicated);
        }

        void OnTemperatureReplicated(NetworkMessage obj)
        {
            TemperatureComponentRepl temp = (TemperatureComponentRepl)obj.Content;
            // A message whose Temperature is null is stored as 0; it does not keep the previous
            // value.
            _temperature = temp.Temperature?.Value ?? 0f;
            _signalBus.Fire<TemperatureChangedSignal>(new TemperatureChangedSignal
            {
                Temperature = _temperature
            });
        }

        public float GetTemperature()
        {
            return _temperature;
        }
    }
}
