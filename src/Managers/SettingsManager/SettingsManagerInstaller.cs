/*
 * Declares the settings signal and binds one eagerly created SettingsManager, also as
 * IInitializable so Zenject calls its Initialize.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.SettingsManager
{
    [CreateAssetMenu(fileName = "SettingsManagerInstaller", menuName = "Installers/SettingsManagerInstaller")]
    public class SettingsManagerInstaller : ScriptableObjectInstaller<SettingsManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<SettingsUpdatedSignal>();
            Container.BindInterfacesAndSelfTo<SettingsManager>().AsSingle().NonLazy();
        }
    }
}
