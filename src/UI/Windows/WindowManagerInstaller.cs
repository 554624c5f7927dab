/*
 * A ScriptableObject installer asset that holds window prefab references set in the editor. It
 * binds WindowManager as a singleton. Then, for the building, craft, shop, team and map windows,
 * it binds each prefab under an id equal to its field name, visible only to that window's
 * installer, and runs that installer straight afterwards. It also instantiates the generic input
 * window under the game layout and creates the game-state handler at startup.
 */
using Game.UI.Layouts;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.Handlers;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using UnityEngine;
using Zenject;

/// <summary>
/// Installer for the Window Manager and related window prefabs, binding them to the dependency injection container.
/// </summary>
namespace Game.UI.Windows
{
    [CreateAssetMenu(fileName = "WindowManagerInstaller", menuName = "Installers/WindowManagerInstaller")]
    public class WindowManagerInstaller : ScriptableObjectInstaller<WindowManagerInstaller>
    {
        /// <summary>
        /// Building prefabs, passed only to BuildingWindowInstaller.
        /// </summary>
        public GameObject BuildingButtonPrefab;
        public GameObject BuildingCategoryButtonPrefab;
        public GameObject BuildingPriceSlotPrefab;
        public GameObject BuildingWindowPrefab;

        public GameObject CraftButtonPrefab;
        public GameObject CraftCategoryButtonPrefab;
        public GameObject CraftPriceSlotPrefab;
        public GameObject CraftWindowPrefab;

        public GameObject MapWindowPrefab;

        /// <summary>
        /// Passed to TeamWindowInstaller together with TeamWindowPrefab and TeamListItemPrefab.
        /// </summary>
        public GameObject MemberListItemPrefab;

        public GameObject ShopButtonPrefab;
        public GameObject ShopCategoryButtonPrefab;
        public GameObject ShopPriceSlotPrefab;
        public GameObject ShopWindowPrefab;

        public GameObject TeamListItemPrefab;
        public GameObject TeamWindowPrefab;

        /// <summary>
        /// Instantiated directly by this installer rather than through a sub-installer.
        /// </summary>
        public GameObject GenericInputWindowPrefab;

        public override void InstallBindings()
        {
            // Binding the interfaces as well registers WindowManager's IInitializable and
            // IDisposable with Zenject, so its signal subscriptions are made and later removed.
            Container.BindInterfacesAndSelfTo<WindowManager>().AsSingle();

            // The id comes from nameof, so renaming a field changes its id. WhenInjectedInto keeps
            // these GameObject bindings away from every other class.
            Container.BindInstance(BuildingWindowPrefab).WithId(nameof(BuildingWindowPrefab))
                     .WhenInjectedInto<BuildingWindowInstaller>();
            Container.BindInstance(BuildingCategoryButtonPrefab).WithId(nameof(BuildingCategoryButtonPrefab))
                     .WhenInjectedInto<BuildingWindowInstaller>();
            Container.BindInstance(BuildingButtonPrefab).WithId(nameof(BuildingButtonPrefab))
                     .WhenInjectedInto<BuildingWindowInstaller>();
            Container.BindInstance(BuildingPriceSlotPrefab).WithId(nameof(BuildingPriceSlotPrefab))
                     .WhenInjectedInto<BuildingWindowInstaller>();
            // Runs after its prefabs are bound, so the sub-installer can receive them by id when
            // it is injected.
            BuildingWindowInstaller.Install(Container);


            Container.BindInstance(CraftWindowPrefab).WithId(nameof(CraftWindowPrefab))
                     .WhenInjectedInto<CraftWindowInstaller>();
            Container.BindInstance(CraftCategoryButtonPrefab).WithId(nameof(CraftCategoryButtonPrefab))
                     .WhenInjectedInto<CraftWindowInstaller>();
            Container.BindInstance(CraftButtonPrefab).WithId(nameof(CraftButtonPrefab))
                     .WhenInjectedInto<CraftWindowInstaller>();
            Container.BindInstance(CraftPriceSlotPrefab).WithId(nameof(CraftPriceSlotPrefab))
                     .WhenInjectedInto<CraftWindowInstaller>();
            CraftWindowInstaller.Install(Container);


            Container.BindInstance(ShopWindowPrefab).WithId(nameof(ShopWindowPrefab))
                     .WhenInjectedInto<ShopWindowInstaller>();
            Container.BindInstance(ShopCategoryButtonPrefab).WithId(nameof(ShopCategoryButtonPrefab))
                     .WhenInjectedInto<ShopWindowInstaller>();
            Container.BindInstance(ShopButtonPrefab).WithId(nameof(ShopButtonPrefab))
                     .WhenInjectedInto<ShopWindowInstaller>();
            Container.BindInstance(ShopPriceSlotPrefab).WithId(nameof(ShopPriceSlotPrefab))
                     .WhenInjectedInto<ShopWindowInstaller>();
            ShopWindowInstaller.Install(Container);


            Container.BindInstance(TeamWindowPrefab).WithId(nameof(TeamWindowPrefab))
                     .WhenInjectedInto<TeamWindowInstaller>();
            Container.BindInstance(TeamListItemPrefab).WithId(nameof(TeamListItemPrefab))
                     .WhenInjectedInto<TeamWindowInstaller>();
            Container.BindInstance(MemberListItemPrefab).WithId(nameof(MemberListItemPrefab))
                     .WhenInjectedInto<TeamWindowInstaller>();
            TeamWindowInstaller.Install(Container);


            // The map window needs only its window prefab.
            Container.BindInstance(MapWindowPrefab).WithId(nameof(MapWindowPrefab))
                     .WhenInjectedInto<MapWindowInstaller>();
            MapWindowInstaller.Install(Container);

            // Created at startup because of NonLazy and parented under UIGameLayout, so
            // UIGameLayout must already be resolvable when the container starts.
            Container.BindInterfacesAndSelfTo<UIGenericInputWindow>()
                     .FromComponentInNewPrefab(GenericInputWindowPrefab).WithGameObjectName("GenericInputWindow")
                     .UnderTransform(x => x.Container.Resolve<UIGameLayout>().transform).AsSingle().NonLazy();


            // Handlers
            Container.BindInterfacesAndSelfTo<UIGameStateHandler>().AsSingle().NonLazy();
        }
    }
}
