/*
 * Registers the notification manager as one shared instance, plus a pool of notification items
 * built from the injected prefab. The pool creates five items up front and parents them under the
 * layout's "Notifiers" child.
 */
using Game.UI.GameCanvas;
using Game.UI.Layouts;
using UnityEngine;
using Zenject;

namespace Game.UI.Notify
{
    public class UINotifyInstaller : Installer<UINotifyInstaller>
    {
        [Inject]
        public GameObject InventoryNotifyItemPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UINotifyManager>().AsSingle();
            Container.BindMemoryPool<UINotifyItem, UINotifyItem.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(InventoryNotifyItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform.Find("Notifiers"));
        }
    }
}
