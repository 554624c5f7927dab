using Zenject;

namespace Game.Helpers
{
    /// <summary>
    /// Kept for the game canvas's install order; the game's code holds no safe-area fitter, so
    /// there is nothing to bind.
    /// </summary>
    public class SafeAreaManagerInstaller : Installer<SafeAreaManagerInstaller>
    {
        public override void InstallBindings()
        {
        }
    }
}
