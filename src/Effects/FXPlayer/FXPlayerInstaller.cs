/*
 * Subinstaller for the FX player. It takes the prefab array and parent Transform injected into its
 * fields, binds a single CustomPrefabPool built with those pool settings and that Transform, and
 * binds FXPlayer with its interfaces so that Zenject drives its Initialize, Tick and Dispose.
 */
using Game.Helpers;
using UnityEngine;
using Zenject;

namespace Game.Effects.FXPlayer
{
    internal class FXPlayerInstaller : Installer<FXPlayerInstaller>
    {
        [Inject]
        public GameObject[] PrefabList;
        
        [Inject]
        public Transform TransformGroup;
        
        public override void InstallBindings()
        {
            // Rebinding the array in this container makes it available to the FXPlayer
            // constructor.
            Container.BindInstance(PrefabList);
            Container.Bind<CustomPrefabPool<FXPlayable.Settings, FXPlayable>>().AsSingle()
                .WithArguments(new MemoryPoolSettings
                {
                    ExpandMethod = PoolExpandMethods.OneAtATime,
                    InitialSize = 10
                }, TransformGroup);
                Container.BindInterfacesAndSelfTo<FXPlayer>().AsSingle();
        }
    }
}
