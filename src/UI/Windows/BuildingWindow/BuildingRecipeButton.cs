/*
 * Drives the button that starts building the selected definition. A selection signal stores the
 * definition and sets interactable from IBuildingManager.IsCanBuild. Later availability signals
 * for the same entity type override that value. A click asks the manager to start building and
 * hides BuildingWindow only if the manager accepts.
 */
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.BuildingManager.Signals;
using Game.UI.Windows.BuildingWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingRecipeButton : MonoBehaviour
	{
		private IBuildingManager _buildingManager;
		private Button           _button;
		private BuildingDef      _currentDef;
		private SignalBus        _signalBus;
		private WindowManager    _windowManager;

		[Inject]
		public void Construct(IBuildingManager buildingManager, WindowManager windowManager, SignalBus signalBus)
		{
			_signalBus     = signalBus;
			_windowManager = windowManager;
			_buildingManager  = buildingManager;
			_signalBus.Subscribe<BuildingItemSelectedSignal>(OnItemSelected);
			_signalBus.Subscribe<BuildingAviabilityChangedSignal>(OnAviabilityChanged);
			_button = GetComponent<Button>();
			_button.onClick.AddListener(OnButtonClick);
		}

		private void OnButtonClick()
		{
			// The click does nothing while the button is disabled, and the window stays open if
			// the request is refused.
			if (_button.interactable && _buildingManager.RequestStartBuilding(_currentDef))
			{
				_windowManager.Hide<BuildingWindow>();
			}
		}

		private void OnAviabilityChanged(BuildingAviabilityChangedSignal signal)
		{
			// Until a building is selected, any availability signal disables the button. After
			// that, only signals for the selected entity type apply.
			if (_currentDef != null)
			{
				if (signal.EntityType == _currentDef.EntityType)
					_button.interactable = signal.Aviable;
			}
			else
				_button.interactable = false;
		}

		private void OnItemSelected(BuildingItemSelectedSignal signal)
		{
			_currentDef = signal.BuildingDef;
			CheckAviability();
		}

		private void CheckAviability()
		{
			_button.interactable = _buildingManager.IsCanBuild(_currentDef);
		}

		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnItemSelected);
			_signalBus?.TryUnsubscribe<BuildingAviabilityChangedSignal>(OnAviabilityChanged);
		}
	}
}
