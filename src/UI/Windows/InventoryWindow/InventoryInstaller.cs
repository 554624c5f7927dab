/*
 * Wires up the inventory window in a Zenject container: it declares every signal the window uses,
 * then binds the model, the replicate handler and the controller as non-lazy singletons, so they
 * exist as soon as the container starts. Each view is looked up on the scene's UIGameCanvas under
 * a named child rather than created. Two separate memory pools build slot views from prefabs, one
 * parented under the window's "Slots" transform and one under the bottom panel view.
 */
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.InventoryWindow.Views;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.InventoryWindow
{
    public class InventoryInstaller : Installer<InventoryInstaller>
    {
        /// <summary>
        /// Prefabs come from bindings with these ids, which must be in the container before this
        /// installer runs, because the two pools at the end instantiate them.
        /// </summary>
        [Inject(Id = "SlotInventory")] public GameObject SlotInventoryPrefab;
        [Inject(Id = "SlotPanel")] public GameObject SlotPanelPrefab;

        public override void InstallBindings()
        {
            // Signals must be declared before anything subscribes to or fires them; the models and
            // views below do both as soon as they are built.
            Container.DeclareSignal<InventoryCursorChangedSignal>();
            Container.DeclareSignal<InventoryHatChangedSignal>();
            Container.DeclareSignal<InventoryShieldChangedSignal>();

            Container.DeclareSignal<InventorySlotChangedSignal>();
            Container.DeclareSignal<InventorySelectionChangedSignal>();
            Container.DeclareSignal<InventorySelectedSlotChangedSignal>();

            Container.DeclareSignal<HatClickSignal>();
            Container.DeclareSignal<ShieldClickSignal>();
            Container.DeclareSignal<EquipmentClickSignal>();
            Container.DeclareSignal<InventoryClickSignal>();
            Container.DeclareSignal<InventoryCloseRequestSignal>();

            // NonLazy makes Zenject build the instance when the container starts;
            // BindInterfacesAndSelfTo also exposes it as IInitializable or IDisposable where it
            // implements them.
            Container
                .BindInterfacesAndSelfTo<InventoryModel>()
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<InventoryReplicateHandler>()
                .AsSingle()
                .NonLazy();

            Container
                .BindInterfacesAndSelfTo<InventoryController>()
                .AsSingle()
                .NonLazy();

            // No scope is set, so this lookup runs on every resolve; it finds the existing
            // component under the "Windows" child and fails if that child is missing, since
            // Transform.Find then returns null.
            Container
                .BindInterfacesAndSelfTo<InventoryView>()
                .FromMethod(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("Windows")
                    .GetComponentInChildren<InventoryView>());

            Container
                .BindInterfacesAndSelfTo<InventoryCursorView>()
                .FromMethod(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("Cursor")
                    .GetComponentInChildren<InventoryCursorView>());

            Container
                .BindInterfacesAndSelfTo<InventoryPanelView>()
                .FromMethod(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("BottomPanel")
                    .GetComponentInChildren<InventoryPanelView>());

            Container
                .BindInterfacesAndSelfTo<InventoryHatView>()
                .FromMethod(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("InventoryHat")
                    .GetComponentInChildren<InventoryHatView>());

            Container
                .BindInterfacesAndSelfTo<InventoryShieldView>()
                .FromMethod(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("InventoryShield")
                    .GetComponentInChildren<InventoryShieldView>());

            // The two pool types, PoolInventory and PoolPanel, share one view class but are
            // different bindings, so each keeps its own prefab and parent.
            Container
                .BindMemoryPool<InventorySlotView, InventorySlotView.PoolInventory>()
                .WithInitialSize(1)
                .FromComponentInNewPrefab(SlotInventoryPrefab)
                .WithGameObjectName("Slot")
                .UnderTransform(x => x.Container.Resolve<InventoryView>().transform.Find("Slots"))
                .NonLazy();

            // The parent is found the same way as the InventoryPanelView binding above, so panel
            // slots spawn inside the panel view's own transform.
            Container
                .BindMemoryPool<InventorySlotView, InventorySlotView.PoolPanel>()
                .WithInitialSize(1)
                .FromComponentInNewPrefab(SlotPanelPrefab)
                .WithGameObjectName("Slot")
                .UnderTransform(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("BottomPanel")
                    .GetComponentInChildren<InventoryPanelView>().transform)
                .NonLazy();
        }
    }
}
