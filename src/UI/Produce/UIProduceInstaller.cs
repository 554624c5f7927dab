/*
 * Registers the pool of produce markers, built from the injected prefab. Five are created up front
 * and parented under the canvas's WorldSpace/UIHealth child.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Produce
{
    public class UIProduceInstaller : Installer<UIProduceInstaller>
    {
        [Inject]
        public GameObject UIPrefab;

        public override void InstallBindings()
        {
            
            Container.BindMemoryPool<UIProduce, UIProduce.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(UIPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIHealth"));
        }
    }
}
