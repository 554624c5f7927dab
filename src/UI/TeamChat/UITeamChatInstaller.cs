/*
 * Registers the team chat manager as one shared instance, plus a pool of chat line items built
 * from the injected prefab. Five items are created up front and parented under the layout's
 * "TeamChat" child.
 */
using Game.UI.GameCanvas;
using Game.UI.Layouts;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamChat
{
    public class UITeamChatInstaller : Installer<UITeamChatInstaller>
    {
        [Inject]
        public GameObject UITeamChatItemPrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<UITeamChatManager>().AsSingle();
            Container.BindMemoryPool<UITeamChatItem, UITeamChatItem.Pool>()
                .WithInitialSize(5)
                .FromComponentInNewPrefab(UITeamChatItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform.Find("TeamChat"));
        }
    }
}
