/*
 * Binds the cursor found among the game canvas's children instead of creating one. The
 * parameterless GetComponentInChildren skips inactive objects, so the cursor must be active when
 * it is resolved.
 */
using Game.UI.GameCanvas;
using Zenject;

namespace Game.UI.BuildingCursor
{
    public class UIBuildingCursorInstaller : Installer<UIBuildingCursorInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UIBuildingCursor>().FromResolveGetter<UIGameCanvas, UIBuildingCursor>(x => x.GetComponentInChildren<UIBuildingCursor>()).AsSingle().NonLazy();
        }
    }
}
