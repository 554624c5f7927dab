/*
 * Creates one border warning from the injected prefab under the game canvas child named
 * "BorderWarning" and binds the replication handler. Both are non-lazy, so they exist and the
 * handler is listening as soon as the container is built.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.BorderWarning
{
    public class BorderWarningInstaller : Installer<BorderWarningInstaller>
    {
        [Inject] public GameObject BorderWarningPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<BorderWarning>().FromComponentInNewPrefab(BorderWarningPrefab).UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("BorderWarning")).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BorderControllerReplicationHandler>().AsSingle().NonLazy();
        }
    }
}
