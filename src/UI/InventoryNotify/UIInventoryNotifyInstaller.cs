/*
 * Sets up the inventory notification feature. It declares NotifySignal, binds the manager as a
 * single instance, and sets up a pool of item views built from the injected prefab under the
 * layout's "InventoryNotifiers" child. It creates the heartstone handler non-lazily, so that
 * handler's constructor subscription is live before any signal fires.
 */
using Game.UI.GameCanvas;
using Game.UI.InventoryNotify.Handlers;
using Game.UI.Layouts;
using UnityEngine;
using Zenject;

namespace Game.UI.InventoryNotify
{
    public class UIInventoryNotifyInstaller : Installer<UIInventoryNotifyInstaller>
    {
        [Inject] public GameObject InventoryNotifyItemPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<NotifySignal>();

            Container.BindInterfacesAndSelfTo<UIInventoryNotifyManager>().AsSingle();
            // Five views are built up front.
            Container.BindMemoryPool<UIInventoryNotifyItem, UIInventoryNotifyItem.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(InventoryNotifyItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform.Find("InventoryNotifiers"));
            
            // Handlers for notifies
            Container.BindInterfacesAndSelfTo<HeartstoneNotifyHandler>().AsSingle().NonLazy();
        }
    }
}
