/*
 * Signal payload that carries a virtual joystick to whoever registers joysticks.
 */
namespace Game.Managers.InputManager.VirtualJoystick
{
    public class JoystickRegisterSignal
    {
        public VirtualJoystick Joystick;
    }
}
