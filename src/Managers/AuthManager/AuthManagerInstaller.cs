/*
 * Installer asset that declares the three auth signals so SignalBus accepts them, and binds a
 * single AuthManager under its own type and interfaces.
 */
using Game.Managers.AuthManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.AuthManager
{
    [CreateAssetMenu(fileName = "AuthManagerInstaller", menuName = "Installers/AuthManagerInstaller")]
    public class AuthManagerInstaller : ScriptableObjectInstaller<AuthManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<UserAuthenticatedSignal>();
            Container.DeclareSignal<UserLoggedOutSignal>();
            Container.DeclareSignal<AuthManagerReadySignal>();
            // NonLazy creates the single instance when the container starts rather than on first
            // injection.
            Container.BindInterfacesAndSelfTo<AuthManager>().AsSingle().NonLazy();
        }
    }
}
