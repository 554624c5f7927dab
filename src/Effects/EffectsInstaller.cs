/*
 * Zenject installer asset that wires the effects layer. It binds a pool of Rope components built
 * from RopePrefab, adds the FX player bindings through FXPlayerInstaller, and binds
 * PostProcessingManager with the scene's post-process volumes.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Effects
{
    [CreateAssetMenu(fileName = "EffectsInstaller", menuName = "Installers/EffectsInstaller")]
    public class EffectsInstaller : ScriptableObjectInstaller<EffectsInstaller>
    {
        public GameObject[] FXPlayablePrefabs;
        public GameObject RopePrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<Rope, Rope.Pool>()
                .WithInitialSize(1)
                .FromNewComponentOnNewPrefab(RopePrefab);

            // These two instances are visible only to FXPlayerInstaller, where they fill its
            // injected TransformGroup and PrefabList fields before it installs.
            Container.BindInstance(Container.DefaultParent).WhenInjectedInto<FXPlayerInstaller>();
            Container.BindInstance(FXPlayablePrefabs).WhenInjectedInto<FXPlayerInstaller>();

            FXPlayerInstaller.Install(Container);

            // Volumes are collected once, when the bindings install, so volumes loaded later are
            // never handed to the manager.
            Container.BindInstance(Object.FindObjectsOfType<PostProcessVolume>())
                .WhenInjectedInto<PostProcessingManager>();
            // NonLazy creates the manager immediately, so its constructor applies the quality
            // setting to the volumes at startup.
            Container.BindInterfacesAndSelfTo<PostProcessingManager>().AsSingle().NonLazy();
        }
    }
}
