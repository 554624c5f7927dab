/*
 * Binds TemperatureManager as a single instance under itself and IDisposable; NonLazy builds it at
 * install, so its message subscription starts immediately.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.TemperatureManager
{
    [CreateAssetMenu(fileName = "TemperatureManagerInstaller", menuName = "Installers/TemperatureManagerInstaller")]
    public class TemperatureManagerInstaller : ScriptableObjectInstaller<TemperatureManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<Managers.TemperatureManager.TemperatureManager>().AsSingle().NonLazy();
        }
    }
}
