/*
 * Binds four UI components that already exist in the scene, finding them by child name instead of
 * creating them. The InteractLabel, the cursor and the inventory panel are found under the game
 * canvas, and the InteractButton under the InteractLabel. Transform.Find returns null for a
 * missing child, so a renamed object makes the lookup throw.
 */
using UnityEngine;
using Game.UI.GameCanvas;
using Game.UI.InteractionLabel;
using Zenject;
using Game.UI.Windows.InventoryWindow.Views;

namespace Game.UI.InteractionLabel
{
	public class InteractionLabelInstaller : Installer<InteractionLabelInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<InteractLabel>().FromMethod(x =>
				x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("InteractLabel").gameObject.GetComponentInChildren<InteractLabel>());

			// Depends on the InteractLabel binding above, because the button is searched for under
			// the label's "Button" child.
			Container.BindInterfacesAndSelfTo<InteractButton>().FromMethod(x =>
				x.Container.Resolve<InteractLabel>().transform.Find("Button").gameObject.GetComponentInChildren<InteractButton>());

			Container.BindInterfacesAndSelfTo<InventoryCursorView>().FromMethod(x =>
                x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("Cursor").GetComponentInChildren<Windows.InventoryWindow.Views.InventoryCursorView>());

			Container.BindInterfacesAndSelfTo<InventoryPanelView>().FromMethod(x =>
                x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("InventoryPanel").GetComponentInChildren<Windows.InventoryWindow.Views.InventoryPanelView>());
		}
	}
}
