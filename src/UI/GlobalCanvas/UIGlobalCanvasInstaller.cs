/*
 * Installs the global UI. It declares the click signal, creates one global canvas from its prefab
 * eagerly, and places the ping and server status displays as children of named sub-canvases inside
 * that canvas. The Canvas and loading bar bindings read their components off the resolved global
 * canvas instance.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    [CreateAssetMenu(fileName = "UIGlobalCanvasInstaller",
        menuName = "Installers/UIGlobalCanvasInstaller")]
    public class UIGlobalCanvasInstaller : ScriptableObjectInstaller<UIGlobalCanvasInstaller>
    {
        public GameObject GlobalCanvasPrefab;
        public GameObject PingDisplayPrefab;
        public GameObject ServerStatusDisplayPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<NonCanvasClickSignal>();

            // This binding is limited to UIGlobalCanvas, so other classes asking for a Canvas do
            // not receive this one.
            Container.Bind<Canvas>().FromResolveGetter<UIGlobalCanvas>(x => x.GetComponent<Canvas>()).AsSingle()
                .WhenInjectedInto<UIGlobalCanvas>();

            Container.Bind<UILoadingBar>().FromResolveGetter<UIGlobalCanvas>(x => x.GetComponentInChildren<UILoadingBar>()).AsSingle();

            Container.Bind<UIGlobalCanvas>().FromComponentInNewPrefab(GlobalCanvasPrefab).AsSingle().NonLazy();

            // Resolving UIGlobalCanvas inside the transform getter creates the singleton canvas if
            // it does not exist yet, so the named sub-canvas is there to parent under.
            Container.Bind<UIPingDisplay>().FromComponentInNewPrefab(PingDisplayPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("UIPingSubCanvas")).AsSingle().NonLazy();

            Container.Bind<UIServerStatusDisplay>().FromComponentInNewPrefab(ServerStatusDisplayPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("UIServerStatusSubCanvas")).AsSingle().NonLazy();
        }
    }
}
