/*
 * Declares the two craft signals and binds the configuration, availability handler and manager as
 * eager singletons. Eager binding means CraftConfiguration registers its message listener, and the
 * Initialize hooks run, as soon as the container starts.
 */
using Game.Managers.CraftManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.CraftManager
{
    [CreateAssetMenu(fileName = "CraftManagerInstaller", menuName = "Installers/CraftManagerInstaller")]
    public class CraftManagerInstaller : ScriptableObjectInstaller<CraftManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<CraftAviabilityChangedSignal>();
            Container.DeclareSignal<CraftConfigurationLoadedSignal>();
            Container.BindInterfacesAndSelfTo<CraftConfiguration>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CraftAviabilityHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CraftManager>().AsSingle().NonLazy();
        }
    }
}
