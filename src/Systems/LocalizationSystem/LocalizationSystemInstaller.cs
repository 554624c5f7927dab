/*
 * Editor asset that holds the default language id and the localization assets. It declares
 * LocalizationChangedSignal and binds the asset array and default id only for injection into
 * LocalizationSystem. It then registers LocalizationSystem as a single instance under itself and
 * its interfaces, so Zenject calls its Initialize.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    [CreateAssetMenu(fileName = "LocalizationSystemInstaller", menuName = "Installers/LocalizationSystemInstaller")]
    public class LocalizationSystemInstaller : ScriptableObjectInstaller<LocalizationSystemInstaller>
    {
        public string            DefaultId;
        public LocalizationAsset[] LocalizationAssets;
        
        public override void InstallBindings()
        {
            Container.DeclareSignal<LocalizationChangedSignal>();
            
            Container.BindInstance(LocalizationAssets).WhenInjectedInto<Systems.LocalizationSystem.LocalizationSystem>();
            Container.BindInstance(DefaultId).WhenInjectedInto<Systems.LocalizationSystem.LocalizationSystem>();
            Container.BindInterfacesAndSelfTo<Systems.LocalizationSystem.LocalizationSystem>().AsSingle();
        }
    }
}
