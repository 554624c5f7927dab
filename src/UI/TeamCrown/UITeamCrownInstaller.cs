/*
 * Registers the pool of crown icons, built from the injected prefab with no initial size given,
 * and parented under the canvas's WorldSpace/UIName child.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamCrown
{
    public class UITeamCrownInstaller : Installer<UITeamCrownInstaller>
    {
        [Inject]
        public GameObject UITeamCrownPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UITeamCrown, UITeamCrown.Pool>()
                .FromComponentInNewPrefab(UITeamCrownPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIName"));
        }
    }
}
