/*
 * Binds a memory pool of UIHealth components from the injected prefab, prewarmed with ten
 * instances, each placed under the game canvas's WorldSpace/UIHealth child.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Health
{
    public class UIHealthInstaller : Installer<UIHealthInstaller>
    {
        [Inject] public GameObject UIHealthPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UIHealth, UIHealth.Pool>().WithInitialSize(10)
                .FromComponentInNewPrefab(UIHealthPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIHealth"));
        }
    }
}
