/*
 * Installs the unlocked-content feature. It declares the reload signal and creates
 * UnlockedConfiguration eagerly, so that it listens from startup. It takes the existing
 * WillUnlockedWindow and UnlockedContent from under UIGameCanvas, and it sets up a recipe pool
 * whose items are instantiated from the injected prefab under UnlockedContent.
 */
using Game.Managers.GameManager;
using Game.UI.GameCanvas;
using Zenject;
using UnityEngine;

namespace Game.UI.Windows.WillUnlockedWindow
{
    public class WillUnlockedInstaller : Installer<WillUnlockedInstaller>
    {

        [Inject]
        public GameObject WillUnlockedRecipePrefab;
        
        public override void InstallBindings()
        {
            Container.DeclareSignal<UnlockedConfigurationLoadedSignal>();


            Container.BindInterfacesAndSelfTo<UnlockedConfiguration>().AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<WillUnlockedWindow>().FromResolveGetter<UIGameCanvas, WillUnlockedWindow>(x => x.GetComponentInChildren<WillUnlockedWindow>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UnlockedContent>().FromResolveGetter<UIGameCanvas, UnlockedContent>(x => x.GetComponentInChildren<UnlockedContent>()).AsSingle().NonLazy();

            // Three recipe entries are instantiated when the pool is created.
            Container.BindMemoryPool<WillUnlockedRecipe, WillUnlockedRecipe.Pool>()
                .WithInitialSize(3)
                .FromComponentInNewPrefab(WillUnlockedRecipePrefab)
                .UnderTransform(x => x.Container.Resolve<UnlockedContent>().transform);
        }
    }
}
