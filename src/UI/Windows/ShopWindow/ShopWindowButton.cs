/*
 * Toolbar button that toggles the shop window and lights a notice flag when items become buyable.
 * The flag lights the first time each item type is reported available. A click or a switch to the
 * Gameplay state clears it, and a type that has lit it once never lights it again. Opening the
 * shop first hides the inventory, building, craft, team and map windows.
 */
using System.Collections.Generic;
using Game.Managers.GameManager.Signals;
using Game.Managers.ShopManager;
using Game.Managers.ShopManager.Signals;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopWindowButton : MonoBehaviour
    {
        /// <summary>
        /// Item types that have already lit the flag; entries are never removed.
        /// </summary>
        private readonly HashSet<ItemType> _flaggedTypes = new HashSet<ItemType>();

        [SerializeField] private GameObject _flag;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _windowManager = windowManager;
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnButtonClick);
            _flag.gameObject.SetActive(false);
            _signalBus.Subscribe<ShopAviabilityChangedSignal>(OnShopAviabilityChanged);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.CurrentGameState == Game.Managers.GameManager.GameState.Gameplay) _flag.gameObject.SetActive(false);
        }

        private void OnShopAviabilityChanged(ShopAviabilityChangedSignal signal)
        {
            if (signal.Aviable && !_flaggedTypes.Contains(signal.ItemType))
            {
                _flaggedTypes.Add(signal.ItemType);
                _flag.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopAviabilityChangedSignal>(OnShopAviabilityChanged);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        private void OnButtonClick()
        {
            _flag.gameObject.SetActive(false);
            // A click while the shop is open only closes it and leaves the other windows alone.
            if (_windowManager.GetWindow<ShopWindow>().IsShowing())
            {
                _windowManager.Hide<ShopWindow>();
                return;
            }

            _windowManager.Hide<InventoryWindow.Views.InventoryView>();
            _windowManager.Hide<BuildingWindow.BuildingWindow>();
            _windowManager.Hide<CraftWindow.CraftWindow>();
            _windowManager.Hide<TeamWindow.TeamWindow>();
            _windowManager.Hide<MapWindow.MapWindow>();
            _windowManager.Show<ShopWindow>();
        }

        /// <summary>
        /// Public entry that runs the same toggle as a click, for callers other than the Button.
        /// </summary>
        public void Click()
        {
            OnButtonClick();
        }
    }
}
