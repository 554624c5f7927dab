/*
 * Declares the joystick registration signal, then binds the joystick display and both joysticks by
 * finding them in the game canvas hierarchy at startup.
 */
using Zenject;

namespace Game.Managers.InputManager.VirtualJoystick
{
    public class JoysticksDisplayInstaller : Installer<JoysticksDisplayInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<JoystickRegisterSignal>();
            
            Container.BindInterfacesAndSelfTo<JoysticksDisplay>()
                .FromResolveGetter<UI.GameCanvas.UIGameCanvas>(x => x.GetComponentInChildren<JoysticksDisplay>())
                .AsSingle()
                .NonLazy();
            // The joysticks are looked up under the resolved display, and BindInterfacesTo exposes
            // them only through their interfaces, not their concrete types.
            Container.BindInterfacesTo<LeftJoystick>()
                .FromResolveGetter<JoysticksDisplay>(x => x.GetComponentInChildren<LeftJoystick>())
                .AsSingle()
                .NonLazy();
            Container.BindInterfacesTo<RightJoystick>()
                .FromResolveGetter<JoysticksDisplay>(x => x.GetComponentInChildren<RightJoystick>())
                .AsSingle()
                .NonLazy();
        }
    }
}
