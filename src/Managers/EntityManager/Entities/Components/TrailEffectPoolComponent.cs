/*
 * Clears an entity's trail renderers and particle trails whenever the entity is reinitialized, so
 * a reused entity does not draw old trail segments or particles from its previous life. Neither
 * array is null-checked before the foreach loops, so both must be non-null.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class TrailEffectPoolComponent : IDisposable, IComponent
  {
    private readonly IEntity _entity;
    private readonly ParticleSystem[] _particleTrails;
    private readonly TrailRenderer[] _trails;

    private EntityManager _entityManager;

    public TrailEffectPoolComponent(IEntity entity, TrailRenderer[] trails, ParticleSystem[] particleTrails)
    {
      _entity = entity;
      _trails = trails;
      _particleTrails = particleTrails;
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
      _entity.ReinitializeHandler -= OnReset;
    }

    private void OnReset()
    {
      foreach (var trail in _trails)
      {
        // TrailRenderer.Clear removes all the points already laid down.
        trail.Clear();
      }

      foreach (var particleTrail in _particleTrails)
      {
        particleTrail.Clear(); 
      }
    }
  }
}
