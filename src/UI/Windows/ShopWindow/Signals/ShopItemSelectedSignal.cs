using Game.Managers.ShopManager;

namespace Game.UI.Windows.ShopWindow.Signals {
    /// <summary>
    /// Signal fired when an item in the shop is selected.
    /// </summary>
    public class ShopItemSelectedSignal {
        /// <summary>
        /// The selected shop definition.
        /// </summary>
        public ShopConfiguration.ShopDef ShopDef;
    }
}
