/*
 * Installer asset whose inspector fields supply the PlayableAudio prefab and the two mixer groups.
 * It binds the pool, the mixers and a single AudioManager that is built at startup.
 */
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Game.Managers.AudioManager
{
    [CreateAssetMenu(fileName = "AudioManagerInstaller", menuName = "Installers/AudioManagerInstaller")]
    public class AudioManagerInstaller : ScriptableObjectInstaller<AudioManagerInstaller>
    {
        public AudioMixerGroup MusicMixer;
        public GameObject PlayablePrefab;
        public AudioMixerGroup SoundMixer;

        public override void InstallBindings()
        {
            // Pre-creates 10 PlayableAudio instances from the prefab.
            Container.BindMemoryPool<PlayableAudio, PlayableAudio.Pool>()
                .WithInitialSize(10)
                .FromNewComponentOnNewPrefab(PlayablePrefab);

            // The ids and the WhenInjectedInto condition must match the Inject attributes on
            // AudioManager's constructor, or its mixer parameters cannot be resolved.
            Container.BindInstance(SoundMixer).WithId("SoundMixer").WhenInjectedInto<AudioManager>();
            Container.BindInstance(MusicMixer).WithId("MusicMixer").WhenInjectedInto<AudioManager>();
            Container.BindInterfacesAndSelfTo<AudioManager>().AsSingle().NonLazy();
        }
    }
}
