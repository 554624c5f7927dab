/*
 * Switches off the entity's light object when the entity dies and switches it back on when the
 * entity is reinitialized. The light is found once, at construction, as the game object of the
 * first LightSource on or under the entity; an entity without one gets no effect.
 */
using System;
using Game.Helpers;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class HideLightOnDeathComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly GameObject _light;

        public HideLightOnDeathComponent(IEntity entity)
        {
            // This overload of GetComponentInChildren skips inactive objects, so a light that is
            // inactive at construction is not found.
            _light = entity.GetTransform().GetComponentInChildren<LightSource>()?.gameObject;

            _entity = entity;
            _entity.GetReplicationHandler().DeathHandler += OnDeath;
            _entity.ReinitializeHandler += OnReset;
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
            _entity.GetReplicationHandler().DeathHandler -= OnDeath;
            _entity.ReinitializeHandler -= OnReset;
        }

        private void OnReset()
        {
            // Reinitialization always turns the light back on, undoing a hide from an earlier
            // death.
            if (_light != null)
            {
                _light.gameObject.SetActive(true);
            }
        }

        private void OnDeath()
        {
            if (_light != null)
            {
                _light.gameObject.SetActive(false);
            }
        }
    }
}
