/*
 * Toggles the team window from a UI button. A click hides it if it is open; otherwise it hides the
 * inventory, building, craft, shop and map windows and then opens the team window, so this button
 * never leaves one of them open beside it. Click lets other code trigger the same toggle.
 */
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class TeamWindowButton : MonoBehaviour
    {
        private WindowManager _windowManager;

        [Inject]
        public void Construct(
            WindowManager windowManager
            )
        {
            _windowManager = windowManager;
            // The listener is only attached when injection runs, and it needs a Button component
            // on the same GameObject.
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }


        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<Game.UI.Windows.TeamWindow.TeamWindow>().IsShowing())
                _windowManager.Hide<Game.UI.Windows.TeamWindow.TeamWindow>();
            else
            {
                _windowManager.Hide<InventoryView>();
                _windowManager.Hide<BuildingWindow.BuildingWindow>();
                _windowManager.Hide<CraftWindow.CraftWindow>();
                _windowManager.Hide<ShopWindow.ShopWindow>();
                _windowManager.Hide<MapWindow.MapWindow>();
                _windowManager.Show<Game.UI.Windows.TeamWindow.TeamWindow>();
            }
        }

        public void Click()
        {
            OnButtonClick();
        }
    }
}
