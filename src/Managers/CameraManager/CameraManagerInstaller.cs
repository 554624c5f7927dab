/*
 * Instantiates one prefab per camera wrapper. The main prefab's CameraView goes only to
 * MainCamera, and the interface prefab's CameraView goes only to InterfaceCamera. CameraManager is
 * created eagerly. CameraNightRenderer is added as a new component on the main camera object's
 * first child.
 */
using Game.Effects;
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    [CreateAssetMenu(fileName = "CameraManagerInstaller", menuName = "Installers/CameraManagerInstaller")]
    public class CameraManagerInstaller : ScriptableObjectInstaller<CameraManagerInstaller>
    {
        public GameObject InterfaceCameraPrefab;

        public GameObject MainCameraPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MainCamera>().AsSingle();
            Container.BindInterfacesAndSelfTo<InterfaceCamera>().AsSingle();
            Container.BindInterfacesAndSelfTo<CameraView>().FromComponentInNewPrefab(MainCameraPrefab)
                .WhenInjectedInto<MainCamera>();
            Container.BindInterfacesAndSelfTo<CameraView>().FromComponentInNewPrefab(InterfaceCameraPrefab)
                .WhenInjectedInto<InterfaceCamera>();
            Container.BindInterfacesAndSelfTo<CameraManager>().AsSingle().NonLazy();

            // The factory resolves MainCamera when the renderer is created, so the main camera
            // prefab must have at least one child.
            Container.BindInterfacesAndSelfTo<CameraNightRenderer>()
                .FromNewComponentOn(x => x.Container.Resolve<MainCamera>().GetView().transform.GetChild(0).gameObject)
                .AsSingle();
        }
    }
}
