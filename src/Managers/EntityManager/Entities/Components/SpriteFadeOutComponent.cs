/*
 * Fades an entity's sprite out when its replication handler reports death, and restores it when
 * the entity is reinitialized. The constructor subscribes to both events and Dispose removes both
 * subscriptions, so Dispose has to run before the component is dropped.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class SpriteFadeOutComponent : IDisposable, IComponent
  {
    private readonly IEntity _entity;
    private readonly SpriteRenderer _spriteRenderer;

    /// <summary>
    /// Looked up lazily on the first death by casting the entity to BaseEntity.
    /// </summary>
    private EntityManager _entityManager;

    public SpriteFadeOutComponent(IEntity entity)
    {
      _spriteRenderer = entity.GetTransform().GetComponent<SpriteRenderer>();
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
      // Opaque white undoes the zero alpha that an earlier fade left behind.
      _spriteRenderer.color = Color.white;
    }

    private void OnDeath()
    {
      if (_entityManager == null)
      {
        _entityManager = (_entity as BaseEntity).GetEntityManager();
      }

      // Queues removal of this entity with a timeout of 3 while the fade below runs.
      _entityManager.SetRemoveTimeout(_entity.GetId(), 3);

      // Tweens alpha from its current value to 0 over 0.5 seconds, and each step rewrites RGB as
      // white.
      DOTween.To(() => { return _spriteRenderer.color.a; }, value => { _spriteRenderer.color = new Color(1, 1, 1, value); }, 0,
        0.5f);
    }
  }
}
