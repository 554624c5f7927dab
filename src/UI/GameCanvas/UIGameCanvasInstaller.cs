/*
 * Sets up the game's UI in the Zenject container. It spawns one canvas prefab at startup and
 * registers components inside that canvas as singletons, so other code can inject them. Prefab
 * assets stored on this asset go to sub-installers. Each prefab is bound before its installer's
 * Install call, because that call creates the installer and injects it at once. Most windows,
 * displays and buttons are not built new. They are found in the canvas hierarchy by resolving
 * UIGameCanvas first, so each of those bindings depends on that one canvas instance.
 */
using Game.Classes;
using Game.Helpers;
using Game.Managers.InputManager.VirtualJoystick;
using Game.UI.BorderWarning;
using Game.UI.BuildingCursor;
using Game.UI.BuildTimer;
using Game.UI.UIChatMessage;
using Game.UI.ColdTemperature;
using Game.UI.InteractionLabel;
using Game.UI.Badges;
using Game.UI.Windows.WillUnlockedWindow;
using Game.UI.Consume;
using Game.UI.CriticalDamage;
using Game.UI.GlobalCanvas;
using Game.UI.Health;
using Game.UI.InventoryNotify;
using Game.UI.Layouts;
using Game.UI.Name;
using Game.UI.Notify;
using Game.UI.Produce;
using Game.UI.TeamChat;
using Game.UI.TeamCrown;
using Game.UI.TeamLabel;
using Game.UI.UIServerList;
using Game.UI.UnitLevel;
using Game.UI.UnlockedRecipe;
using Game.UI.UnlockedRecipe.Signals;
using Game.UI.Windows;
using Game.UI.Windows.AuthWindow;
using Game.UI.Windows.BottomGameBanner;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.BulletDisplay;
using Game.UI.Windows.ChestWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.DeadWindow;
using Game.UI.Windows.ExitGameWindow;
using Game.UI.Windows.ExitMenuWindow;
using Game.UI.Windows.FeaturedYoutuberWindow;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.LevelDisplay;
using Game.UI.Windows.LoginWindow;
using Game.UI.Windows.Minimap;
using Game.UI.Windows.RespawnWindowStandalone;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.SkinSelector;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using Game.UI.Windows.MapWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace Game.UI.GameCanvas
{
    /// <summary>
    /// CreateAssetMenu lets this installer exist as an asset whose prefab fields are filled in the
    /// editor. As a ScriptableObjectInstaller, its InstallBindings runs when a context that
    /// references the asset installs.
    /// </summary>
    [CreateAssetMenu(fileName = "UIGameCanvasInstaller", menuName = "Installers/UIGameCanvasInstaller")]
    public class UIGameCanvasInstaller : ScriptableObjectInstaller<UIGameCanvasInstaller>
    {
        /// <summary>
        /// Prefab references assigned on the asset. Each is passed below as a GameObject instance
        /// binding restricted to one installer.
        /// </summary>
        public GameObject ChatMessagePrefab;

        /// <summary>
        /// UIGameCanvas is instantiated from this prefab. Every FromResolveGetter lookup through
        /// UIGameCanvas searches this instance's hierarchy, so each component asked for must exist
        /// in it.
        /// </summary>
        public GameObject GameCanvasMobilePrefab;
        public GameObject GameCanvasPrefab;
        public GameObject UIBadgeContainerPrefab;
        public GameObject UIBadgePrefab;
        public GameObject UIBorderWarningPrefab;
        public GameObject UIConsumePrefab;
        public GameObject UICriticalDamagePrefab;
        public GameObject UIHealthPrefab;
        public GameObject UIBuildTimerPrefab;
        public GameObject UIInventoryNotifyItemPrefab;
        public GameObject UINamePrefab;
        public GameObject UINotifyItemPrefab;
        public GameObject UIProducePrefab;
        public GameObject UITeamChatItemPrefab;
        public GameObject UITeamCrownPrefab;
        public GameObject UITeamLabelPrefab;
        public GameObject UIUnitLevelPrefab;
        public GameObject WillUnlockedRecipePrefab;
        public GameObject SlotInventoryPrefab;
        public GameObject SlotPanelPrefab;

        /// <summary>
        /// Bindings are only registered here and resolved later. The exception is each
        /// Installer.Install call, which builds its installer right away, so the prefab binding an
        /// installer needs has to come before that call.
        /// </summary>
        public override void InstallBindings()
        {
            // Canvas is taken from the GameObject holding UIGameCanvas. WhenInjectedInto limits it
            // to UIGameCanvas, so other types asking for a Canvas do not receive this one.
            Container.Bind<Canvas>()
                .FromResolveGetter<UIGameCanvas>(x => x.GetComponent<Canvas>())
                .AsSingle()
                .WhenInjectedInto<UIGameCanvas>();

            // Same pattern as the Canvas binding: the raycaster on the canvas GameObject is given
            // only to UIGameCanvas.
            Container.Bind<GraphicRaycaster>()
                .FromResolveGetter<UIGameCanvas>(x => x.GetComponent<GraphicRaycaster>())
                .AsSingle()
                .WhenInjectedInto<UIGameCanvas>();
            
            // FromComponentInNewPrefab creates one instance of the mobile canvas prefab and takes
            // its UIGameCanvas component. NonLazy builds it at startup rather than on first
            // request, and the many getters below then reuse it.
            Container.Bind<UIGameCanvas>().FromComponentInNewPrefab(GameCanvasMobilePrefab).AsSingle().NonLazy();


            // Both slot prefabs go to the same installer as GameObject values, so the ids
            // "SlotInventory" and "SlotPanel" tell them apart. The consumer must ask with a
            // matching id. WhenInjectedInto keeps these GameObject bindings from being offered to
            // any other type.
            Container.BindInstance(SlotInventoryPrefab).WithId("SlotInventory").WhenInjectedInto<InventoryInstaller>();
            Container.BindInstance(SlotPanelPrefab).WithId("SlotPanel").WhenInjectedInto<InventoryInstaller>();
            // These three installers run directly on the shared container. ChestWindowInstaller
            // and InteractionLabelInstaller get no prefab from this asset.
            InventoryInstaller.Install(Container);
            ChestWindowInstaller.Install(Container);
            InteractionLabelInstaller.Install(Container);

            // Two GameObjects go to the badge installer, so ids separate them, as with the slot
            // prefabs.
            Container.BindInstance(UIBadgePrefab).WithId("BadgePrefab").WhenInjectedInto<Game.UI.Badges.UIBadgeInstaller>();
            Container.BindInstance(UIBadgeContainerPrefab).WithId("BadgeContainerPrefab").WhenInjectedInto<Game.UI.Badges.UIBadgeInstaller>();
            UIBadgeInstaller.Install(Container);
            // From here on, each installer receives exactly one GameObject, so no id is needed.
            // WhenInjectedInto alone keeps these same-typed instance bindings from clashing with
            // one another.
            Container.BindInstance(WillUnlockedRecipePrefab).WhenInjectedInto<WillUnlockedInstaller>();
            WillUnlockedInstaller.Install(Container);

            // Each prefab binding followed by its Install call forms a pair. Moving the Install
            // above its binding would leave the installer without its prefab when it is created.
            Container.BindInstance(UIHealthPrefab).WhenInjectedInto<UIHealthInstaller>();
            UIHealthInstaller.Install(Container);

            Container.BindInstance(UIBuildTimerPrefab).WhenInjectedInto<UIBuildTimerInstaller>();
            UIBuildTimerInstaller.Install(Container);

            Container.BindInstance(UIConsumePrefab).WhenInjectedInto<UIConsumeInstaller>();
            UIConsumeInstaller.Install(Container);

            Container.BindInstance(UIProducePrefab).WhenInjectedInto<UIProduceInstaller>();
            UIProduceInstaller.Install(Container);

            Container.BindInstance(UINamePrefab).WhenInjectedInto<UINameInstaller>();
            UINameInstaller.Install(Container);

            Container.BindInstance(UIUnitLevelPrefab).WhenInjectedInto<UIUnitLevelInstaller>();
            UIUnitLevelInstaller.Install(Container);

            Container.BindInstance(UITeamLabelPrefab).WhenInjectedInto<UITeamLabelInstaller>();
            UITeamLabelInstaller.Install(Container);

            Container.BindInstance(UITeamCrownPrefab).WhenInjectedInto<UITeamCrownInstaller>();
            UITeamCrownInstaller.Install(Container);

            // The critical-damage prefab goes to TextLabelDamageManagerInstaller, not to an
            // installer named after the prefab.
            Container.BindInstance(UICriticalDamagePrefab).WhenInjectedInto<TextLabelDamageManagerInstaller>();
            TextLabelDamageManagerInstaller.Install(Container);

            Container.BindInstance(UIBorderWarningPrefab).WhenInjectedInto<BorderWarningInstaller>();
            BorderWarningInstaller.Install(Container);

            // BindInterfacesAndSelfTo registers the concrete type and every interface it
            // implements. A component that implements interfaces such as IInitializable can then
            // be driven by Zenject. GetComponentInChildren, with no includeInactive argument, only
            // finds the component on an active GameObject in the canvas.
            Container.BindInterfacesAndSelfTo<BulletDisplay>().FromResolveGetter<UIGameCanvas, BulletDisplay>(x =>
                x.GetComponentInChildren<BulletDisplay>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIHeartstoneDisplay>()
                .FromResolveGetter<UIGameCanvas, UIHeartstoneDisplay>(x => x.GetComponentInChildren<UIHeartstoneDisplay>()).AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UILevelDisplay>()
                .FromResolveGetter<UIGameCanvas, UILevelDisplay>(x => x.GetComponentInChildren<UILevelDisplay>())
                .AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<UIStaminaDisplay>()
                .FromResolveGetter<UIGameCanvas, UIStaminaDisplay>(x => x.GetComponentInChildren<UIStaminaDisplay>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIMinimap>()
                .FromResolveGetter<UIGameCanvas, UIMinimap>(x => x.GetComponentInChildren<UIMinimap>())
                .AsSingle().NonLazy();

            // AdInPlay is created by the container rather than found on the canvas. Without
            // NonLazy, it is only built when something first asks for it.
            Container.Bind<Plugins.AdInPlay>().AsSingle();

            Container.BindInterfacesAndSelfTo<UILoginWindow>()
                .FromResolveGetter<UIGameCanvas, UILoginWindow>(x => x.GetComponentInChildren<UILoginWindow>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<SkinSelectorWindow>()
                .FromResolveGetter<UIGameCanvas, SkinSelectorWindow>(x => x.GetComponentInChildren<SkinSelectorWindow>())
                .AsSingle().NonLazy();

            // The type is fully qualified because its class name matches its namespace's last
            // part.
            Container.BindInterfacesAndSelfTo<Game.UI.UIServerList.UIServerList>()
                .FromResolveGetter<UIGameCanvas, Game.UI.UIServerList.UIServerList>(x => x.GetComponentInChildren<Game.UI.UIServerList.UIServerList>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIChatInputWindow>()
                .FromResolveGetter<UIGameCanvas, UIChatInputWindow>(x => x.GetComponentInChildren<UIChatInputWindow>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIDeadWindow>()
                .FromResolveGetter<UIGameCanvas, UIDeadWindow>(x => x.GetComponentInChildren<UIDeadWindow>()).AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<UIRespawnWindow>().FromResolveGetter<UIGameCanvas, UIRespawnWindow>(x =>
                    x.GetComponentInChildren<UIRespawnWindow>())
                .AsSingle().NonLazy();

            // Layouts and windows follow the same lookup-on-canvas pattern. NonLazy resolves each
            // at startup, so a missing or inactive component surfaces then instead of at first
            // use.
            Container.BindInterfacesAndSelfTo<UIMainMenuLayout>().FromResolveGetter<UIGameCanvas, UIMainMenuLayout>(x =>
                    x.GetComponentInChildren<UIMainMenuLayout>()).AsSingle()
                .NonLazy();
            Container.BindInterfacesAndSelfTo<UIMessageWindow>().FromResolveGetter<UIGameCanvas, UIMessageWindow>(x =>
                x.GetComponentInChildren<UIMessageWindow>()).AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIGameLayout>().FromResolveGetter<UIGameCanvas, UIGameLayout>(x =>
                    x.GetComponentInChildren<UIGameLayout>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<AuthWindow>()
                .FromResolveGetter<UIGameCanvas, AuthWindow>(x => x.GetComponentInChildren<AuthWindow>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<AuthWidget>()
                .FromResolveGetter<UIGameCanvas, AuthWidget>(x => x.GetComponentInChildren<AuthWidget>())
                .AsSingle().NonLazy();
            
            Container.BindInterfacesAndSelfTo<UIFeaturedYoutuberWindow>()
                .FromResolveGetter<UIGameCanvas, UIFeaturedYoutuberWindow>(x => x.GetComponentInChildren<UIFeaturedYoutuberWindow>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<BottomGameBanner>()
                .FromResolveGetter<UIGameCanvas, BottomGameBanner>(x => x.GetComponentInChildren<BottomGameBanner>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<MOTDBanner>()
                .FromResolveGetter<UIGameCanvas, MOTDBanner>(x => x.GetComponentInChildren<MOTDBanner>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UIRankDisplay>()
                .FromResolveGetter<UIGameCanvas, UIRankDisplay>(x => x.GetComponentInChildren<UIRankDisplay>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIUserNameDisplay>()
                .FromResolveGetter<UIGameCanvas, UIUserNameDisplay>(x => x.GetComponentInChildren<UIUserNameDisplay>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIUserIDDisplay>()
                .FromResolveGetter<UIGameCanvas, UIUserIDDisplay>(x => x.GetComponentInChildren<UIUserIDDisplay>())
                .AsSingle().NonLazy();

            // These signals are declared on this container, so the signal bus here can fire and
            // subscribe to them. UIUnlockedRecipe, bound next, is in the same namespace group as
            // the signal types.
            Container.DeclareSignal<BuildingUnlockedSignal>();
            Container.DeclareSignal<CraftUnlockedSignal>();

            Container.BindInterfacesAndSelfTo<UIUnlockedRecipe>()
                .FromResolveGetter<UIGameCanvas, UIUnlockedRecipe>(x => x.GetComponentInChildren<UIUnlockedRecipe>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<TeamWindowButton>()
                .FromResolveGetter<UIGameCanvas, TeamWindowButton>(x => x.GetComponentInChildren<TeamWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<MapWindowButton>()
                .FromResolveGetter<UIGameCanvas, MapWindowButton>(x => x.GetComponentInChildren<MapWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<CraftWindowButton>()
                .FromResolveGetter<UIGameCanvas, CraftWindowButton>(x => x.GetComponentInChildren<CraftWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ShopWindowButton>()
                .FromResolveGetter<UIGameCanvas, ShopWindowButton>(x => x.GetComponentInChildren<ShopWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<BuildingsWindowButton>()
                .FromResolveGetter<UIGameCanvas, BuildingsWindowButton>(x => x.GetComponentInChildren<BuildingsWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<InventoryWindowButton>()
                .FromResolveGetter<UIGameCanvas, InventoryWindowButton>(x => x.GetComponentInChildren<InventoryWindowButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIFullscreenButton>()
                .FromResolveGetter<UIGameCanvas, UIFullscreenButton>(x => x.GetComponentInChildren<UIFullscreenButton>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIChatInputButton>()
                .FromResolveGetter<UIGameCanvas, UIChatInputButton>(x => x.GetComponentInChildren<UIChatInputButton>())
                .AsSingle().NonLazy();

            // Joystick, building cursor and safe area setup are handled by their own installers,
            // which get nothing from this asset.
            JoysticksDisplayInstaller.Install(Container);
            UIBuildingCursorInstaller.Install(Container);

            // SafeAreaManagerInstaller, like the other argument-free installers, can rely on
            // UIGameCanvas being bound already, because that binding is registered earlier in this
            // method.
            SafeAreaManagerInstaller.Install(Container);

            // The version text is another active child component of the canvas, resolved at
            // startup.
            Container.BindInterfacesAndSelfTo<UIVersionText>()
                .FromResolveGetter<UIGameCanvas, UIVersionText>(x => x.GetComponentInChildren<UIVersionText>()).AsSingle()
                .NonLazy();

            // The chat message prefab is bound without an id and limited to
            // UIChatMessageInstaller, following the one-prefab-per-installer pattern.
            Container.BindInstance(ChatMessagePrefab).WhenInjectedInto<Game.UI.UIChatMessage.UIChatMessageInstaller>();
            UIChatMessageInstaller.Install(Container);

            Container.BindInstance(UIInventoryNotifyItemPrefab).WhenInjectedInto<UIInventoryNotifyInstaller>();
            UIInventoryNotifyInstaller.Install(Container);

            // NonCanvasClickHandler is constructed by the container rather than taken from the
            // canvas, and it is built at startup.
            Container.BindInterfacesAndSelfTo<NonCanvasClickHandler>().AsSingle().NonLazy();

            Container.BindInstance(UINotifyItemPrefab).WhenInjectedInto<UINotifyInstaller>();
            UINotifyInstaller.Install(Container);

            Container.BindInstance(UITeamChatItemPrefab).WhenInjectedInto<UITeamChatInstaller>();
            UITeamChatInstaller.Install(Container);

            // TemperatureChangedSignal is declared here, next to the two temperature displays
            // bound right after it.
            Container.DeclareSignal<TemperatureChangedSignal>();
            Container.BindInterfacesAndSelfTo<UIColdTemperature>()
                .FromResolveGetter<UIGameCanvas, UIColdTemperature>(x => x.GetComponentInChildren<UIColdTemperature>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIHotTemperature>()
                .FromResolveGetter<UIGameCanvas, UIHotTemperature>(x => x.GetComponentInChildren<UIHotTemperature>())
                .AsSingle().NonLazy();
            // FrozenScreen and HeatScreen are container-built singletons, not canvas children.
            // NonLazy creates them at startup along with the temperature displays.
            Container.BindInterfacesAndSelfTo<FrozenScreen>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<HeatScreen>().AsSingle().NonLazy();
            // TabController is looked up on the canvas like the windows, so it shares the
            // active-object requirement of GetComponentInChildren.
            Container.BindInterfacesAndSelfTo<TabController>()
                .FromResolveGetter<UIGameCanvas, TabController>(x => x.GetComponentInChildren<TabController>())
                .AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<UISettingsWindow>()
                .FromResolveGetter<UIGameCanvas, UISettingsWindow>(x => x.GetComponentInChildren<UISettingsWindow>())
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<UIIngameSettingsWindow>()
                .FromResolveGetter<UIGameCanvas, UIIngameSettingsWindow>(x => x.GetComponentInChildren<UIIngameSettingsWindow>())
                .AsSingle().NonLazy();
            // This lookup passes true, so inactive objects are searched as well. It keeps the
            // first match whose GameObject name is "UIExitMenuWindow". For example, with two such
            // components, one on an inactive object named "UIExitMenuWindow" and one on an object
            // named differently, the inactive named one is chosen. If none matches, First throws
            // InvalidOperationException.
            Container.BindInterfacesAndSelfTo<UIExitMenuWindow>().FromResolveGetter<UIGameCanvas, UIExitMenuWindow>(x =>
                    x.GetComponentsInChildren<UIExitMenuWindow>(true).First(c => c.name == "UIExitMenuWindow"))
                .AsSingle().NonLazy();
            // Same rule for the exit game window: inactive objects are included, matching is by
            // GameObject name, and First throws if nothing matches.
            Container.BindInterfacesAndSelfTo<UIExitGameWindow>().FromResolveGetter<UIGameCanvas, UIExitGameWindow>(x =>
                    x.GetComponentsInChildren<UIExitGameWindow>(true).First(c => c.name == "UIExitGameWindow"))
                .AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<LoginButton>()
                .FromResolveGetter<UIGameCanvas, LoginButton>(x => x.GetComponentInChildren<LoginButton>()).AsSingle()
                .NonLazy();
            Container.BindInterfacesAndSelfTo<LogoutButton>()
                .FromResolveGetter<UIGameCanvas, LogoutButton>(x => x.GetComponentInChildren<LogoutButton>()).AsSingle()
                .NonLazy();
            // The server display is the last canvas child exposed, and it is resolved at startup
            // like the rest.
            Container.BindInterfacesAndSelfTo<UIServerDisplay>()
                .FromResolveGetter<UIGameCanvas, UIServerDisplay>(x => x.GetComponentInChildren<UIServerDisplay>())
                .AsSingle().NonLazy();
        }
    }
}
