/*
 * Declares the team window's signals and binds its parts in the container. The team window is
 * built from its prefab under the game layout at container start. The team list and member list
 * are then found among that window's children, and the join-request manager among the layout's
 * children. Two factories create team and member rows from their prefabs under each list's "Scroll
 * View/Viewport/Content" child, so that path must exist in the list prefabs.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.TeamManager;
using Game.UI.Layouts;
using Game.UI.Windows.TeamWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class TeamWindowInstaller : Installer<TeamWindowInstaller>
    {
        [Inject(Id = "TeamWindowPrefab")] public GameObject TeamWindowPrefab;
        [Inject(Id = "TeamListItemPrefab")] public GameObject TeamListItemPrefab;
        [Inject(Id = "MemberListItemPrefab")] public GameObject MemberListItemPrefab;

        public override void InstallBindings()
        {
            Container.DeclareSignal<AddTeamSignal>();
            Container.DeclareSignal<RemoveTeamSignal>();
            Container.DeclareSignal<AddMemberSignal>();
            Container.DeclareSignal<RemoveMemberSignal>();
            Container.DeclareSignal<SetJoinStatusSignal>();
            Container.DeclareSignal<ClearJoinRequestsSignal>();
            Container.DeclareSignal<QueueJoinRequestSignal>();
            Container.DeclareSignal<DequeueJoinRequestSignal>();

            Container.BindInterfacesAndSelfTo<UIJoinRequestManager>().FromResolveGetter<UIGameLayout, UIJoinRequestManager>(x => x.gameObject.GetComponentInChildren<UIJoinRequestManager>()).AsSingle();

            // NonLazy builds the window when the container starts, so its Construct registers it
            // and subscribes to team changes even if nothing resolves it.
            Container.BindInterfacesAndSelfTo<TeamWindow>().FromComponentInNewPrefab(TeamWindowPrefab).UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform)
                .AsSingle().NonLazy();
            // GetComponentInChildren returns the first match it finds, so if the window prefab
            // held several UITeamList components, only that first one would be bound; the same
            // holds for UIMemberList below.
            Container.BindInterfacesAndSelfTo<UITeamList>().FromResolveGetter<TeamWindow, UITeamList>(x => x.gameObject.GetComponentInChildren<UITeamList>())
                .AsSingle();
            Container.BindInterfacesAndSelfTo<UIMemberList>().FromResolveGetter<TeamWindow, UIMemberList>(x => x.gameObject.GetComponentInChildren<UIMemberList>())
                .AsSingle();

            // The content parent is looked up by path each time a row is created, so the path
            // string must match the hierarchy of the list prefab.
            Container.BindFactory<TeamManager.Team, UITeamListItem, UITeamListItem.Factory>().FromComponentInNewPrefab(TeamListItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UITeamList>().transform.Find("Scroll View/Viewport/Content"));

            Container.BindFactory<TeamManager.Member, UIMemberListItem, UIMemberListItem.Factory>().FromComponentInNewPrefab(MemberListItemPrefab)
                .UnderTransform(x => x.Container.Resolve<UIMemberList>().transform.Find("Scroll View/Viewport/Content"));
        }
    }
}
