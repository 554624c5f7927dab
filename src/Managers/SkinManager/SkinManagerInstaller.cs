/*
 * Declares the skin signal, which both SkinConfiguration and SkinManager fire. It binds both
 * classes as eager singletons so configuration messages are handled from container start.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.SkinManager
{
    [CreateAssetMenu(fileName = "SkinManagerInstaller", menuName = "Installers/SkinManagerInstaller")]
    public class SkinManagerInstaller : ScriptableObjectInstaller<SkinManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<SkinConfigurationLoadedSignal>();
            Container.BindInterfacesAndSelfTo<SkinConfiguration>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<SkinManager>().AsSingle().NonLazy();
        }
    }
}
