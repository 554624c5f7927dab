/*
 * Rebuilds the price rows of a building button whenever its definition changes. The old rows go
 * back to the pool, and one pooled row is spawned for each entry in the definition's Price, in
 * list order. The rows are kept in _currentItems so that the next change can return them to the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonPriceList : MonoBehaviour
	{
		private readonly List<BuildingButtonPriceItem> _currentItems = new List<BuildingButtonPriceItem>();
		private BuildingButton                 _buildingButton;
		private BuildingButtonPriceItem.Pool   _buildingButtonPriceItemPool;

		[Inject]
		public void Construct(BuildingButton buildingButton, BuildingButtonPriceItem.Pool buildingButtonPriceItemPool)
		{
			_buildingButtonPriceItemPool = buildingButtonPriceItemPool;
			_buildingButton              = buildingButton;
			_buildingButton.BuildingDefChanged += BuildingDefChanged;
		}

		private void BuildingDefChanged(BuildingDef obj)
		{
			Clear();
			foreach (var priceItem in obj.Price)
				_currentItems.Add(_buildingButtonPriceItemPool.Spawn(priceItem));
			// Recalculates this list's rect transforms after the set of rows has changed.
			GetComponent<RectTransform>().ForceUpdateRectTransforms();
		}

		private void Clear()
		{
			foreach (var item in _currentItems)
			{
				_buildingButtonPriceItemPool.Despawn(item);
			}
			_currentItems.Clear();
		}

		private void OnDestroy()
		{
			_buildingButton.BuildingDefChanged -= BuildingDefChanged;
		}
	}
}
