/*
 * Registers the nameplate pool. Five UIName instances are built up front from the injected prefab
 * and parented under the canvas child at path "WorldSpace/UIName".
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Name
{
    public class UINameInstaller : Installer<UINameInstaller>
    {
        [Inject] public GameObject UINamePrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UIName, UIName.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(UINamePrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIName"));
        }
    }
}
