/*
 * Binds TimeoutManager as one shared instance under itself and any interfaces; NonLazy creates it
 * eagerly at install.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.TimeoutManager
{
    [CreateAssetMenu(fileName = "TimeoutManagerInstaller", menuName = "Installers/TimeoutManagerInstaller")]
    public class TimeoutManagerInstaller : ScriptableObjectInstaller<TimeoutManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<Managers.TimeoutManager.TimeoutManager>().AsSingle().NonLazy();
        }
    }
}
