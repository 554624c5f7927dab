/*
 * Declares LevelUpdatedSignal before LevelManager can fire it, and NonLazy creates the manager at
 * install so it hears the first level message.
 */
using Game.Managers.LevelManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.LevelManager
{
    [CreateAssetMenu(fileName = "LevelManagerInstaller", menuName = "Installers/LevelManagerInstaller")]
    public class LevelManagerInstaller : ScriptableObjectInstaller<LevelManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<LevelUpdatedSignal>();
            Container.BindInterfacesAndSelfTo<LevelManager>().AsSingle().NonLazy();
        }
    }
}
