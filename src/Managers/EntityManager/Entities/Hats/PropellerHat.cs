/*
 * Spins a propeller hat's arrow and pushes it toward the nearest trap. The hat installer passes
 * its tuning fields to the component by id. The component's Tick applies a constant spin plus a
 * steering force that grows as the nearest trap gets closer. When a timer built with 0.5 fires,
 * Tick scans all entities for traps to refresh the target, and between scans the stored target is
 * reused. LateTick counter-rotates the arrow by any change in the hat's own rotation, so turning
 * the wearer does not drag the arrow's heading along.
 */
using System;
using Game.Classes.EquipSystem;
using Game.Helpers;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class PropellerHat : BaseHat
    {
        public float MaxAbsoluteSpeed = 360f;
        public Transform ArrowTransform;
        public float MaxDetectDistance = 25f;
        public float PersistentForce = 100f;
        public float TargetForceMultiplier = 50f;

        protected override void Install()
        {
            base.Install();

            // The entity manager is bound lazily from the parent container, so it is resolved only
            // when Tick first reads _entityManager.Value.
            Container.Bind<EntityManager>().FromMethod(x => ParentContainer.Resolve<EntityManager>()).AsSingle().Lazy();

            // Each value is bound under its field name and only for PropellerHatComponent,
            // matching the Inject ids on that constructor's parameters.
            Container.BindInstance(ArrowTransform).WithId(nameof(ArrowTransform)).WhenInjectedInto<PropellerHatComponent>();
            Container.BindInstance(MaxAbsoluteSpeed).WithId(nameof(MaxAbsoluteSpeed)).WhenInjectedInto<PropellerHatComponent>();
            Container.BindInstance(MaxDetectDistance).WithId(nameof(MaxDetectDistance)).WhenInjectedInto<PropellerHatComponent>();
            Container.BindInstance(PersistentForce).WithId(nameof(PersistentForce)).WhenInjectedInto<PropellerHatComponent>();
            Container.BindInstance(TargetForceMultiplier).WithId(nameof(TargetForceMultiplier)).WhenInjectedInto<PropellerHatComponent>();

            Container.BindInterfacesAndSelfTo<PropellerHatComponent>().AsSingle().NonLazy();
        }
    }

    public class PropellerHatComponent : IDisposable, ILateTickable, ITickable
    {
        private readonly BaseHat _hat;
        private readonly LazyInject<EntityManager> _entityManager;
        private readonly Timer _checkTimer = new Timer(0.5f);
        private readonly Transform _arrowTransform;

        /// <summary>
        /// Ranges from 0 to 1: 1 at the trap itself, 0 at or beyond MaxDetectDistance or when no
        /// trap was found.
        /// </summary>
        private float _signalStrength;
        private Vector3 _targetPosition;
        private readonly Transform _transform;
        private float _targetForce;
        private float _currentAngularVelocity;

        private Quaternion _latestParentRotation;
        private readonly float _maxAbsoluteSpeed;
        private readonly float _maxDetectDistance;
        private readonly float _persistentForce;
        private readonly float _targetForceMultiplier;

        public PropellerHatComponent(BaseHat hat, LazyInject<EntityManager> entityManager, [Inject(Id = "ArrowTransform")] Transform arrowTransform,
            [Inject(Id = "MaxAbsoluteSpeed")] float maxAbsoluteSpeed, [Inject(Id = "MaxDetectDistance")] float maxDetectDistance,
            [Inject(Id = "PersistentForce")] float persistentForce, [Inject(Id = "TargetForceMultiplier")] float targetForceMultiplier)
        {
            _arrowTransform = arrowTransform;
            _maxAbsoluteSpeed = maxAbsoluteSpeed;
            _maxDetectDistance = maxDetectDistance;
            _persistentForce = persistentForce;
            _targetForceMultiplier = targetForceMultiplier;
            _hat = hat;
            _entityManager = entityManager;
            _transform = _hat.transform;
            _latestParentRotation = _hat.transform.rotation;

            _hat.ReinitializeHandler += Reinitialize;
            _hat.DespawnedHandler += OnDespawned;
        }

        public void Dispose()
        {
            _hat.ReinitializeHandler -= Reinitialize;
            _hat.DespawnedHandler -= OnDespawned;
        }

        public void LateTick()
        {
            if (_latestParentRotation != _transform.rotation)
            {
                // deltaRotation undoes the change in the hat's rotation since the last frame. If
                // the hat turned 30 degrees about z, the arrow is turned 30 degrees back, so its
                // world heading stays the same.
                var deltaRotation = _latestParentRotation * Quaternion.Inverse(_transform.rotation);
                _arrowTransform.rotation = deltaRotation * _arrowTransform.rotation;
            }

            _latestParentRotation = _transform.rotation;
        }

        public void Tick()
        {
            if (_checkTimer.Tick())
            {
                // Strength is reset before each scan, so with no trap present the steering force
                // drops to zero while the old target position is kept.
                _signalStrength = 0f;

                float shortestDistance = float.MaxValue;
                IEntity closestEntityInRange = null;

                foreach (IEntity entity in _entityManager.Value.EnumerateEntities())
                {
                    if (entity.GetEntityType() == EntityType.Trap)
                    {
                        float distance = Vector2.Distance(entity.GetTransform().position, _transform.position);

                        if (distance < shortestDistance)
                        {
                            shortestDistance = distance;
                            closestEntityInRange = entity;
                        }
                    }
                }

                if (closestEntityInRange != null)
                {
                    // With MaxDetectDistance 25, a trap 5 units away gives 1 - 0.2 = 0.8; a trap
                    // 30 units away clamps to 1 and gives 0.
                    _signalStrength = 1f - Mathf.Clamp01(shortestDistance / _maxDetectDistance);
                    _targetPosition = closestEntityInRange.GetTransform().position;
                }
            }

            CalculateTargetForce();

            // The persistent force keeps the arrow spinning, and the target force adds to it or
            // subtracts from it depending on which side the trap lies.
            _currentAngularVelocity += _targetForce * Time.deltaTime + _persistentForce * Time.deltaTime;

            _currentAngularVelocity = Mathf.Clamp(Mathf.Abs(_currentAngularVelocity), 0f, _maxAbsoluteSpeed) *
                                      Mathf.Sign(_currentAngularVelocity);

            // Damping: each frame the velocity shrinks by a factor of 1 - deltaTime/2; at
            // deltaTime 0.02 it keeps 99%.
            _currentAngularVelocity = Mathf.Lerp(_currentAngularVelocity, _currentAngularVelocity * 0.5f, Time.deltaTime);


            _arrowTransform.Rotate(Vector3.forward, _currentAngularVelocity * Time.deltaTime);
        }

        public void Reinitialize()
        {
            // Each reuse starts the arrow at half the maximum spin, which is 180 degrees per
            // second with the default 360.
            _currentAngularVelocity = _maxAbsoluteSpeed / 2f;
        }

        private void CalculateTargetForce()
        {
            Vector3 toTarget = _targetPosition - _transform.position;

            float angle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg;

            float currentAngle = _arrowTransform.rotation.eulerAngles.z;

            float targetAngleDirection = GetTargetAngleDirection(currentAngle, angle);

            _targetForce = targetAngleDirection * _signalStrength * _targetForceMultiplier;
        }

        float GetTargetAngleDirection(float currentAngle, float angle)
        {
            currentAngle = currentAngle % 360f;
            angle = angle % 360f;

            if (currentAngle < 0f)
            {
                currentAngle += 360f;
            }

            if (angle < 0f)
            {
                angle += 360f;
            }

            // The first difference is taken with both angles in 0..360. Then either the target or
            // the arrow angle, whichever is above 180 (target checked first), is shifted down by
            // 360, and the difference is taken again. The smaller of the two in magnitude is
            // returned. Example: arrow 350, target 10 gives -340 first; the arrow then becomes
            // -10, giving 20, so 20 is returned.
            float clockwiseAngleDiff = angle - currentAngle;

            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (currentAngle > 180f)
            {
                currentAngle -= 360f;
            }

            float counterClockwiseAngleDiff = angle - currentAngle;

            if (Mathf.Abs(clockwiseAngleDiff) < Mathf.Abs(counterClockwiseAngleDiff))
            {
                return clockwiseAngleDiff;
            }
            else
            {
                return counterClockwiseAngleDiff;
            }
        }

        private void OnDespawned()
        {

        }
    }
}
