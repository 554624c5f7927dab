/*
 * Shows or removes a character's hat based on replicated inventory data. Inventory replication
 * equips the hat item through the visuals component and re-applies the last requested alpha.
 * Death, despawn or a negative hat type clear it. SetAlpha records its value so a hat equipped
 * later picks up the same visibility. Subscriptions are made in the constructor and removed in
 * Dispose.
 */
using Game.Classes.EquipSystem;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using ServerDefinitions;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterHatComponent : System.IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly EquipGameObjectVisualsComponent _equipGameObjectVisualsComponent;
        /// <summary>
        /// Starts fully visible and survives hat changes, so a new hat gets the same alpha.
        /// </summary>
        private float _latestVisibilityValue = 1f;

        public CharacterHatComponent(IEntity entity, EquipGameObjectVisualsComponent equipGameObjectVisualsComponent)
        {
            _equipGameObjectVisualsComponent = equipGameObjectVisualsComponent;

            _entity = entity;

            _entity.GetReplicationHandler()
                .InventoryReplicationHandler += OnInventoryReplicated;
            
            _entity.DespawnedHandler += OnDespawned;

            _entity.GetReplicationHandler()
                .DeathHandler += OnDeath;
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.DespawnedHandler -= OnDespawned;
            
            _entity.GetReplicationHandler()
                .InventoryReplicationHandler -= OnInventoryReplicated;

            _entity.GetReplicationHandler()
                .DeathHandler -= OnDeath;
        }

        private void OnDespawned()
        {
            _equipGameObjectVisualsComponent.Clear();
        }

        private void OnDeath()
        {
            _equipGameObjectVisualsComponent.Clear();
        }

        private void OnInventoryReplicated(InventoryComponentRepl obj)
        {
            // An absent value leaves the current hat unchanged.
            if (obj.ActiveHatType != null)
            {
                if (obj.ActiveHatType.Value < 0)
                {
                    _equipGameObjectVisualsComponent.Clear();
                    return;
                }

                _equipGameObjectVisualsComponent.Equip((ItemType) obj.ActiveHatType.Value);
                // A hat swapped in while the character is partly hidden therefore stays partly
                // hidden.
                SetAlpha(_latestVisibilityValue);
            }
        }

        public void SetAlpha(float visibilityValue)
        {
            _latestVisibilityValue = visibilityValue;
            // With no attachment the value is only stored and takes effect on the next equip.
            _equipGameObjectVisualsComponent.Attachment?.SetAlpha(visibilityValue);
        }
    }
}
