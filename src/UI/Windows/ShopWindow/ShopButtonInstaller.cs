/*
 * Wires up one shop button's own container. The ShopButton and ShopButtonIcon resolve from
 * components already on the container's default parent, and a pool builds price rows from
 * PriceItemPrefab.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonInstaller : MonoInstaller<ShopButtonInstaller>
    {
        public GameObject PriceItemPrefab;

        public override void InstallBindings()
        {
            // NonLazy resolves the binding during install, and AsCached gives every injection the
            // same component.
            Container.Bind<ShopButton>().FromMethod(x => x.Container.DefaultParent.GetComponent<ShopButton>())
                .AsCached()
                .NonLazy();
            Container.Bind<ShopButtonIcon>().FromMethod(x => x.Container.DefaultParent.GetComponentInChildren<ShopButtonIcon>())
                .AsCached()
                .NonLazy();
            // The price rows of this button, under its own price list.
            Container.BindMemoryPool<ShopButtonPriceItem, ShopButtonPriceItem.Pool>().FromComponentInNewPrefab(PriceItemPrefab)
                .UnderTransform(x => x.Container.DefaultParent.GetComponentInChildren<ShopButtonPriceList>().transform);
        }
    }
}
