/*
 * Declares both shop signals and binds the three shop classes as eager singletons. Zenject builds
 * constructor dependencies first, so ShopConfiguration exists before ShopAviabilityHandler, which
 * exists before ShopManager.
 */
using Game.Managers.ShopManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.ShopManager
{
    [CreateAssetMenu(fileName = "ShopManagerInstaller", menuName = "Installers/ShopManagerInstaller")]
    public class ShopManagerInstaller : ScriptableObjectInstaller<ShopManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ShopAviabilityChangedSignal>();
            Container.DeclareSignal<ShopConfigurationLoadedSignal>();
            Container.BindInterfacesAndSelfTo<ShopConfiguration>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ShopAviabilityHandler>().AsSingle().NonLazy();
            // Binding interfaces also registers IInitializable and IDisposable, which is what
            // triggers Initialize and Dispose.
            Container.BindInterfacesAndSelfTo<ShopManager>().AsSingle().NonLazy();
        }
    }
}
