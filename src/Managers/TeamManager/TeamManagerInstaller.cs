/*
 * Declares the three team signals, then binds TeamManager and TeamNavigationManager as non-lazy
 * singletons, so the container initializes and disposes both. TeamNavigationManager receives the
 * same TeamManager instance through its constructor.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.TeamManager
{
    [CreateAssetMenu(fileName = "TeamManagerInstaller", menuName = "Installers/TeamManagerInstaller" )]
    public class TeamManagerInstaller : ScriptableObjectInstaller<TeamManagerInstaller> 
    {
        public override void InstallBindings() 
        {
            Container.DeclareSignal<TeamChangedSignal>();
            Container.DeclareSignal<TeamNavigationUpdateSignal>();
            Container.DeclareSignal<TeamMembersChangedSignal>();
            
            Container.BindInterfacesAndSelfTo<TeamManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TeamNavigationManager>().AsSingle().NonLazy();
        }
    }
}
