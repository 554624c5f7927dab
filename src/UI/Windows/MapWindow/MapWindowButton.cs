/*
 * Toggles the map window from a UI button. A click hides the map if it is showing; otherwise it
 * closes the inventory, building, craft, shop and team windows and shows the map.
 */
using Game.UI.Windows.InventoryWindow.Views;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.MapWindow
{
    public class MapWindowButton : MonoBehaviour
    {
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            _windowManager = windowManager;
            // Needs a Button on the same object; the listener is added once, at injection.
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<MapWindow>().IsShowing())
            {
                _windowManager.Hide<MapWindow>();
                return;
            }

            _windowManager.Hide<InventoryView>();
            _windowManager.Hide<BuildingWindow.BuildingWindow>();
            _windowManager.Hide<CraftWindow.CraftWindow>();
            _windowManager.Hide<ShopWindow.ShopWindow>();
            _windowManager.Show<MapWindow>();

            _windowManager.Hide<TeamWindow.TeamWindow>();
        }

        /// <summary>
        /// Lets other code trigger the same toggle as a click.
        /// </summary>
        public void Click()
        {
            OnButtonClick();
        }
    }
}
