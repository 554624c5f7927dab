/*
 * Wires the shop UI into the container: it declares the two shop signals and instantiates the shop
 * window prefab under the game canvas child named "Windows". It then binds the window's child
 * components by looking them up inside that single instance. Those lookups resolve ShopWindow, so
 * they depend on its binding. NonLazy makes the window and components get created when the
 * container starts, not on first use. The button pool, price slot pool and category button factory
 * create their objects under fixed paths inside the window.
 */
using Game.UI.GameCanvas;
using Game.UI.Windows.ShopWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow {
    /// <summary>
    /// Bind the shop window and components.
    /// </summary>
    public class ShopWindowInstaller : Installer<ShopWindowInstaller> {
        /// <summary>
        /// These prefabs are injected by id, so bindings with these exact ids must exist in a
        /// parent container.
        /// </summary>
        [Inject(Id = "ShopButtonPrefab")] public GameObject ButtonPrefab;
        [Inject(Id = "ShopCategoryButtonPrefab")] public GameObject CategoryButtonPrefab;
        [Inject(Id = "ShopPriceSlotPrefab")] public GameObject PriceSlotPrefab;
        [Inject(Id = "ShopWindowPrefab")] public GameObject WindowPrefab;

        /// <summary>
        /// Declare signals and bind components.
        /// </summary>
        public override void InstallBindings() {
            // Signals
            Container.DeclareSignal<ShopCategorySelectSignal>();
            Container.DeclareSignal<ShopItemSelectedSignal>();

            // Window
            Container.BindInterfacesAndSelfTo<ShopWindow>().FromComponentInNewPrefab(WindowPrefab).UnderTransform((context) => context.Container.Resolve<UIGameCanvas>().transform.Find("Windows")).AsSingle()
                .NonLazy();
            // FromMethod creates nothing new. It returns the first ShopList found under the window
            // instance.
            Container.BindInterfacesAndSelfTo<ShopList>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopList>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ShopCategoryList>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopCategoryList>()).AsSingle()
                .NonLazy();

            // Each pooled button is built from its own context prefab and resolved from that
            // subcontainer. It is parented under the list's "Scroll View/Viewport/Content" child.
            Container.BindMemoryPool<ShopButton, ShopButton.Pool>().FromSubContainerResolve().ByNewContextPrefab(ButtonPrefab).UnderTransform((context) =>
                context.Container.Resolve<ShopList>().transform.Find("Scroll View/Viewport/Content"));

            // Components
            Container.BindInterfacesAndSelfTo<ShopRecipeIcon>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipeIcon>()).AsSingle().NonLazy();
            // The icon, name, description, price and slider bindings all reuse the single
            // instances already placed in the window prefab.
            Container.BindInterfacesAndSelfTo<ShopRecipeName>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipeName>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ShopRecipeDescription>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipeDescription>()).AsSingle()
                .NonLazy();
            Container.BindInterfacesAndSelfTo<ShopRecipePrice>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipePrice>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ShopRecipeSlider>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipeSlider>()).AsSingle().NonLazy();

            // The factory takes one string per category button and parents each new button
            // directly under the category list.
            Container.BindFactory<string, ShopCategoryButton, ShopCategoryButton.Factory>().FromComponentInNewPrefab(CategoryButtonPrefab).UnderTransform((context) =>
                context.Container.Resolve<ShopCategoryList>().transform);

            // Pooled price slots are placed under the window's "RightPanel/Price" child.
            Container.BindMemoryPool<ShopRecipePriceItem, ShopRecipePriceItem.Pool>().FromComponentInNewPrefab(PriceSlotPrefab).UnderTransform(
                (context) => context.Container.Resolve<ShopWindow>().transform.Find("RightPanel/Price"));
            
            // The purchase button is also taken from inside the window instance.
            Container.BindInterfacesAndSelfTo<ShopRecipeButton>().FromMethod((context) => context.Container.Resolve<ShopWindow>().GetComponentInChildren<ShopRecipeButton>()).AsSingle().NonLazy();
        }
    }
}
