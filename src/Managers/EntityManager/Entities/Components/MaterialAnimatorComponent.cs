/*
 * Animates an entity's renderers through one shared material property block. Alpha and base tint
 * go to the _Color property, and a flash color goes to the _Black property. Initialize creates the
 * block and collects the renderers; calls made before it only change the stored colors. Fades and
 * flashes are DOTween tweens run in the late update, and a new request is ignored while one of the
 * same kind is still running. Despawn completes both tweens, so the entity ends at their target
 * values.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class MaterialAnimatorComponent : IInitializable, IMaterialAnimator, IDisposable, IComponent
    {
        private readonly int _alphaProperty = Shader.PropertyToID("_Color");
        private readonly int _flashProperty = Shader.PropertyToID("_Black");
        private readonly IEntity _entity;

        private Tween _fadeTween;
        private Tween _flashTween;

        private bool _isFadeAnimating;
        private bool _isFlashAnimating;

        /// <summary>
        /// Its rgb holds the base tint and its alpha holds the fade value; both are written
        /// together as one color.
        /// </summary>
        private Color _currentAlpha = Color.white;
        private Color _currentFlash = Color.white;
        private MaterialPropertyBlock _materialPropertyBlock;
        private Material[] _materials;
        private Renderer[] _renderers;

        public MaterialAnimatorComponent(IEntity entity)
        {
            _entity = entity;
            _entity.DespawnedHandler += OnDespawned;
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
            _entity.DespawnedHandler -= OnDespawned;
        }

        public void Initialize()
        {
            _materialPropertyBlock = new MaterialPropertyBlock();
            _materialPropertyBlock?.SetColor(_alphaProperty, _currentAlpha);

            // Renderers whose names begin with two underscores are left out of all animation.
            _renderers = _entity.GetTransform().GetComponentsInChildren<Renderer>().Where(x => !x.name.StartsWith("__")).ToArray();

            foreach (var renderer in _renderers)
            {
                // Every renderer receives the same block, so a later change must be pushed to each
                // of them again.
                renderer.SetPropertyBlock(_materialPropertyBlock);
            }
        }

        public void SetAlpha(float alpha)
        {
            _currentAlpha.a = alpha;
            // Before Initialize the block and the renderer list are null, so only the stored value
            // changes; Initialize applies it later.
            _materialPropertyBlock?.SetColor(_alphaProperty, _currentAlpha);
            if (_renderers != null)
            {
                foreach (var renderer in _renderers)
                {
                    renderer.SetPropertyBlock(_materialPropertyBlock);
                }
            }
        }

        public void FadeTo(float target, float timeout = 1, float delay = 0)
        {
            // While a fade runs, new fade requests are dropped, even ones with a different target.
            if (!_isFadeAnimating)
            {
                _isFadeAnimating = true;

                // Tweens alpha from its current value to the target over the timeout in seconds,
                // after the delay; for example 1 to 0 over 1 second.
                _fadeTween = DOTween.To(() => _currentAlpha.a, value =>
                        {
                            _currentAlpha.a = value;
                            SetAlpha(value);
                        },
                        target, timeout)
                    .SetDelay(delay)
                    .SetUpdate(UpdateType.Late)
                    .OnComplete(() => { _isFadeAnimating = false; });
            }
        }

        public void SetBaseColor(Color color)
        {
            _currentAlpha.r = color.r;
            _currentAlpha.g = color.g;
            _currentAlpha.b = color.b;

            SetAlpha(_currentAlpha.a);
        }

        public void Flash(Color c)
        {
            if (!_isFlashAnimating)
            {
                _isFlashAnimating = true;
                // The flash starts at the given color and tweens to black over 0.4 seconds.
                _currentFlash = c;

                _flashTween = DOTween.To(() => _currentFlash, value =>
                        {
                            _currentFlash = value;
                            _materialPropertyBlock?.SetColor(_flashProperty, value);
                            if (_renderers != null)
                            {
                                foreach (var renderer in _renderers)
                                {
                                    renderer.SetPropertyBlock(_materialPropertyBlock);
                                }
                            }
                        },
                        Color.black, 0.4f)
                    .SetUpdate(UpdateType.Late)
                    .OnComplete(() => { _isFlashAnimating = false; });
            }
        }

        private void OnDespawned()
        {
            // Complete jumps each tween to its end value. The flags are also cleared here
            // directly, so animations can start again after the next spawn.
            _isFadeAnimating = false;
            _fadeTween?.Complete();
            _isFlashAnimating = false;
            _flashTween?.Complete();
        }
    }
}
