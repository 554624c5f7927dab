/*
 * Installer asset that binds AsyncManager as a single component on a new GameObject named
 * "AsyncManager". The component is created on first injection and is exposed under its own type
 * and its interfaces.
 */
using Zenject;
using UnityEngine;

namespace Game.Managers.AsyncManager
{
    [CreateAssetMenu(fileName = "AsyncProcessorInstaller", menuName = "Installers/AsyncProcessorInstaller")]
    public class AsyncProcessorInstaller : ScriptableObjectInstaller<AsyncProcessorInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<AsyncManager>().FromNewComponentOnNewGameObject()
                .WithGameObjectName("AsyncManager").AsSingle();
        }
    }
}
