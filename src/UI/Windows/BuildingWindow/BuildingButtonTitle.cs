/*
 * Shows the localized header of the button's building followed by "[count/limit]", such as "Header
 * [2/4]". Definition changes, child-count resets and child-count updates for the same entity type
 * all re-run BuildingDefChanged. That method re-reads the count from ChildManager instead of
 * taking it from the signal.
 */
using Game.Managers.ChildManager;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonTitle : MonoBehaviour
	{
		private BuildingButton       _buildingButton;
		private ChildManager         _childManager;
		private BuildingDef          _def;
		private LocalizationSystem   _localizationSystem;
		private TextMeshProUGUI      _text;
		private SignalBus _signalBus;
		
		[Inject]
		public void Construct(BuildingButton buildingButton, LocalizationSystem localizationSystem, ChildManager childManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_childManager = childManager;
			_localizationSystem = localizationSystem;
			_buildingButton     = buildingButton;
			_buildingButton.BuildingDefChanged += BuildingDefChanged;
			_text                              = GetComponentInChildren<TextMeshProUGUI>();
			_signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
			_signalBus.Subscribe<ChildCountResetSignal>(OnChildCountReset);
		}
		
		private void OnChildCountReset()
		{
			// A reset that arrives before any definition was set is skipped. Otherwise the stored
			// definition is redrawn.
			if (_def != null)
				BuildingDefChanged(_def);
		}

		private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
		{
			// Updates for other entity types leave the title unchanged.
			if (_def != null && _def.EntityType == signal.EntityType)
				BuildingDefChanged(_def);
		}

		private void BuildingDefChanged(BuildingDef obj)
		{
			// Stored so that the signal handlers can redraw with the same definition.
			_def = obj;
			_text.text =
				$"{_localizationSystem._(obj.Header)} [{_childManager.GetChildCount(_def.EntityType, true)}/{_def.Limit}]";
		}

		private void OnDestroy()
		{
			_buildingButton.BuildingDefChanged -= BuildingDefChanged;
			_signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
			_signalBus?.TryUnsubscribe<ChildCountResetSignal>(OnChildCountReset);
		}
	}
}
