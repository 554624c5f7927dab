/*
 * Wires one craft button's own subcontainer. CraftButton and CraftButtonIcon resolve to the
 * components already on the button's root and are created eagerly. Price rows come from a pool
 * that instantiates PriceItemPrefab.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonInstaller : MonoInstaller<CraftButtonInstaller>
    {
        public GameObject PriceItemPrefab;

        public override void InstallBindings()
        {
            // AsCached keeps this single instance, so every view injected with CraftButton in this
            // container listens to the same button.
            Container
                .Bind<CraftButton>()
                .FromMethod(x => x.Container.DefaultParent.GetComponent<CraftButton>()).AsCached().NonLazy();

            Container
                .Bind<CraftButtonIcon>()
                .FromMethod(x => x.Container.DefaultParent.GetComponentInChildren<CraftButtonIcon>()).AsCached()
                .NonLazy();

            // The price rows of this button, under its own price list.
            Container
                .BindMemoryPool<CraftButtonPriceItem, CraftButtonPriceItem.Pool>()
                .FromComponentInNewPrefab(PriceItemPrefab)
                .UnderTransform(x => x.Container.DefaultParent.GetComponentInChildren<CraftButtonPriceList>().transform);
        }
    }
}
