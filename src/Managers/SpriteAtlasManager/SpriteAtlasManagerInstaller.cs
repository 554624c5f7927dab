/*
 * Zenject installer asset that registers SpriteLoader and AtlasManager as single instances under
 * their interfaces and own types. NonLazy builds both with the container, so AtlasManager's atlas
 * hook exists from startup.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.SpriteAtlasManager
{
    [CreateAssetMenu(fileName = "SpriteAtlasManagerInstaller", menuName = "Installers/SpriteAtlasManagerInstaller" )]
    public class SpriteAtlasManagerInstaller : ScriptableObjectInstaller<SpriteAtlasManagerInstaller>
    {
        public override void InstallBindings() 
        {
            Container.BindInterfacesAndSelfTo<SpriteLoader>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<AtlasManager>().AsSingle().NonLazy();
        }
    }
}
