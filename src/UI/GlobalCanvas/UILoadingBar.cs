/*
 * Drives the loading bar's show and hide animation. Show activates the object and raises the
 * animator's show flag, and Hide starts a one-second wait. LateUpdate counts that wait down, then
 * lowers the flag and deactivates the object two seconds later.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    public class UILoadingBar : MonoBehaviour
    {
        private Animator _animator;
        private float _hideBuffer;
        private float _deactivationTimeout;

        [Inject]
        public void Construct()
        {
            _animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Showing again during the fade-out restores the "show" flag and clears any pending hide
        /// or deactivation timer.
        /// </summary>
        public void Show()
        {
            _hideBuffer = 0;
            _deactivationTimeout = 0;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            _animator.SetBool("show", true);
        }

        public void LateUpdate()
        {
            // Example: Hide at t=0 lowers the flag at about t=1 and deactivates the object at
            // about t=3, unless Show resets both timers first.
            if (_hideBuffer > 0)
            {
                _hideBuffer -= Time.deltaTime;
                if (_hideBuffer <= 0)
                {
                    _animator.SetBool("show", false);
                    _deactivationTimeout = 2;
                }
            }
            
            // put it on top all the time while on
            transform.SetAsLastSibling();
            
            if (_deactivationTimeout > 0)
            {
                _deactivationTimeout -= Time.deltaTime;
                if (_deactivationTimeout <= 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public void Hide()
        {
            // Calling Hide again restarts the full one-second wait rather than shortening it.
            _hideBuffer = 1;
        }
    }
}
