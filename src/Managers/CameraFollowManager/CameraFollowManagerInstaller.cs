/*
 * Binds the look-ahead limit for CameraFollowManager only, sets its late-tick order, and creates
 * it eagerly as a singleton.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraFollowManager
{
    [CreateAssetMenu(fileName = "CameraFollowManagerInstaller", menuName = "Installers/CameraFollowManagerInstaller")]
    public class CameraFollowManagerInstaller : ScriptableObjectInstaller<CameraFollowManagerInstaller>
    {
        public float MaxOffset = 3;

        public override void InstallBindings()
        {
            Container.BindInstance(MaxOffset).WhenInjectedInto<CameraFollowManager>();
            // Order 1000 makes this LateTick run after late tickables that keep the default order
            // of 0.
            Container.BindLateTickableExecutionOrder<CameraFollowManager>(1000);
            Container.BindInterfacesAndSelfTo<CameraFollowManager>().AsSingle().NonLazy();
        }
    }
}
