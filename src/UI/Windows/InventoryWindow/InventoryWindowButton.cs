/*
 * Opens or closes the inventory window when the attached Button is clicked. Opening it also hides
 * the building, team, craft, shop and map windows, while closing it leaves the other windows as
 * they are.
 */
using Game.UI.Windows.InventoryWindow.Views;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using BuildingWindow = Game.UI.Windows.BuildingWindow.BuildingWindow;
using TeamWindow = Game.UI.Windows.TeamWindow.TeamWindow;
using CraftWindow = Game.UI.Windows.CraftWindow.CraftWindow;
using ShopWindow = Game.UI.Windows.ShopWindow.ShopWindow;
using MapWindow = Game.UI.Windows.MapWindow.MapWindow;

namespace Game.UI.Windows.InventoryWindow
{
    public class InventoryWindowButton : MonoBehaviour
    {
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            _windowManager = windowManager;
            // The listener is added during injection, so clicks do nothing until Zenject has
            // injected this component, and it needs a Button on the same GameObject.
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<InventoryView>().IsShowing())
            {
                _windowManager.Hide<InventoryView>();
                return;
            }

            _windowManager.Show<InventoryView>();
            _windowManager.Hide<BuildingWindow.BuildingWindow>();
            _windowManager.Hide<TeamWindow.TeamWindow>();
            _windowManager.Hide<CraftWindow.CraftWindow>();
            _windowManager.Hide<ShopWindow.ShopWindow>();
            _windowManager.Hide<MapWindow.MapWindow>();
        }
    }
}
