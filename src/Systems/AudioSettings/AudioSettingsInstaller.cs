/*
 * Binds AudioSettings as a single instance under itself and IInitializable, so Zenject runs its
 * Initialize, and declares the AudioSettingsUpdatedSignal it fires.
 */
using Game.Systems.AudioSettings.Signals;
using UnityEngine;
using Zenject;

namespace Game.Systems.AudioSettings
{
    [CreateAssetMenu(fileName = "AudioSettingsInstaller", menuName = "Installers/AudioSettingsInstaller")]
    public class AudioSettingsInstaller : ScriptableObjectInstaller<AudioSettingsInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<Game.Systems.AudioSettings.AudioSettings>().AsSingle();
            Container.DeclareSignal<AudioSettingsUpdatedSignal>();
        }
    }
}
