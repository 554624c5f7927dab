/*
 * A confirmation window whose Yes quits the application instead of running the base exit-to-menu
 * steps.
 */
using Game.UI.Windows.ExitMenuWindow;
using UnityEngine;

namespace Game.UI.Windows.ExitGameWindow
{
    public class UIExitGameWindow : UIExitMenuWindow
    {
        protected override void YesAction()
        {
            Application.Quit();
        }
    }
}
