/*
 * Binds the Version string set on this asset so that only VersionManager receives it by injection,
 * leaving other string requests unaffected. VersionManager is then created as a non-lazy
 * singleton.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.TeamManager
{
    [CreateAssetMenu(fileName = "VersionManagerInstaller", menuName = "Installers/VersionManagerInstaller" )]
    public class VersionManagerInstaller : ScriptableObjectInstaller<VersionManagerInstaller> 
    {
        public string Version;
        
        public override void InstallBindings() 
        {
            Container.BindInstance(Version).WhenInjectedInto<VersionManager.VersionManager>();
            Container.BindInterfacesAndSelfTo<VersionManager.VersionManager>().AsSingle().NonLazy();
        }
    }
}
