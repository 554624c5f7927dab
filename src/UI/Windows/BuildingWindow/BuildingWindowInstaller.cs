/*
 * Wires the building window into the container. It declares the window's two signals and
 * instantiates the window prefab under the game canvas's "Windows" child. It then exposes child
 * components of that single instance as singletons and binds a button pool, a category button
 * factory and a price row pool, each parented by path. Most bindings resolve BuildingWindow or
 * BuildingList, so they all depend on the window prefab binding.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.BuildingWindow.Signals;
    using UnityEngine;
    using Zenject;

    public class BuildingWindowInstaller : Installer<BuildingWindowInstaller>
    {
        /// <summary>
        /// The prefabs arrive by identifier from the enclosing container, so each Id must match a
        /// binding there.
        /// </summary>
        [Inject(Id = "BuildingButtonPrefab")]
        public GameObject ButtonPrefab;

        [Inject(Id = "BuildingCategoryButtonPrefab")]
        public GameObject CategoryButtonPrefab;

        [Inject(Id = "BuildingPriceSlotPrefab")]
        public GameObject PriceSlotPrefab;
        
        [Inject(Id = "BuildingWindowPrefab")]
        public GameObject WindowPrefab;

        public override void InstallBindings()
        {
            // Zenject needs a signal declared before anything subscribes to it or fires it, and
            // the recipe components subscribe to BuildingItemSelectedSignal in their Construct
            // methods.
            Container.DeclareSignal<CategorySelectSignal>();
            Container.DeclareSignal<BuildingItemSelectedSignal>();
            
            // NonLazy creates the window when the container starts rather than on first request.
            // The prefab is parented to the canvas child found by the path "Windows".
            Container.BindInterfacesAndSelfTo<BuildingWindow>().FromComponentInNewPrefab(WindowPrefab).UnderTransform(x => x.Container.Resolve<UI.GameCanvas.UIGameCanvas>().transform.Find("Windows")).AsSingle().NonLazy();
            // FromMethod returns components that already exist inside the window instance instead
            // of creating new ones, and GetComponentInChildren returns the first match below the
            // window.
            Container.BindInterfacesAndSelfTo<BuildingList>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingList>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingCategoryList>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingCategoryList>()).AsSingle().NonLazy();
            // Each button is built from its own context prefab, whose subcontainer supplies the
            // component, and is parented to the list's "Scroll View/Viewport/Content" path.
            Container.BindMemoryPool<BuildingButton, BuildingButton.Pool>().FromSubContainerResolve().ByNewContextPrefab(ButtonPrefab).UnderTransform(x => x.Container.Resolve<BuildingList>().transform.Find("Scroll View/Viewport/Content"));
            Container.BindInterfacesAndSelfTo<BuildingRecipeIcon>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeIcon>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeName>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeName>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeZoneRequire>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeZoneRequire>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeDescription>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeDescription>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipePrice>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipePrice>()).AsSingle().NonLazy();
            // The factory takes one string argument, and created buttons go directly under the
            // category list's transform.
            Container.BindFactory<string, BuildingCategoryButton, BuildingCategoryButton.Factory>().FromComponentInNewPrefab(CategoryButtonPrefab).UnderTransform(x => x.Container.Resolve<BuildingCategoryList>().transform);
            // Price rows spawned by BuildingRecipePrice are parented to the window's
            // "RightPanel/Price" path.
            Container.BindMemoryPool<BuildingRecipePriceItem, BuildingRecipePriceItem.Pool>().FromComponentInNewPrefab(PriceSlotPrefab).UnderTransform(x => x.Container.Resolve<BuildingWindow>().transform.Find("RightPanel/Price"));
            Container.BindInterfacesAndSelfTo<BuildingRecipeButton>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeButton>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeLock>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeLock>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeLimitLock>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeLimitLock>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingRecipeAuthLock>().FromMethod(x => x.Container.Resolve<BuildingWindow>().GetComponentInChildren<BuildingRecipeAuthLock>()).AsSingle().NonLazy();
        }
    }
}
