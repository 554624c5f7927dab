/*
 * Registers InteractManager as an eager singleton under its interfaces, so Zenject calls its
 * Initialize, Tick and Dispose.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.InteractManager
{
    [CreateAssetMenu(fileName = "InteractManagerInstaller", menuName = "Installers/InteractManagerInstaller")]
    public class InteractManagerInstaller : ScriptableObjectInstaller<InteractManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<InteractManager>().AsSingle().NonLazy();
        }
    }
}
