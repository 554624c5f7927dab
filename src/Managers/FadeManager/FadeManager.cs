/*
 * Fades a UI CanvasGroup toward a target alpha over frames: SetAlpha stores the target and raises
 * the group above its siblings, Tick steps the shown alpha toward it, and IsFadeCompleted reports
 * when they match.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.FadeManager {
    public class FadeManager : ITickable, IInitializable {
        private readonly int _fadeSpeed;
        private readonly CanvasGroup _group;
        /// <summary>
        /// Holds the target alpha; the alpha currently shown is kept in _group.alpha.
        /// </summary>
        private float _currentAlpha;

        public FadeManager(int fadeSpeed, CanvasGroup group) {
            _fadeSpeed = fadeSpeed;
            _group = group;
            SetInternalAlpha(0f);
        }

        public void Initialize() { }

        public void Tick() {
            // MoveTowards advances at most _fadeSpeed alpha units per second; with speed 3 at 60
            // fps each tick moves about 0.05, so a fade from 0 to 1 takes about a third of a
            // second.
            if (!IsFadeCompleted()) SetInternalAlpha(Mathf.MoveTowards(_group.alpha, _currentAlpha, Time.deltaTime * _fadeSpeed));
        }

        private void SetInternalAlpha(float alpha) {
            _group.alpha = alpha;
            // At near-zero alpha the group stops being interactable and stops blocking raycasts,
            // so a hidden fader lets input through.
            if (Mathf.Approximately(alpha, 0f)) {
                _group.interactable = false;
                _group.blocksRaycasts = false;
                return;
            }

            _group.interactable = true;
            _group.blocksRaycasts = true;
        }

        public void SetAlpha(float alpha) {
            // Making it the last sibling draws the fader above the other children of its parent.
            _group.transform.SetAsLastSibling();
            _currentAlpha = alpha;
        }

        public bool IsFadeCompleted() {
            return Mathf.Approximately(_currentAlpha, _group.alpha);
        }
    }
}
