/*
 * Window contract: Show with any number of arguments, Hide, and a showing query.
 */
namespace Game.UI.Windows.Interfaces
{
    public interface IWindow
    {
        void Show(params object[] args);
        void Hide();
        bool IsShowing();
    }
}
