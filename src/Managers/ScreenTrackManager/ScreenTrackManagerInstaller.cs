/*
 * Installer asset that binds a pool of TrackArrow components built from the assigned prefab. Five
 * are created up front and parented under the TrackingArrows child of the game canvas. It then
 * registers ScreenTrackManager as an eager singleton under its interfaces and its own type.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.Managers.ScreenTrackManager {
    [CreateAssetMenu(fileName = "ScreenTrackManagerInstaller", menuName = "Installers/ScreenTrackManagerInstaller")]
    public class ScreenTrackManagerInstaller : ScriptableObjectInstaller<ScreenTrackManagerInstaller> {
        public GameObject TrackArrowPrefab;

        public override void InstallBindings() {
            Container.BindMemoryPool<TrackArrow, TrackArrow.Pool>()
                     .WithInitialSize(5)
                     .FromComponentInNewPrefab(TrackArrowPrefab)
                     .UnderTransform(
                          x => x.Container.Resolve<UIGameCanvas>().transform.Find("TrackingArrows")
                      );
            
            Container.BindInterfacesAndSelfTo<Game.Managers.ScreenTrackManager.ScreenTrackManager>().AsSingle().NonLazy();
        }
    }
}
