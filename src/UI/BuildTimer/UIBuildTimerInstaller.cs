/*
 * Binds the build timer pool, creating ten instances from the injected prefab up front and
 * parenting them under the game canvas path "WorldSpace/UIBuildTimer".
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.BuildTimer
{
    public class UIBuildTimerInstaller : Installer<UIBuildTimerInstaller>
    {
        [Inject] public GameObject UIBuildTimerPrefab;
        
        public override void InstallBindings()
        {
            Container.BindMemoryPool<UIBuildTimer, UIBuildTimer.Pool>().WithInitialSize(10)
                     .FromComponentInNewPrefab(UIBuildTimerPrefab)
                     .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIBuildTimer"));
        }
    }
}
