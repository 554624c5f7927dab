/*
 * Declares PingUpdateSignal and binds PingManager as a single eager instance, so its Tick and
 * Dispose run through the bound interfaces from install on.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.PingManager
{
    [CreateAssetMenu(fileName = "PingManagerInstaller", menuName = "Installers/PingManagerInstaller")]
    public class PingManagerInstaller : ScriptableObjectInstaller<PingManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<PingUpdateSignal>();
            Container.BindInterfacesAndSelfTo<PingManager>().AsSingle().NonLazy();
        }
    }
}
