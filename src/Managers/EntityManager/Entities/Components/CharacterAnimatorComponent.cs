/*
 * Feeds a character's Animator from replicated events. Each position change seen in transform
 * replication marks the character as moving for a cooldown. Tick turns that into the speed
 * parameter, unless the transport status is something other than None. Attack events set the
 * attack trigger and may set an attack type, a dodge effect and a rotation lock timed by the
 * equipped item; interact events set the interact trigger. Initialize resolves sibling components
 * and subscribes, so it must run before events are expected; Stop freezes the animator until a
 * reinitialize restores its speed.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterAnimatorComponent : IInitializable, ITickable, IDisposable, IComponent,
        ICharacterAnimatorComponent
    {
        /// <summary>
        /// Hashes are computed once and shared by all instances; the strings must match the
        /// parameter names in the Animator controller.
        /// </summary>
        private static readonly int SpeedHash = Animator.StringToHash("speed");
        private static readonly int AttackHash = Animator.StringToHash("attack");
        private static readonly int AttackType = Animator.StringToHash("attack_type");
        private static readonly int InteractHash = Animator.StringToHash("interact");
        private readonly Animator _animator;
        private readonly IEntity _entity;
        private readonly Game.Effects.FXPlayer.FXPlayer _fxPlayer;
        private readonly ItemManager.ItemManager _itemManager;
        /// <summary>
        /// Seconds the speed parameter stays at 1 after the last observed movement.
        /// </summary>
        private readonly float _moveCooldown;

        private readonly CharacterTransformReplicationComponent _transformReplicationHandler;
        private CharacterEquipmentComponent _characterEquipmentController;
        private CharacterReplicationComponent _characterReplicationHandler;
        private readonly GameObject _dodgeFX;
        /// <summary>
        /// Counts down in Tick; a positive value means the character is treated as moving.
        /// </summary>
        private float _isMovingCooldown;
        private Vector2 _latestPosition;
        /// <summary>
        /// When true and no equipment component was resolved, the attack index from the server
        /// chooses the attack animation.
        /// </summary>
        private bool _serverSelectAttackType = true;
        private Helpers.SpeedControllerBehaviour _speedControllerBehaviour;

        public CharacterAnimatorComponent(Animator animator, IEntity entity, float moveCooldown, ItemManager.ItemManager itemManager,
            CharacterTransformReplicationComponent transformReplicationHandler, Game.Effects.FXPlayer.FXPlayer fxPlayer, GameObject dodgeFX)
        {
            _animator = animator;
            _entity = entity;
            _moveCooldown = moveCooldown;
            _itemManager = itemManager;
            _transformReplicationHandler = transformReplicationHandler;
            _fxPlayer = fxPlayer;
            _dodgeFX = dodgeFX;
        }

        public void SetAttackType(int idx)
        {
            // The index is written to a float parameter, so an index of 2 becomes 2.0.
            _animator.SetFloat(AttackType, (float) idx);
        }

        public void Stop()
        {
            _animator.speed = 0f;
        }

        public void SetServerSelectAttackType(bool b)
        {
            _serverSelectAttackType = b;
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return true;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler()
                .TransformReplicationHandler -= OnTransformReplicationHandler;

            _entity.GetReplicationHandler()
                .AttackHandler -= OnAttackHandler;

            _entity.GetReplicationHandler()
                .InteractHandler -= OnInteractHandler;

            _entity.ReinitializeHandler -= OnReset;
        }

        public void Initialize()
        {
            // TryResolve may return null; both fields are null-checked where used, so characters
            // without these components still animate.
            ComponentManager componentManager = ((BaseEntity) _entity).GetComponentManager();
            _characterEquipmentController = componentManager.TryResolve<CharacterEquipmentComponent>();
            _characterReplicationHandler = componentManager.TryResolve<CharacterReplicationComponent>();

            _entity.GetReplicationHandler()
                .TransformReplicationHandler += OnTransformReplicationHandler;

            _entity.GetReplicationHandler()
                .AttackHandler += OnAttackHandler;

            _entity.GetReplicationHandler()
                .InteractHandler += OnInteractHandler;

            _entity.ReinitializeHandler += OnReset;

            // May be null if the controller has no such behaviour; OnAttackHandler retries the
            // lookup.
            _speedControllerBehaviour = _animator.GetBehaviour<Helpers.SpeedControllerBehaviour>();
        }

        public void Tick()
        {
            // The walk animation only plays with no transport or a None status; any other status
            // forces speed 0.
            if (_characterReplicationHandler == null || _characterReplicationHandler.GetTransportStatus() ==
                CharacterReplicationComponent.ETransportStatus.None)
            {
                // The flag is read before the decrement, so after a position update speed stays 1
                // for about _moveCooldown seconds; e.g. 0.3 s is roughly 18 frames at 60 fps.
                _animator.SetFloat(SpeedHash, _isMovingCooldown > 0f ? 1f : 0f);
                if (_isMovingCooldown > 0f)
                {
                    _isMovingCooldown -= Time.deltaTime;
                }
            }
            else
            {
                _animator.SetFloat(SpeedHash, 0f);
            }
        }

        private void OnReset()
        {
            _animator.speed = 1f;
        }

        private void OnAttackHandler(float preAttackTimeout, float postAttackTimeout, uint attackIdx)
        {
            // Default animation length and rotation lock when no equipment component is present.
            float timeout = 0.5f;
            if (_characterEquipmentController != null)
            {
                ItemManager.ItemManager.ItemDefinition itemDefinition =
                    _itemManager.GetDefinition(_characterEquipmentController.GetCurrentItemType());
                // The equipped item's animation length feeds both the animation speed controller
                // and the rotation lock below.
                timeout = itemDefinition.AnimationLength;

                if (itemDefinition.Dodge > 0f && _dodgeFX != null)
                {
                    // The dodge effect lives for the pre-attack timeout plus 0.2 s and follows the
                    // entity's position and rotation.
                    _fxPlayer.Play(
                        _dodgeFX,
                        new TransformPositionProvider(_entity.GetTransform()),
                        preAttackTimeout + 0.2f,
                        new TransformRotationProvider(_entity.GetTransform()));
                }

                if (_speedControllerBehaviour == null)
                {
                    _speedControllerBehaviour = _animator.GetBehaviour<Helpers.SpeedControllerBehaviour>();
                }

                if (_speedControllerBehaviour != null)
                {
                    _speedControllerBehaviour.SetSummaryTime(timeout);
                }
            }

            // With equipment present, CharacterEquipmentComponent sets the attack type when the
            // item changes, so the replicated index is only used without it.
            if (_characterEquipmentController == null && _serverSelectAttackType)
            {
                SetAttackType((int)attackIdx);
            }

            // Local rotation is blocked for the same duration as the attack animation.
            _transformReplicationHandler.BlockLocalRotation(timeout);

            _animator.SetTrigger(AttackHash);
        }

        private void OnInteractHandler()
        {
            _animator.SetTrigger(InteractHash);
        }

        private void OnTransformReplicationHandler(TransformComponentRepl obj)
        {
            // A position without exactly two values reuses the last position, giving a zero
            // change.
            Vector2 position = obj.Position.Count == 2
                ? new Vector2(obj.Position[0], obj.Position[1])
                : _latestPosition;

            // The threshold is on squared distance, so only moves over 0.1 units count. Since
            // _latestPosition only updates past it, small steps add up; e.g. two 0.06 unit steps
            // total 0.12 and trigger on the second.
            if ((position - _latestPosition).sqrMagnitude > .01f)
            {
                _isMovingCooldown = _moveCooldown;
                _latestPosition = position;
            }
        }
    }
}
