/*
 * Applies replicated appearance data to an entity's visuals. A skin index is resolved through the
 * skin manager, and the primary and secondary colour indices are looked up in the game settings
 * colour table. The subscription to the appearance replication event is made in the constructor
 * and removed in Dispose, so updates are handled as soon as the component is constructed. Each
 * field of the replicated object is nullable and handled on its own, so a message may carry only
 * the parts that changed.
 */
using Game.Classes.EquipSystem;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.SkinManager;
using Game.Systems.GameSettingsSystem;
using System;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class AppearanceComponent : IInitializable, IDisposable, IComponent
    {
        private readonly CharacterEquipmentComponent _characterEquipmentController;
        private readonly IEntity _entity;
        private readonly EquipColorComponent _equipColorComponent;
        private readonly EquipSkinComponent _equipSkinComponent;
        private readonly SkinManager.SkinManager _skinManager;
        private readonly EquipsVisualsComponent _equipsVisualsComponent;
        private readonly GameSettingsSystem _gameSettingsSystem;
        private readonly NameComponent _nameReplicationHandler;

        public AppearanceComponent(IEntity entity, EquipColorComponent equipColorComponent, EquipSkinComponent equipSkinComponent,
            SkinManager.SkinManager skinManager, EquipsVisualsComponent equipsVisualsComponent, CharacterEquipmentComponent characterEquipmentController,
            NameComponent nameReplicationHandler, GameSettingsSystem gameSettingsSystem)
        {
            _equipsVisualsComponent = equipsVisualsComponent;
            _characterEquipmentController = characterEquipmentController;
            _nameReplicationHandler = nameReplicationHandler;
            _gameSettingsSystem = gameSettingsSystem;
            _entity = entity;
            _equipColorComponent = equipColorComponent;
            _equipSkinComponent = equipSkinComponent;
            _skinManager = skinManager;


            _entity.GetReplicationHandler().AppearanceReplicationHandler += OnReplication;
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().AppearanceReplicationHandler -= OnReplication;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// The skin is set on the skin component, then on the visuals template, then equipment is
        /// refreshed, and this happens only when the resolved spine name differs from the current
        /// one. A repeated skin index therefore causes no equipment refresh.
        /// </summary>
        private void OnReplication(AppearanceComponentRepl obj)
        {
            if (obj.SkinIdx != null)
            {
                SkinConfiguration.SkinDef skin = _skinManager.GetDefinitionByIndex(obj.SkinIdx.Value);
                if (_equipSkinComponent.GetSkin() != skin.SpineName)
                {
                    _equipSkinComponent.SetSkin(skin.SpineName);
                    _equipsVisualsComponent.SetTemplateSkin(skin.SpineName);
                    _characterEquipmentController.Refresh();
                }
            }

            if (obj.PrimaryColorIdx != null)
            {
                // The primary colour is also passed to the name component, so the name display is
                // tinted to match the body colour.
                _equipColorComponent.SetPrimaryColor(_gameSettingsSystem.SkinColors[obj.PrimaryColorIdx.Value]);
                _nameReplicationHandler.SetColor(_gameSettingsSystem.SkinColors[obj.PrimaryColorIdx.Value]);
            }

            if (obj.SecondaryColorIdx != null)
            {
                _equipColorComponent.SetSecondaryColor(_gameSettingsSystem.SkinColors[obj.SecondaryColorIdx.Value]);
            }
        }

        private void OnDespawned()
        {

        }
    }
}
