/*
 * Installer asset, creatable from the editor menu, that declares SaveSignal and binds the
 * PlayerPrefs settings object set in the inspector. It registers PlayerPrefsSaveManager as one
 * eager instance, reachable by its own type and every interface it implements.
 */
using Game.Managers.SaveManager.PlayerPrefsManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.SaveManager {
    [CreateAssetMenu(fileName = "SaveManagerInstaller", menuName = "Installers/SaveManagerInstaller")]
    public class SaveManagerInstaller : ScriptableObjectInstaller<SaveManagerInstaller> {
        public PlayerPrefsSaveManager.Settings PlayerPrefsSettings;
        
        public override void InstallBindings() {
            Container.DeclareSignal<SaveSignal>();

            Container.BindInstances(PlayerPrefsSettings);
            
            Container.BindInterfacesAndSelfTo<PlayerPrefsSaveManager>().AsSingle()
                     .NonLazy();
        }
    }
}
