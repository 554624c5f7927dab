/*
 * Shakes the followed camera whenever the entity's replication handler reports a death. The
 * subscription is made in the constructor and removed in Dispose. The component does no per-frame
 * work, so the death event is its only trigger.
 */
using System;
using Game.Managers.CameraFollowManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class ShakeDeathComponent : IDisposable, IComponent
    {
        private readonly CameraFollowManager.CameraFollowManager _cameraFollowManager;
        private readonly DiContainer _diContainer;
        private readonly IEntity _entity;

        public ShakeDeathComponent(IEntity entity, CameraFollowManager.CameraFollowManager cameraFollowManager)
        {
            _entity = entity;
            _cameraFollowManager = cameraFollowManager;
            _entity.GetReplicationHandler().DeathHandler += OnDeath;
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
        }

        private void OnDeath()
        {
            // Each death event triggers its own shake, so repeated events shake the camera again.
            _cameraFollowManager.Shake();
        }
    }
}
