/*
 * Installer asset that declares both coin signals before binding the coin manager as one eager
 * instance, because the manager fires them from Initialize onward.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CoinsManager
{
    [CreateAssetMenu(fileName = "CoinsManagerInstaller", menuName = "Installers/CoinsManagerInstaller")]
    public class CoinsManagerInstaller : ScriptableObjectInstaller<CoinsManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<CoinsUpdatedSignal>();
            Container.DeclareSignal<CoinsManagerReadySignal>();

            Container.BindInterfacesAndSelfTo<CoinsManager>().AsSingle().NonLazy();
        }
    }
}
