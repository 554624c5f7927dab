/*
 * Drives a character's Spine animation on track 0 from replicated movement, attack, interact and
 * teleport events. A position change restarts a cooldown, and while it runs Tick plays the walk or
 * run loop, falling back to idle when it expires. Attacks and interactions play a one-shot
 * animation with idle queued after it. Tick only swaps between idle, movement or empty, so
 * one-shots are not cut short. Initialize resolves sibling components and subscribes; Dispose
 * unsubscribes.
 */
using System;
using System.Linq;
using Game.Effects.FXPlayer;
using Game.Helpers;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;
using Animation = Spine.Animation;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class SpineCharacterAnimatorComponent : IInitializable, ITickable, IDisposable, IComponent, ICharacterAnimatorComponent
    {
        /// <summary>
        /// Set through SetMoveType. MovementTypeComponent maps a replicated 0 to Walk and anything
        /// else to Run.
        /// </summary>
        public enum EMovementType
        {
            Walk,
            Run
        }

        /// <summary>
        /// Animations are resolved once from the skeleton data. Any single entry may be null, and
        /// Hit holds only the names that were found.
        /// </summary>
        internal struct AnimationSettings
        {
            internal Animation Idle;
            internal Animation Walk;
            internal Animation Run;
            internal Animation Interact;
            internal Animation[] Hit;

            internal float WalkTimeScale;
            internal float InteractTimeScale;
            internal float IdleTimeScale;
            internal float[] HitTimeScale;
        }

        private readonly AnimationSettings _animationSettings;
        private readonly GameObject _dodgeFX;
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private readonly ItemManager.ItemManager _itemManager;
        /// <summary>
        /// The number of seconds the character keeps its movement loop after the last detected
        /// position change.
        /// </summary>
        private readonly float _moveCooldown;
        private readonly SkeletonAnimation _skeletonAnimation;
        private readonly CharacterTransformReplicationComponent _transformReplicationHandler;
        private int _attackType;
        private CharacterEquipmentComponent _characterEquipmentController;
        private CharacterReplicationComponent _characterReplicationHandler;
        /// <summary>
        /// The remaining movement time. It is reset to _moveCooldown on each position change and
        /// reduced by frame time in Tick.
        /// </summary>
        private float _isMovingCooldown;
        private Vector2 _latestPosition;
        private SpeedControllerBehaviour _speedControllerBehaviour;

        private EMovementType _movementType;

        public SpineCharacterAnimatorComponent(SpineAnimationSettings spineAnimationSettings,
            SkeletonAnimation skeletonAnimation, IEntity entity, float moveCooldown, ItemManager.ItemManager itemManager, CharacterTransformReplicationComponent transformReplicationHandler,
            FXPlayer fxPlayer, GameObject dodgeFX)
        {
            var skeletonData = skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true);
            // An empty configured name gives a null animation. Hit names with no matching
            // animation are dropped, so Hit may be shorter than the configured list.
            _animationSettings = new AnimationSettings
            {
                Idle = string.IsNullOrEmpty(spineAnimationSettings.IdleAnimation)
                    ? null
                    : skeletonData.FindAnimation(spineAnimationSettings.IdleAnimation),
                Walk = string.IsNullOrEmpty(spineAnimationSettings.MovementAnimation)
                    ? null
                    : skeletonData.FindAnimation(spineAnimationSettings.MovementAnimation),
                Run = string.IsNullOrEmpty(spineAnimationSettings.RunAnimation)
                    ? null
                    : skeletonData.FindAnimation(spineAnimationSettings.RunAnimation),
                Interact = string.IsNullOrEmpty(spineAnimationSettings.InteractAnimation)
                    ? null
                    : skeletonData.FindAnimation(spineAnimationSettings.InteractAnimation),
                Hit = spineAnimationSettings.HitAnimations.Select(x => skeletonData.FindAnimation(x))
                    .Where(x => x != null).ToArray(),
                IdleTimeScale = spineAnimationSettings.IdleAnimationTimeScale,
                WalkTimeScale = spineAnimationSettings.MovementAnimationTimeScale,
                InteractTimeScale = spineAnimationSettings.InteractAnimationTimeScale,
                HitTimeScale = spineAnimationSettings.HitAnimationsTimeScale
            };
            _skeletonAnimation = skeletonAnimation;
            _entity = entity;
            _moveCooldown = moveCooldown;
            _itemManager = itemManager;
            _transformReplicationHandler = transformReplicationHandler;
            _fxPlayer = fxPlayer;
            _dodgeFX = dodgeFX;
        }

        public void SetAttackType(int idx)
        {
            // This index picks the hit animation and time scale for the next attack. Out-of-range
            // values use the fallbacks in GetAttackAnimation and GetHitAnimationTimeScale.
            _attackType = idx;
        }

        public void Stop()
        {
            _skeletonAnimation.enabled = false;
        }

        public void SetServerSelectAttackType(bool b)
        {
            // When true, characters without an equipment component take the attack index sent with
            // each attack event.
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
            _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicationHandler;
            _entity.GetReplicationHandler().AttackHandler -= OnAttackHandler;
            _entity.GetReplicationHandler().InteractHandler -= OnInteractHandler;
            _entity.GetReplicationHandler().TeleportedHandler -= OnTeleported;
            _entity.ReinitializeHandler -= OnReset;
            ((BaseEntity) _entity).BecameVisible -= OnBecameVisible;
            ((BaseEntity) _entity).BecameInvisible -= OnBecameInvisible;
        }

        public void Initialize()
        {
            // Either lookup may return null. Tick treats a missing replication component as no
            // transport, and OnAttackHandler then skips item timing and the dodge effect.
            var entityComponentManager = ((BaseEntity) _entity).GetComponentManager();
            _characterEquipmentController = entityComponentManager.TryResolve<CharacterEquipmentComponent>();
            _characterReplicationHandler = entityComponentManager.TryResolve<CharacterReplicationComponent>();
            _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicationHandler;
            _entity.GetReplicationHandler().AttackHandler += OnAttackHandler;
            _entity.GetReplicationHandler().InteractHandler += OnInteractHandler;
            _entity.GetReplicationHandler().TeleportedHandler += OnTeleported;
            _entity.ReinitializeHandler += OnReset;
            ((BaseEntity) _entity).BecameVisible += OnBecameVisible;
            ((BaseEntity) _entity).BecameInvisible += OnBecameInvisible;
        }

        private void OnTeleported()
        {
            // Ends a dodge effect that is still playing from the last attack when the entity
            // teleports.
            if(_playable != null && _playable.IsPlaying())
                _playable.Clear();
        }

        public void Tick()
        {
            if (_skeletonAnimation.AnimationState != null)
            {
                // Animations switch only when there is no replication component or its transport
                // status is None. Otherwise the movement cooldown is not reduced either.
                if (_characterReplicationHandler == null ||
                    _characterReplicationHandler.GetTransportStatus() ==
                    CharacterReplicationComponent.ETransportStatus.None)
                {
                    // This is the name on track 0, or empty when nothing plays. Only idle, walk,
                    // run or empty get replaced, so attack and interact one-shots finish first.
                    var currentAnimationName = _skeletonAnimation.AnimationState.GetCurrent(0)?.Animation?.Name ?? "";
                    var isEmpty = string.IsNullOrEmpty(currentAnimationName);
                    var isIdle = currentAnimationName == _animationSettings.Idle?.Name;
                    var isMoving = currentAnimationName == _animationSettings.Walk?.Name;
                    // When no run animation is configured, the name "Run" is compared instead.
                    var isRunning = currentAnimationName == (_animationSettings.Run?.Name ?? "Run");


                    if (isIdle || isMoving || isEmpty || isRunning)
                    {
                        if (_isMovingCooldown > 0)
                        {
                            if (!isMoving && !isRunning)
                            {
                                // With Run selected but no run animation, Walk is used. With Walk
                                // selected and no walk animation, nothing is set. Both loops use
                                // WalkTimeScale.
                                var moveAnimation = _movementType == EMovementType.Walk ? _animationSettings.Walk : _animationSettings.Run ?? _animationSettings.Walk;
                                if (moveAnimation != null)
                                {
                                    var anim = _skeletonAnimation.AnimationState.SetAnimation(0, moveAnimation, true);
                                    anim.timeScale = _animationSettings.WalkTimeScale;
                                }
                            }
                        }
                        else
                        {
                            // The cooldown has expired, so idle starts unless it is already
                            // playing or not configured.
                            if (!isIdle && _animationSettings.Idle != null)
                            {
                                var anim = _skeletonAnimation.AnimationState.SetAnimation(0, _animationSettings.Idle,
                                    true);
                                anim.timeScale = _animationSettings.IdleTimeScale;
                            }
                        }
                    }

                    // For example, with a cooldown of 0.3 s at 60 fps the counter reaches zero
                    // after about 18 frames without a new position change. The next Tick then
                    // switches to idle.
                    if (_isMovingCooldown > 0)
                    {
                        _isMovingCooldown -= Time.deltaTime;
                    }
                }
            }
        }

        /// <summary>
        /// Skeleton updates are off while the entity is not visible. Becoming visible or being
        /// reinitialized turns them back on and restarts idle.
        /// </summary>
        private void OnBecameInvisible()
        {
            _skeletonAnimation.enabled = false;
        }

        private void OnBecameVisible()
        {
            _skeletonAnimation.enabled = true;
            PlayIdle();
        }

        private void OnReset()
        {
            _skeletonAnimation.enabled = true;
            PlayIdle();
        }

        private void PlayIdle()
        {
            // Does nothing while the skeleton has no animation state.
            _skeletonAnimation.AnimationState?.SetAnimation(0, _animationSettings.Idle, true);
        }

        private Game.Effects.FXPlayer.FXPlayable _playable;

        private bool _serverSelectAttackType = true;

        private void OnAttackHandler(float preAttackTimeout, float postAttackTimeout, uint attackIdx)
        {
            // -1 means no item timing, so only the hit time scale applies. The same value is
            // passed to BlockLocalRotation.
            float animationLength = -1;
            if (_characterEquipmentController != null)
            {
                var itemDefinition =
                    _itemManager.GetDefinition(_characterEquipmentController.GetCurrentItemType());
                animationLength = itemDefinition.AnimationLength;
                if (itemDefinition.Dodge > 0 && _dodgeFX != null)
                {
                    // The dodge effect lasts 0.2 s longer than the pre-attack timeout and follows
                    // the entity's position and rotation.
                    _playable = _fxPlayer.Play(_dodgeFX, new TransformPositionProvider((_entity.GetTransform())), preAttackTimeout+0.2f, new TransformRotationProvider((_entity.GetTransform())));
                }
            }

            // The server-sent index is used only for characters without equipment, and only while
            // SetServerSelectAttackType has not turned it off.
            if (_characterEquipmentController == null && _serverSelectAttackType)
            {
                SetAttackType((int) attackIdx);
            }

            _transformReplicationHandler.BlockLocalRotation(animationLength);

            var animation = GetAttackAnimation(_attackType);
            var anim = _skeletonAnimation.AnimationState.SetAnimation(0, animation, false);
            if (animationLength > 0)
            {
                // The clip is stretched to the item's animation length, then the per-hit scale is
                // applied. For example, a 0.5 s clip with a 0.25 s length and hit scale 1 plays at
                // 2x and ends after 0.25 s.
                anim.timeScale = animation.Duration / animationLength * GetHitAnimationTimeScale(_attackType);
            }
            else
            {
                anim.timeScale = GetHitAnimationTimeScale(_attackType);
            }

            // Idle is queued after the one-shot, so once it ends Tick sees idle and movement
            // switching resumes.
            _skeletonAnimation.AnimationState.AddAnimation(0, _animationSettings.Idle, true, 0);
        }

        private float GetHitAnimationTimeScale(int attackType)
        {
            // An index past the end uses the first scale. A negative index, or having no scales at
            // all, gives 1. For example, with scales {1, 1.5}, index 3 returns 1 and index 1
            // returns 1.5.
            if (_animationSettings.HitTimeScale != null && _animationSettings.HitTimeScale.Length > 0)
            {
                if (attackType >= _animationSettings.HitTimeScale.Length)
                {
                    return _animationSettings.HitTimeScale[0];
                }

                if (attackType >= 0)
                {
                    return _animationSettings.HitTimeScale[attackType];
                }
            }

            return 1;
        }

        private Animation GetAttackAnimation(int attackType)
        {
            // An index past the end uses the first hit. A negative index or an empty Hit list
            // plays idle instead.
            if (_animationSettings.Hit.Length > 0)
            {
                if (attackType >= _animationSettings.Hit.Length)
                {
                    return _animationSettings.Hit[0];
                }

                if (attackType >= 0)
                {
                    return _animationSettings.Hit[attackType];
                }
            }

            return _animationSettings.Idle;
        }

        private void OnInteractHandler()
        {
            // Interact plays once at its own time scale, and idle is queued to follow it.
            var interactAnim = _skeletonAnimation.AnimationState.SetAnimation(0, _animationSettings.Interact, false);
            interactAnim.timeScale = _animationSettings.InteractTimeScale;
            _skeletonAnimation.AnimationState.AddAnimation(0, _animationSettings.Idle, true, 0);
        }

        private void OnTransformReplicationHandler(TransformComponentRepl obj)
        {
            // Positions without exactly two coordinates count as no movement.
            var position = obj.Position.Count == 2 ? new Vector2(obj.Position[0], obj.Position[1]) : _latestPosition;

            // Changes of 0.1 units or less (0.01 squared) are ignored and leave _latestPosition
            // unchanged. Small steps therefore add up until their total passes the threshold.
            if ((position - _latestPosition).sqrMagnitude > 0.01f)
            {
                _isMovingCooldown = _moveCooldown;
                _latestPosition = position;
            }
        }

        public void SetMoveType(EMovementType movementType)
        {
            // The value is only stored here. It is used the next time Tick starts a movement loop,
            // so a walk or run loop that is already playing is not switched.
            _movementType = movementType;
        }
    }
}
