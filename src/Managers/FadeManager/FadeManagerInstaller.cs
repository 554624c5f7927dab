/*
 * Zenject installer that builds the fader: it creates the fader prefab under the global UI canvas,
 * hands its CanvasGroup and the fade speed only to FadeManager, and binds FadeManager as a single
 * instance created eagerly.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.Managers.FadeManager {
    [CreateAssetMenu(fileName = "FadeManagerInstaller", menuName = "Installers/FadeManagerInstaller")]
    public class FadeManagerInstaller : ScriptableObjectInstaller<FadeManagerInstaller> {
        public int FadeSpeed = 3;

        public GameObject FaderPrefab;

        public override void InstallBindings() {
            Container.Bind<CanvasGroup>().FromComponentInNewPrefab(FaderPrefab).UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform).WhenInjectedInto<FadeManager>();
            Container.BindInstance(FadeSpeed).WhenInjectedInto<FadeManager>();
            Container.BindInterfacesAndSelfTo<FadeManager>().AsSingle().NonLazy();
        }
    }
}
