/*
 * Shows a lock overlay on a building button when its building can't be placed, with a localized
 * reason. The building is locked when its count has reached the limit or when the current level is
 * below the required one. The overlay starts hidden. Every definition change, every level update
 * and each child-count update for the same entity type recomputes the state in UpdateState.
 */
using Game.Managers.ChildManager;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using BuildingDef = Game.Managers.BuildingManager.BuildingConfiguration.BuildingDef;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonLock : MonoBehaviour
	{
		private BuildingButton _buildingButton;
		private ChildManager         _childManager;
		private LevelManager         _levelManager;
		private Text                 _text;
		private LocalizationSystem _localizationSystem;
		private BuildingDef _buildingDef;
		private LevelUpdatedSignal _levelUpdatedSignal;
		private ChildCountUpdatedSignal _childCountUpdatedSignal;
		private SignalBus _signalBus;
		
		[Inject]
		public void Construct(LocalizationSystem localizationSystem,BuildingButton buildingButton, LevelManager levelManager, ChildManager childManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_levelManager = levelManager;
			_childManager = childManager;
			_buildingButton = buildingButton;
			_buildingButton.BuildingDefChanged += BuildingDefChanged;
			_localizationSystem = localizationSystem;
			_text = GetComponentInChildren<Text>();
			_signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountChanged);
			_signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
			// Stays hidden until the first definition arrives and UpdateState decides whether it
			// is shown.
			gameObject.SetActive(false);
		}
		
		private void BuildingDefChanged(BuildingDef obj)
		{
			_buildingDef = obj;
			UpdateState();
		}

		private void OnDestroy()
		{
			_buildingButton.BuildingDefChanged -= BuildingDefChanged;
			_signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountChanged);
			_signalBus?.TryUnsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
		}

		private void UpdateState()
		{
			// Example: with Limit 5 and 5 built, limitLock holds. With 4 built, current level 2
			// and a required Level of 3, only levelLock holds. When both hold, the limit text
			// wins.
			var limitLock = _buildingDef.Limit <= _childManager.GetChildCount(_buildingDef.EntityType, true);
			var levelLock  = _levelManager.GetCurrentLevel() < _buildingDef.Level;
			gameObject.SetActive(limitLock || levelLock);
			if (limitLock)
				_text.text = _localizationSystem._("ui.building.button.lock.limit");
			else if (levelLock)
				_text.text = _localizationSystem._("ui.building.button.lock.level", _buildingDef.Level.ToString());
		}

		/// <summary>
		/// A level change can affect any building, so every level update recomputes the state
		/// without filtering.
		/// </summary>
		private void OnLevelUpdated(LevelUpdatedSignal signal)
		{
			UpdateState();
		}

		private void OnChildCountChanged(ChildCountUpdatedSignal signal)
		{
			if(_buildingDef != null && _buildingDef.EntityType == signal.EntityType)
				UpdateState();
		}
	}
}
