/*
 * Scales an entity uniformly by its replicated level, between minScale and maxScale times the x
 * scale it had when the component was created. Reset, hooked to reinitialization, returns it to
 * that captured scale.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class ExperienceComponent : IDisposable, IComponent
    {
        private int _levelMax;
        private float Max;
        private float Min;
        private readonly IEntity _entity;
        private readonly float _original;

        public ExperienceComponent(IEntity entity, int levelMax = 50, float minScale = .9f,
            float maxScale = 1.1f)
        {
            _levelMax = levelMax;
            Min = minScale;
            Max = maxScale;
            _entity = entity;
            _entity.GetReplicationHandler().ExperienceReplicationHandler += OnReplicated;
            _entity.ReinitializeHandler += Reset;
            // Captured once from x, so a non-uniform starting scale becomes uniform after the
            // first update or reset.
            _original = _entity.GetTransform().localScale.x;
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
            _entity.GetReplicationHandler().ExperienceReplicationHandler -= OnReplicated;
            _entity.ReinitializeHandler -= Reset;
        }

        private void Reset()
        {
            _entity.GetTransform().localScale = Vector3.one * _original;
        }

        private void OnReplicated(ExperienceComponentRepl obj)
        {
            // Updates without a level leave the scale unchanged.
            if (obj.Level != null)
            {
                // The level becomes a 0–1 fraction of _levelMax and maps linearly onto Min..Max;
                // e.g. level 25 of 50 with the defaults gives t 0.5 and scale 1.0, while any level
                // of 50 or more gives 1.1.
                var t = Mathf.Clamp01((float) obj.Level.Value / (float) _levelMax);
                var scale = Min + t * (Max - Min);
                _entity.GetTransform().localScale = Vector3.one * scale * _original;
            }
        }
    }
}
