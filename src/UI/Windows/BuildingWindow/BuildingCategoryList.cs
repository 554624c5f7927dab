/*
 * Builds one category button per category each time the building configuration is loaded. It
 * subscribes in Initialize, so a load signal fired before then is not seen here. Each load
 * destroys the old buttons, creates new ones through the factory in GetCategories order, and marks
 * only the first one as selected.
 */
using System.Collections.Generic;
using Game.Managers.BuildingManager;
using Game.UI.Windows.BuildingWindow.Signals;
using Zenject;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingCategoryList : UnityEngine.MonoBehaviour, IInitializable
	{
		private List<BuildingCategoryButton> _buildingCategoryButtons = new List<BuildingCategoryButton>();
		private BuildingCategoryButton.Factory _buildingCategoryButtonFactory;
		private BuildingConfiguration          _buildingConfiguration;
		private SignalBus _signalBus;

		public void Initialize()
		{
			_signalBus.Subscribe<BuildingConfigurationLoadedSignal>(OnBuildingConfigurationLoaded);
		}

		private void OnBuildingConfigurationLoaded()
		{
			var categories = _buildingConfiguration.GetCategories();
			foreach (var button in _buildingCategoryButtons)
			{
				// The old buttons are destroyed rather than pooled, so each load starts from an
				// empty list.
				Destroy(button.gameObject);
			}
			_buildingCategoryButtons.Clear();
			for (var i = 0; i < categories.Length; i++)
			{
				var button = _buildingCategoryButtonFactory.Create(categories[i]);
				// Only index 0 shows as selected, which matches BuildingList showing the first
				// category after a load.
				button.SetSelected(i==0);
				_buildingCategoryButtons.Add(button);
			}
		}

		[Inject]
		public void Construct(BuildingCategoryButton.Factory buildingCategoryButtonFactory, BuildingConfiguration buildingConfiguration, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_buildingConfiguration       = buildingConfiguration;
			_buildingCategoryButtonFactory = buildingCategoryButtonFactory;
		}

		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<BuildingConfigurationLoadedSignal>(OnBuildingConfigurationLoaded);
		}
	}
}
