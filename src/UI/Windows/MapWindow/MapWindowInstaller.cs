/*
 * Creates one map window from the injected prefab under the game layout at startup, because of
 * NonLazy. It binds the window's interfaces so Zenject calls Initialize.
 */
using Game.UI.Layouts;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.MapWindow
{
    public class MapWindowInstaller : Installer<MapWindowInstaller>
    {
        [Inject(Id = "MapWindowPrefab")] public GameObject MapWindowPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MapWindow>()
                .FromComponentInNewPrefab(MapWindowPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform)
                .AsSingle()
                .NonLazy();
        }
    }
}
