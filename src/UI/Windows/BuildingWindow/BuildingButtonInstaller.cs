/*
 * For each building button, binds the BuildingButton and BuildingButtonIcon components found on
 * the container's default parent, plus a memory pool that instantiates PriceItemPrefab rows under
 * that parent's BuildingButtonPriceList. AsCached gives one instance per container, and NonLazy
 * resolves them when the bindings are installed.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonInstaller : MonoInstaller<BuildingButtonInstaller>
	{
		public GameObject PriceItemPrefab;

		public override void InstallBindings()
		{
			Container.Bind<BuildingButton>().FromMethod(x => x.Container.DefaultParent.GetComponent<BuildingButton>()).AsCached().NonLazy();
			Container.Bind<BuildingButtonIcon>().FromMethod(x => x.Container.DefaultParent.GetComponentInChildren<BuildingButtonIcon>()).AsCached().NonLazy();
			// The price rows of this button, under its own price list.
			Container.BindMemoryPool<BuildingButtonPriceItem, BuildingButtonPriceItem.Pool>().FromComponentInNewPrefab(PriceItemPrefab)
				.UnderTransform(x => x.Container.DefaultParent.GetComponentInChildren<BuildingButtonPriceList>().transform);
		}
	}
}
