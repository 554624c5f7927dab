/*
 * Installs the mobile input stack. It declares the inventory slot signal, binds the
 * MobileInputSettings set on this asset, and registers MobileInputManager and
 * MobileInventoryInputHandler as eager singletons under all their interfaces.
 */
using Game.Managers.InputManager.Handlers;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.InputManager
{
    [CreateAssetMenu(fileName = "InputManagerInstaller", menuName = "Installers/InputManagerInstaller")]
    public class InputManagerInstaller : ScriptableObjectInstaller<InputManagerInstaller>
    {
        public MobileInputManager.MobileInputSettings MobileInputSettings;

        public override void InstallBindings()
        {
            Container.DeclareSignal<InventorySlotDownSignal>();

            Container.BindInstance(MobileInputSettings);
            
            // Binding the interfaces is what lets Zenject call MobileInputManager's Tick, LateTick
            // and Dispose.
            Container.BindInterfacesAndSelfTo<MobileInputManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MobileInventoryInputHandler>().AsSingle().NonLazy();
        }
    }
}
