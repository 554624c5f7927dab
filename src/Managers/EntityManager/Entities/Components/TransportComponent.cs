/*
 * Animates a vehicle from replicated data: steering turns the front wheels, gas sets the exhaust
 * emission, and a position change marks the vehicle as moving for a short time. Tick counts that
 * moving time down. LateTick uses gas and moving time to run or freeze the Spine wheel animations,
 * so _gas and _isMovingCooldown form the state these methods share. Dispose removes the three
 * subscriptions made in the constructor.
 */
using System;
using System.Linq;
using Game.Managers.EntityManager.Entities.Classes;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class TransportComponent : IDisposable, ITickable, ILateTickable, IComponent
  {
    private readonly IEntity _entity;
    private readonly Transform _frontLeftWheel;
    private readonly Transform _frontRightWheel;
    private readonly SkeletonAnimation[] _spineAnimations;
    private readonly ParticleSystem _tubeAdditionalParticleSystem;
    private readonly ParticleSystem _tubeParticleSystem;
    private float _gas;
    /// <summary>
    /// Seconds of "moving" left. Each real position change refills it to _moveCooldown, and Tick
    /// drains it.
    /// </summary>
    private float _isMovingCooldown;
    /// <summary>
    /// Starts at the origin, so the first replicated position away from it counts as movement.
    /// </summary>
    private Vector2 _latestPosition;
    private readonly float _moveCooldown = 0.5f;

    public TransportComponent(IEntity entity, Transform frontLeftWheel, Transform frontRightWheel,
      Transform rearLeftWheel, Transform rearRightWheel, ParticleSystem tubeParticleSystem,
      ParticleSystem tubeAdditionalParticleSystem)
    {
      _entity = entity;
      _entity.ReinitializeHandler += OnReinitialized;
      _frontLeftWheel = frontLeftWheel;
      _frontRightWheel = frontRightWheel;
      _tubeParticleSystem = tubeParticleSystem;
      _tubeAdditionalParticleSystem = tubeAdditionalParticleSystem;
      _entity.GetReplicationHandler().TransportReplicationHandler += OnTransportReplicated;
      _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicationHandler;

      // Any wheel may be null. Null wheels and wheels without a SkeletonAnimation are filtered
      // out, so the array can be empty. The rear wheels are used only here.
      _spineAnimations = new[]
        {
          _frontLeftWheel?.GetComponentInChildren<SkeletonAnimation>(),
          _frontRightWheel?.GetComponentInChildren<SkeletonAnimation>(), rearLeftWheel?.GetComponentInChildren<SkeletonAnimation>(),
          rearRightWheel?.GetComponentInChildren<SkeletonAnimation>()
        }
        .Where(x => x != null)
        .ToArray();
    }

    public bool IsTickable()
    {
      return true;
    }

    public bool IsLateTickable()
    {
      return false;
    }

    public void Initialize()
    {
    }

    public void Dispose()
    {
      _entity.ReinitializeHandler -= OnReinitialized;
      _entity.GetReplicationHandler().TransportReplicationHandler -= OnTransportReplicated;
      _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicationHandler;
    }

    public void LateTick()
    {
      foreach (var spineAnimation in _spineAnimations)
      {
        // The wheels spin at half speed while there is any gas or the vehicle moved within the
        // last half second, and stop otherwise. Example: gas 0 and cooldown 0.3 give 0.5.
        spineAnimation.timeScale = Mathf.Abs(_gas) + _isMovingCooldown > 0 ? 0.5f : 0;
      }
    }

    public void Tick()
    {
      if (_isMovingCooldown > 0)
      {
        // Can end slightly below zero, which is harmless because IsMoving and LateTick only test
        // for greater than zero.
        _isMovingCooldown -= Time.deltaTime;
      }
    }

    public bool IsMoving()
    {
      return _isMovingCooldown > 0f;
    }

    private void OnReinitialized()
    {
      if (_tubeParticleSystem != null)
      {
        // Only the main exhaust system is cleared here.
        _tubeParticleSystem.Clear();
      }
    }

    private void OnTransportReplicated(TransportComponentRepl obj)
    {
      if (obj.Steering != null)
      {
        if (_frontLeftWheel != null)
        {
          // Steering is scaled by 20 degrees and negated, so steering 0.5 gives a local Z rotation
          // of -10 degrees.
          _frontLeftWheel.localRotation = Quaternion.Euler(0, 0, -obj.Steering.Value * 20);
        }

        if (_frontRightWheel != null)
        {
          _frontRightWheel.localRotation = Quaternion.Euler(0, 0, -obj.Steering.Value * 20);
        }
      }

      if (obj.Gas != null)
      {
        // A missing field leaves the previous steering or gas value in place.
        _gas = obj.Gas.Value;

        if (_tubeParticleSystem != null)
        {
          var emission = _tubeParticleSystem.emission;
          // The rate is |gas| times 12, rounded. Gas -0.75 gives 9 particles per second, so
          // reversing emits the same as driving forward.
          emission.rateOverTime = Mathf.RoundToInt(Mathf.Abs(_gas) * 12);
        }

        if (_tubeAdditionalParticleSystem != null)
        {
          var emission = _tubeAdditionalParticleSystem.emission;
          emission.rateOverTime = Mathf.RoundToInt(Mathf.Abs(_gas) * 12);
        }
      }
    }

    private void OnTransformReplicationHandler(TransformComponentRepl obj)
    {
      var nextPosition =
        obj.Position.Count == 2 ? new Vector2(obj.Position[0], obj.Position[1]) : _latestPosition;

      // A squared distance above 0.01 means a step longer than 0.1 units. Smaller jitter is
      // ignored and not stored either, so slow drift builds up until it passes the threshold.
      if ((nextPosition - _latestPosition).sqrMagnitude > 0.01f)
      {
        _isMovingCooldown = _moveCooldown;
        _latestPosition = nextPosition;
      }
    }
  }
}
