/*
 * Right joystick that uses the base virtual joystick behaviour unchanged.
 */
namespace Game.Managers.InputManager.VirtualJoystick
{
    public class RightJoystick : VirtualJoystick
    {
    }
}
