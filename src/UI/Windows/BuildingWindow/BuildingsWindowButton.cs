/*
 * Toolbar button that toggles the building window and raises a notice flag when buildings become
 * available. Each entity type raises the flag only the first time an availability signal marks it
 * available. A click or a switch to the Gameplay state lowers the flag. Opening the window cancels
 * the building cursor and hides the inventory, team and map windows.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using System;
    using System.Collections.Generic;
    using Game.Managers.BuildingManager;
    using Game.Managers.BuildingManager.Interfaces;
    using Game.Managers.BuildingManager.Signals;
    using Game.Managers.GameManager;
    using Game.Managers.GameManager.Signals;
    using Game.UI.Windows.InventoryWindow.Views;
    using Game.UI.Windows.MapWindow;
    using Game.UI.Windows.TeamWindow;
    using ServerDefinitions;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class BuildingsWindowButton : MonoBehaviour
    {
        /// <summary>
        /// Types that have already raised the flag. Nothing here clears this set, so a type that
        /// turns unavailable and then available again does not raise the flag a second time.
        /// </summary>
        private readonly HashSet<EntityType> _flaggedTypes = new();
        private IBuildingCursor _buildingCursor;

        [SerializeField] private GameObject _flag;

        private SignalBus _signalBus;
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager, IBuildingCursor buildingCursor, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _buildingCursor = buildingCursor;
            _windowManager = windowManager;

            GetComponent<Button>().onClick.AddListener(OnButtonClick);
            _flag.gameObject.SetActive(false);
            _signalBus.Subscribe<BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Any other game state leaves the flag as it is.
            if(signal.CurrentGameState == GameState.Gameplay) _flag.gameObject.SetActive(false);
        }

        private void OnBuildingAviabilityChanged(BuildingAviabilityChangedSignal signal)
        {
            // Signals reporting that a type is unavailable are ignored, so availability changes
            // never lower the flag.
            if (signal.Aviable && !_flaggedTypes.Contains(signal.EntityType))
            {
                _flaggedTypes.Add(signal.EntityType);
                _flag.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingAviabilityChangedSignal>(OnBuildingAviabilityChanged);
            _signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnButtonClick()
        {
            _flag.gameObject.SetActive(false);
            
            if (_windowManager.GetWindow<BuildingWindow>().IsShowing())
            {
                _windowManager.Hide<BuildingWindow>();
            }
            else
            {
                _buildingCursor.Cancel();
                // The inventory, team and map windows are hidden every time this window opens,
                // whether or not they were showing.
                _windowManager.Hide<InventoryView>();
                _windowManager.Show<BuildingWindow>();
                _windowManager.Hide<TeamWindow>();
                _windowManager.Hide<MapWindow>();
            }
        }

        /// <summary>
        /// Public entry point for callers other than the button's own onClick listener. It runs the
        /// same toggle.
        /// </summary>
        public void Click()
        {
            OnButtonClick();
        }
    }
}
