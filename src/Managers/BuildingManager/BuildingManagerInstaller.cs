/*
 * Zenject installer for building placement. It declares the availability, configuration-loaded and
 * build-zone signals, which must be declared before anything fires or subscribes to them. It binds
 * the zone sensor, configuration, availability handler and BuildingManagerMobile as eager
 * singletons. The mobile cursor and the radius are instantiated from their prefabs as single
 * components. Because BuildingManagerMobile is non-lazy and takes both in its constructor, both
 * prefabs are created at container start.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    [CreateAssetMenu(fileName = "BuildingManagerInstaller", menuName = "Installers/BuildingManagerInstaller")]
    public class BuildingManagerInstaller : ScriptableObjectInstaller<BuildingManagerInstaller>
    {
        public GameObject BuildingCursorPrefab;
        public GameObject BuildingCursorMobilePrefab;
        public GameObject BuildingRadiusPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<Signals.BuildingAviabilityChangedSignal>();
            Container.DeclareSignal<UI.Windows.BuildingWindow.Signals.BuildingConfigurationLoadedSignal>();
            Container.DeclareSignal<BuildZoneChangedSignal>();
            Container.BindInterfacesAndSelfTo<BuildZoneSensor>().AsSingle().NonLazy();
            // Binding interfaces exposes the mobile cursor as IBuildingCursor and IInitializable,
            // so Zenject calls its Initialize.
            Container.BindInterfacesAndSelfTo<BuildingCursorMobile>().FromComponentInNewPrefab(BuildingCursorMobilePrefab).AsSingle();
            Container.BindInterfacesAndSelfTo<BuildingRadius>().FromComponentInNewPrefab(BuildingRadiusPrefab).AsSingle();
            Container.BindInterfacesAndSelfTo<BuildingConfiguration>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingAviabilityHandler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingManagerMobile>().AsSingle().NonLazy();
        }
    }
}
