/*
 * Keeps a "count/limit" text, such as "3/5", for the building definition that the owning button
 * shows. On a definition change or a reset signal, the count is read from ChildManager. On an
 * update signal for the same entity type, it is taken straight from the signal's Count. Construct
 * wires up both the button event and the signal bus, and OnDestroy unhooks them.
 */
using Game.Managers.ChildManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonLimit : MonoBehaviour
	{
		private ChildManager         _childManager;
		private BuildingButton       _buildingButton;
		private Text                 _text;
		private BuildingDef _buildingDef;
		private SignalBus _signalBus;
		
		[Inject]
		public void Construct(BuildingButton buildingButton, ChildManager childManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_childManager = childManager;
			_buildingButton = buildingButton;
			_buildingButton.BuildingDefChanged += BuildingDefChanged;
			_text = GetComponentInChildren<Text>();
			_signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
			_signalBus.Subscribe<ChildCountResetSignal>(OnChildCountReset);
		}
		
		private void OnChildCountReset()
		{
			// A reset signal can arrive before any definition has been set, and without this check
			// _buildingDef would be dereferenced while null.
			if (_buildingDef != null)
				_text.text = string.Format($"{_childManager.GetChildCount(_buildingDef.EntityType, true)}/{_buildingDef.Limit}");
		}

		private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
		{
			// Updates for other entity types are ignored, so each button reacts only to its own
			// building.
			if (_buildingDef != null && _buildingDef.EntityType == signal.EntityType)
				_text.text = string.Format($"{signal.Count}/{_buildingDef.Limit}");
		}
	
		private void BuildingDefChanged(BuildingDef obj)
		{
			_buildingDef = obj;
			_text.text        = string.Format($"{_childManager.GetChildCount(obj.EntityType, true)}/{obj.Limit}");
		}

		private void OnDestroy()
		{
			if (_buildingButton != null)
				_buildingButton.BuildingDefChanged -= BuildingDefChanged;
			_signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
			_signalBus?.TryUnsubscribe<ChildCountResetSignal>(OnChildCountReset);
		}
	}
}
