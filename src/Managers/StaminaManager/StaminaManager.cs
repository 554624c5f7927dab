/*
 * Keeps the player's stamina as a fraction of its maximum, taken from server replication messages,
 * and broadcasts each new value on the signal bus. The listener is registered in the constructor
 * and removed in Dispose.
 */
using Game.Managers.ConnectionManager;
using Zenject;

namespace Game.Managers.StaminaManager
{
    public class StaminaManager : System.IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ConnectionManager.ConnectionManager _connectionManager;

        private float _currentValue;
        public StaminaManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;

            _connectionManager.ListenMessage(ServerDefinitions.MessageType.StaminaComponentRepl, OnStaminaReplicated);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.StaminaComponentRepl,
                OnStaminaReplicated);
        }

        public float GetCurrentValue()
        {
            return _currentValue;
        }
        private void OnStaminaReplicated(ServerDefinitions.NetworkMessage obj)
        {
            var message = (StaminaComponentRepl) obj.Content;

            // Stores current stamina over maximum stamina, so a full bar is 1.
            _currentValue = message.Stamina.Value / message.MaxStamina.Value;

            // Fired on every replication message, even when the ratio has not changed.
            _signalBus.Fire(new StaminaUpdatedSignal
            {
                Value = _currentValue,
            });
        }
    }
}
