/*
 * An on-screen joystick that appears where a touch begins inside the display's target area and
 * follows only that touch. It turns the touch into a direction vector scaled by a radius, with a
 * dead zone applied per axis, and flags an action when the vector is near full length. It
 * registers itself by signal on injection and starts hidden. Callers drive Began, UpdatePosition
 * and End per touch, and SetSettings must run before UpdatePosition, which reads _settings.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Managers.InputManager.VirtualJoystick
{
    public class VirtualJoystick: MonoBehaviour
    {
        [SerializeField] protected Image _joystickImage;

        protected Vector2 _direction;
        protected RectTransform _rectTransform;
        protected JoysticksDisplay _display;
        protected JoystickSettings _settings;
        protected bool _isAction;
        /// <summary>
        /// -2 marks that no touch is tracked, and ResetJoystick restores it.
        /// </summary>
        protected int _touchId = -2;

        [System.Serializable]
        public class JoystickSettings {
            public float Radius = 50;
            /// <summary>
            /// Applied per axis to the scaled direction: a component whose absolute value is below
            /// this is set to zero.
            /// </summary>
            [Range(0, 1)] public float DeadZone = 0.2f;
            /// <summary>
            /// The direction's length must exceed this for IsAction to return true.
            /// </summary>
            [Range(0, 1)] public float ActionZone = 0.95f;
        }

        [Inject]
        public void Construct(SignalBus signalBus, JoysticksDisplay display)
        {
            _display = display;
            
            _rectTransform = GetComponent<RectTransform>();
            // Hidden until Began accepts a touch.
            gameObject.SetActive(false);
            
            signalBus.Fire(new JoystickRegisterSignal {Joystick = this});
        }

        public bool Began(int touchId, Vector2 position)
        {
            if (!_display.IsTarget(position))
            {
                return false;
            }
            
            gameObject.SetActive(true);
            
            _touchId = touchId;
            // Moves the base to the touch point and re-centres the knob on it, so later movement
            // is measured from where the finger first landed.
            _rectTransform.localPosition = _display.ScreenToCanvas(position);
            _joystickImage.rectTransform.localPosition = Vector3.zero;
            _direction = new Vector2();
            
            return true;
        }

        public virtual void UpdatePosition(int touchId, Vector2 position)
        {
            // A different touch id resets and hides the joystick instead of moving it, and that
            // touch is not adopted.
            if (touchId != _touchId)
            {
                ResetJoystick();
                return;
            }

            var direction = (_display.ScreenToCanvas(position) - (Vector2)_rectTransform.localPosition);
            var distance = direction.magnitude;
            // Clamps the distance so the knob stays within Radius and the direction's length is at
            // most 1. Example: with Radius 50, a drag 100 to the right puts the knob at (50, 0)
            // and gives direction (1, 0).
            if (distance > _settings.Radius) {
                distance = _settings.Radius;
            }
            
            _joystickImage.rectTransform.localPosition = direction.normalized * distance;
            _direction = direction.normalized * (distance / _settings.Radius);

            // Example: direction (0.15, 0.9) with DeadZone 0.2 becomes (0, 0.9). The vector is not
            // renormalized afterwards.
            if (Mathf.Abs(_direction.x) < _settings.DeadZone)
            {
                _direction = new Vector2(0, _direction.y);
            }

            if (Mathf.Abs(_direction.y) < _settings.DeadZone)
            {
                _direction = new Vector2(_direction.x, 0);
            }

            // Uses the length after dead-zone trimming. Example: with ActionZone 0.95, (0, 0.9)
            // gives false, while a full pull giving (0, 1) gives true.
            _isAction = _direction.magnitude > _settings.ActionZone;
        }

        public void End()
        {
            ResetJoystick();
        }

        /// <summary>
        /// _direction is left as it is, so GetDirection keeps returning the last vector after a
        /// reset until Began zeroes it.
        /// </summary>
        protected virtual void ResetJoystick()
        {
            _touchId = -2;
            gameObject.SetActive(false);
            _isAction = false;
        }
        
        public virtual Vector2 GetDirection()
        {
            return _direction;
        }

        public virtual bool IsAction() => _isAction;

        public void SetSettings(JoystickSettings settings)
        {
            _settings = settings;
        }
    }
}
