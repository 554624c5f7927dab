/*
 * Installer asset that declares SceneUnloadSignal and binds Zenject factories for
 * SceneLoaderCommand and each of its state types. It registers SceneManager as an eager singleton,
 * so its Initialize, Tick and Dispose run through the interfaces it implements.
 */
using Game.Managers.SceneManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.SceneManager {
    [CreateAssetMenu(fileName = "SceneManagerInstaller", menuName = "Installers/SceneManagerInstaller")]
    public class SceneManagerInstaller : ScriptableObjectInstaller<SceneManagerInstaller> {
        public string KernelScene;

        public override void InstallBindings() {
            Container.DeclareSignal<SceneUnloadSignal>();

            Container.BindFactory<string, SceneLoaderCommand, SceneLoaderCommand.Factory>();
            Container.BindFactory<States.CommandStateInitialized, States.CommandStateInitialized.Factory>();
            Container.BindFactory<States.CommandStateFadeIn, States.CommandStateFadeIn.Factory>();
            Container.BindFactory<States.CommandStateFadeOut, States.CommandStateFadeOut.Factory>();
            Container.BindFactory<string, States.CommandStateLoad, States.CommandStateLoad.Factory>();
            Container.BindFactory<States.CommandStateUnload, States.CommandStateUnload.Factory>();

            Container.BindInterfacesAndSelfTo<SceneManager>().AsSingle().NonLazy();
            // The kernel scene name is bound only for SceneManager, so this bare string is not
            // injected into other string parameters.
            Container.BindInstance(KernelScene).WhenInjectedInto<SceneManager>();
        }
    }
}
