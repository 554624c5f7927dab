/*
 * Fills the building list with one pooled button per definition in the selected category and
 * tracks which button is selected. A configuration load shows the first category, and
 * CategorySelectSignal shows the chosen one. ShowCategory despawns the old buttons, spawns new
 * ones in GetByCategory order, selects the first, and fires BuildingItemSelectedSignal with its
 * definition for the recipe lock and the recipe button to pick up.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.BuildingManager;
using Game.UI.Windows.BuildingWindow.Signals;
using Zenject;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingList : UnityEngine.MonoBehaviour, IInitializable
	{
		private readonly List<BuildingButton> _currentButtons = new List<BuildingButton>();
		private BuildingButton.Pool        _buttonFactory;
		private BuildingConfiguration _configuration;
		private string                _currentCategory;

		private BuildingButton _currentSelectedButton;
		private SignalBus _signalBus;

		public void Initialize()
		{
			_signalBus.Subscribe<CategorySelectSignal>(OnCategorySelected);
			_signalBus.Subscribe<BuildingConfigurationLoadedSignal>(OnBuildingConfigurationLoaded);
		}

		private void OnBuildingConfigurationLoaded()
		{ 
			ShowCategory(_configuration.GetCategories()[0]);
		}

		[Inject]
		public void Construct(BuildingButton.Pool buttonFactory, BuildingConfiguration configuration, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_configuration = configuration;
			_buttonFactory = buttonFactory;
		}

		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<CategorySelectSignal>(OnCategorySelected);
			_signalBus?.TryUnsubscribe<BuildingConfigurationLoadedSignal>(OnBuildingConfigurationLoaded);
		}

		private void OnCategorySelected(CategorySelectSignal signal)
		{
			ShowCategory(signal.Category);
		}

		private void ShowCategory(string category)
		{
			// Selecting the category that is already shown does nothing, so the current selection
			// is kept.
			if (_currentCategory != category)
			{
				_currentCategory = category;
				Clear();
				foreach (var d in _configuration.GetByCategory(category))
				{
					var button = _buttonFactory.Spawn(d);
					// Moving each spawned button to the end keeps the sibling order the same as
					// the spawn order, including for buttons reused from the pool.
					button.transform.SetAsLastSibling();
					button.OnButtonClick += OnButtonSelected;
					button.Deselect();
					_currentButtons.Add(button);
				}
				// The category must hold at least one definition, because index 0 is read
				// directly.
				_currentButtons[0].Select();
				_currentSelectedButton = _currentButtons[0];
				_signalBus.Fire(new BuildingItemSelectedSignal{BuildingDef = _currentSelectedButton.GetBuildingDef()});
			}
		}

		private void OnButtonSelected(BuildingButton obj)
		{
			// Clicking the button that is already selected fires nothing.
			if (_currentSelectedButton != obj)
			{
				if(_currentSelectedButton != null)
					_currentSelectedButton.Deselect();
				_currentSelectedButton = obj;
				_currentSelectedButton.Select();
				_signalBus.Fire(new BuildingItemSelectedSignal{BuildingDef = obj.GetBuildingDef()});
			}
		}

		private void Clear()
		{
			foreach (var ui in _currentButtons) _buttonFactory.Despawn(ui);
			_currentButtons.Clear();
		}

		public string GetCurrentCategory()
		{
			return _currentCategory;
		}
	}
}
