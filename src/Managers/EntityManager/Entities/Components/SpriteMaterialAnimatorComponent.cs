/*
 * Drives two shader colours on an entity's child renderers: a tint with alpha through "_Color" and
 * a flash colour through "_Black". Initialize gathers the renderers, and until it runs, SetAlpha
 * and the tweens only update the stored colours. FadeTo and Flash each run at most one tween at a
 * time, guarded by a flag that is cleared on completion. Both tweens advance in late update.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class SpriteMaterialAnimatorComponent : IInitializable, IMaterialAnimator, IComponent
  {
    private readonly int _alphaProperty = Shader.PropertyToID("_Color");
    private readonly IEntity _entity;
    private readonly int _flashProperty = Shader.PropertyToID("_Black");

    /// <summary>
    /// RGB comes from SetBaseColor and alpha from SetAlpha or FadeTo, and all four channels go to
    /// "_Color" together.
    /// </summary>
    private Color _currentAlpha = Color.white;
    private Color _currentFlash = Color.white;
    private bool _isFadeAnimating;
    private bool _isFlashAnimating;
    private Material[] _materials;
    private Renderer[] _renderers;

    public SpriteMaterialAnimatorComponent(IEntity entity)
    {
      _entity = entity;
    }

    public bool IsTickable()
    {
      return false;
    }

    public bool IsLateTickable()
    {
      return false;
    }

    public void Tick()
    {
    }

    public void LateTick()
    {
    }

    public void Dispose()
    {
    }

    public void Initialize()
    {
      // GetComponentsInChildren also includes the entity's own renderer. Renderers whose names
      // start with "__" are left out of every colour change.
      _renderers = _entity.GetTransform().GetComponentsInChildren<Renderer>().Where(x => !x.name.StartsWith("__"))
        .ToArray();
    }

    public void SetAlpha(float alpha)
    {
      _currentAlpha.a = alpha;

      if (_renderers != null)
      {
        foreach (var renderer in _renderers)
        {
          // Reading renderer.material gives each renderer its own material instance, so the change
          // does not spread to other objects that share the asset.
          renderer.material.SetColor(_alphaProperty, _currentAlpha);
        }
      }
    }

    public void FadeTo(float target, float timeout = 1, float delay = 0)
    {
      // A call made while a fade is running is dropped rather than queued, so its target is lost.
      if (!_isFadeAnimating)
      {
        _isFadeAnimating = true;

        DOTween.To(() => { return _currentAlpha.a; }, value =>
          {
            _currentAlpha.a = value;
            SetAlpha(value);
          }, target, timeout)
          .SetUpdate(UpdateType.Late)
          .SetDelay(delay)
          .OnComplete(() => { _isFadeAnimating = false; });
      }
    }

    public void SetBaseColor(Color color)
    {
      // Only stored here; the renderers see the new RGB on the next SetAlpha call.
      _currentAlpha.r = color.r;
      _currentAlpha.g = color.g;
      _currentAlpha.b = color.b;
    }

    public void Flash(Color c)
    {
      if (!_isFlashAnimating)
      {
        _isFlashAnimating = true;
        // The flash jumps to c and then tweens back to black over 0.4 seconds. A flash requested
        // during that tween is ignored.
        _currentFlash = c;

        DOTween.To(() =>
        {
          return _currentFlash;
        }, value =>
        {
          _currentFlash = value;

          if (_renderers != null)
          {
            foreach (var renderer in _renderers)
            {
              renderer.material.SetColor(_flashProperty, value);
            }
          }
        }, Color.black, 0.4f).SetUpdate(UpdateType.Late).OnComplete(() => { _isFlashAnimating = false; });
      }
    }
  }
}
