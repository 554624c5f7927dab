/*
 * Carries a selected category name between shop components.
 */
namespace Game.UI.Windows.ShopWindow.Signals {
    public class ShopCategorySelectSignal {
        public string Category;
    }
}
