/*
 * Plays the equipped item's attack sound when the entity's replication handler reports an attack.
 * The sound comes from the current equip asset held by CharacterEquipmentComponent, so it follows
 * whatever the last inventory replication equipped. Initialize subscribes and Dispose
 * unsubscribes.
 */
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterAudioComponent : IInitializable, System.IDisposable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly IEntity _entity;
        private readonly CharacterEquipmentComponent _equipmentController;

        public CharacterAudioComponent(IEntity entity, AudioManager.AudioManager audioManager,
            CharacterEquipmentComponent equipmentController)
        {
            _entity = entity;
            _audioManager = audioManager;
            _equipmentController = equipmentController;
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
            _entity.GetReplicationHandler()
                .AttackHandler -= OnAttack;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler()
                .AttackHandler += OnAttack;
        }

        private void OnAttack(float arg1, float arg2, uint arg3)
        {
            // Null until the equipment component has handled an inventory replication with an
            // active item; no sound plays then.
            Game.Classes.EquipSystem.EquipAsset equipAsset = _equipmentController.GetCurrentEquipAsset();
            if (equipAsset != null && equipAsset.Audio != null)
            {
                // Pitch is randomised within plus or minus PitchSpread around 1; e.g. a spread of
                // 0.1 gives a pitch between 0.9 and 1.1.
                _audioManager.PlayNotImportant(equipAsset.Audio, AudioManager.AudioManager.EPlayMode.Single, -1f,
                    _entity.GetTransform().position, Random.Range(1f - equipAsset.PitchSpread, 1f + equipAsset.PitchSpread));
            }
        }
    }
}
