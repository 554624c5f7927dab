/*
 * Moves the joystick knob toward the touch, reports the direction of the touch, and clears that
 * direction on reset.
 */
using UnityEngine;

namespace Game.Managers.InputManager.VirtualJoystick
{
    public class LeftJoystick : VirtualJoystick
    {
        protected override void ResetJoystick()
        {
            base.ResetJoystick();
            _direction = Vector2.zero;
        }

        public override void UpdatePosition(int touchId, Vector2 position)
        {
            if (touchId != _touchId)
            {
                ResetJoystick();

                return;
            }

            var localPosition = _display.ScreenToCanvas(position) - (Vector2)_rectTransform.localPosition;
            
            var distance = localPosition.magnitude;
            if (distance > _settings.Radius)
                distance = _settings.Radius;

            // The knob is clamped to Radius, but the direction ignores distance. For example,
            // radius 100 and offset (300, 400) put the knob at (60, 80) and give direction (0.6,
            // 0.8).
            _joystickImage.rectTransform.localPosition = localPosition.normalized * distance;

            _direction = localPosition.normalized;
        }
    }
}
