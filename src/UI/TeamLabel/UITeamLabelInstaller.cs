/*
 * Registers the pool of team labels, built from the injected prefab. Five are created up front and
 * parented under the canvas's WorldSpace/UIName child, the same parent the crown icons use.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamLabel
{
    public class UITeamLabelInstaller : Installer<UITeamLabelInstaller>
    {
        [Inject]
        public GameObject UITeamLabelPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UITeamLabel, UITeamLabel.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(UITeamLabelPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIName"));
        }
    }
}
