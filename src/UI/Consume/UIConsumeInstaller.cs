/*
 * Binds the consume pool with five instances created up front from the injected prefab, parented
 * under "WorldSpace/UIHealth" on the game canvas.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Consume
{
    public class UIConsumeInstaller : Installer<UIConsumeInstaller>
    {
        [Inject] public GameObject UIPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UIConsume, UIConsume.Pool>()
                     .WithInitialSize(5).FromComponentInNewPrefab(UIPrefab)
                     .UnderTransform(x => x.Container.Resolve<UIGameCanvas>()
                                           .transform.Find("WorldSpace/UIHealth"));
        }
    }
}
