/*
 * Drives the game client through its touch controls against a StandInServer and checks what the
 * screen shows. It covers the left stick moving the player, the right stick attacking and
 * gathering, the building cursor, stamina, temperature and night, level unlocks, the settings
 * window and the door's interact button. Each test opens its own server on Port in a using block
 * and first calls Start, which logs in under its own nickname, waits for the player entity and
 * finds the wood door. Assertions read private fields of UI views through Field and wait on
 * conditions with RunUntil or fixed counts of RunFrames.
 */
using System.Linq;
using DG.Tweening;
using Game.Managers.BuildingManager;
using Game.Managers.CameraFollowManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.InputManager.VirtualJoystick;
using Game.Systems.LocalizationSystem;
using Game.UI;
using Game.UI.ColdTemperature;
using Game.UI.CriticalDamage;
using Game.UI.GameCanvas;
using Game.UI.Health;
using Game.UI.Notify;
using Game.UI.UnlockedRecipe;
using Game.UI.Windows;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.LevelDisplay;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.WillUnlockedWindow;
using Game.UI.InteractionLabel;
using Server;
using ServerDefinitions;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    public class ControlsTests : GameTest
    {
        // Screen points on the left (movement) and right (aim and attack) halves of the 1920x1080 screen.
        private static readonly Vector2 LeftStick = new Vector2(300, 500);
        private static readonly Vector2 RightStick = new Vector2(1500, 500);

        /// <summary>
        /// Set by Start and read by every test; _me is the player's entity, already cast to
        /// BaseEntity.
        /// </summary>
        private EntityManager _entities;
        private BaseEntity _me;
        private BaseDoor _door;

        /// <summary>
        /// The server is started before Login, and PlayerEntity is awaited before it is cast, since
        /// it stays null until the player's entity exists on the client.
        /// </summary>
        private void Start(StandInServer server, string nickname)
        {
            server.Start();
            _player = Player.Player.Setup();
            Login(nickname);
            _entities = Game.Resolve<EntityManager>();
            RunUntil(() => _entities.PlayerEntity != null);
            _me = (BaseEntity)_entities.PlayerEntity;
            // Single throws unless the world holds exactly one WoodDoor entity, so every test here
            // depends on that one door.
            _door = (BaseDoor)_entities.EnumerateEntities().Single(e => e.GetEntityType() == EntityType.WoodDoor);
            // The joystick display lies under the fingers.
            GraphicRaycaster.PointerTargets.Add(Game.Resolve<JoysticksDisplay>().gameObject);
        }

        [Fact]
        public void TheLeftStickMovesThePlayerAndTheRightStickAimsAndAttacks()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Mover");
                // Recorded before the tap so the exact position can be compared afterwards.
                Vector3 start = _me.transform.position;
                // A tap too short to make a stick moves nothing.
                Touch(1, TouchPhase.Began, LeftStick);
                Touch(1, TouchPhase.Ended, LeftStick + new Vector2(-100, 0));
                // Emptying Input.touches leaves no finger down, so the 30 frames that follow see
                // no touch at all.
                Input.touches = new Touch[0];
                RunFrames(30);
                // Exact equality: the short tap may not shift the player even slightly.
                Assert.Equal(start, _me.transform.position);

                // Dragging left walks the player toward the door, and the drag's condition is met
                // once the player's x falls below the door's x plus 1.5.
                Drag(1, LeftStick, LeftStick + new Vector2(-100, 0), () => _me.transform.position.x < _door.transform.position.x + 1.5f);
                // A purely horizontal drag must leave y unchanged to two decimal places.
                Assert.Equal(start.y, _me.transform.position.y, 2);

                // Finger 2 on the right half aims left at the door, and the drag's condition is
                // the attack animation starting.
                Drag(2, RightStick, RightStick + new Vector2(-100, 0), () => _me.GetComponent<SkeletonAnimation>().AnimationName == "attack");
                // A tween running on the door's transform is taken as the sign that the first blow
                // reached it.
                RunUntil(() => DOTween.IsTweening(_door.transform));
                // The third blow is a critical one, labelled over the door.
                var texts = _player.Context.Container.Resolve<LocalizationSystem>();
                // Blows two and three each wait for the previous attack animation to end, so the
                // next drag starts a fresh attack.
                for (int blow = 2; blow <= 3; blow++)
                {
                    RunUntil(() => _me.GetComponent<SkeletonAnimation>().AnimationName != "attack");
                    Drag(2, RightStick, RightStick + new Vector2(-100, 0), () => _me.GetComponent<SkeletonAnimation>().AnimationName == "attack");
                }
                // Comparing with the localized critical text, rather than a literal, keeps the
                // check independent of the chosen language.
                RunUntil(() => Object.FindObjectsOfType<UITextLabelDamage>().Any(l => Field<TextMeshProUGUI>(l, "_text").text == texts._("damage.critical")));

                // A finger walking the player lets go while the building cursor shows: the player stops.
                Vector2 right = LeftStick + new Vector2(100, 0);
                float from = _me.transform.position.x;
                // Hold keeps finger 1 on the right side of the stick while the player is awaited
                // to move at least 0.5 units right.
                Hold(1, LeftStick, right);
                RunUntil(() => _me.transform.position.x > from + 0.5f);
                // The building window, the walls category found by its private _categoryName, and
                // the recipe are opened by invoking their buttons directly, while finger 1 stays
                // down.
                Game.Resolve<BuildingsWindowButton>().GetComponent<Button>().onClick.Invoke();
                Game.Resolve<BuildingCategoryList>().GetComponentsInChildren<BuildingCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == "walls").GetComponent<Button>().onClick.Invoke();
                Game.Resolve<BuildingRecipeButton>().GetComponent<Button>().onClick.Invoke();
                RunUntil(() => Game.Resolve<BuildingCursorMobile>().IsShowing());
                // Finger 1 lifts only now, while the building cursor is showing.
                Touch(1, TouchPhase.Ended, right);
                Input.touches = new Touch[0];
                // The first 30 frames let any movement settle, and the second 30 must then leave
                // the position exactly where it was.
                RunFrames(30);
                Vector3 stopped = _me.transform.position;
                RunFrames(30);
                Assert.Equal(stopped, _me.transform.position);
            }
        }

        [Fact]
        public void StaminaTemperatureTheBorderAndTheNightFollowThePlayersDay()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Walker");
                var texts = _player.Context.Container.Resolve<LocalizationSystem>();
                // The welcome notice is awaited so the test starts from a fully joined player.
                RunUntil(() => Notices().Contains(texts._("notify.welcome")));
                var stamina = Field<Image>(Game.Resolve<UIStaminaDisplay>(), "_staminaBar");
                // Midday is hot.
                RunUntil(() => Game.Resolve<UIHotTemperature>().GetComponent<CanvasGroup>().alpha == 1 && stamina.fillAmount == 1);

                // Walking up past the map's edge spends stamina and brings the border warning.
                var warning = Game.Resolve<Game.UI.BorderWarning.BorderWarning>();
                Assert.False(warning.gameObject.activeSelf);
                // Dragging up walks the player north until the border warning becomes active.
                Drag(1, LeftStick, LeftStick + new Vector2(0, 100), () => warning.gameObject.activeSelf);
                // Stamina must have dropped during the walk and must then rise above that lowered
                // value again.
                Assert.True(stamina.fillAmount < 1);
                float tired = stamina.fillAmount;
                RunUntil(() => stamina.fillAmount > tired);

                // The night: its notice, the dark screen, dimmer health bars, and the cold.
                server.Command("time 23.2");
                RunUntil(() => Notices().Contains(texts._("notify.night")));
                var night = _player.Context.Container.Resolve<Game.Managers.CameraManager.CameraNightRenderer>();
                // A night value above 0.5 is the darkness this test requires, together with the
                // fully shown cold overlay.
                RunUntil(() => night.GetValue() > 0.5f && Game.Resolve<UIColdTemperature>().GetComponent<CanvasGroup>().alpha == 1);
                // The player's own health bar is reached through the private _uiHealth field of
                // its HealthComponent.
                var health = Field<Game.UI.Health.UIHealth>(_me.GetComponentManager().Resolve<Game.Managers.EntityManager.Entities.Components.HealthComponent>(), "_uiHealth");
                // At night the health bar's CanvasGroup alpha must be 0.2, to three decimals.
                Assert.Equal(0.2f, health.GetComponent<CanvasGroup>().alpha, 3);
            }
        }

        [Fact]
        public void GatheringRaisesTheLevelWhichAnnouncesItsUnlocks()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Gatherer");
                var texts = _player.Context.Container.Resolve<LocalizationSystem>();
                var level = Field<TextMeshProUGUI>(Game.Resolve<UILevelDisplay>(), "_levelText");
                var rank = Field<TextMeshProUGUI>(Game.Resolve<UIRankDisplay>(), "_text");
                var willUnlock = Game.Resolve<WillUnlockedWindow>();
                // The will-unlock panel lists what comes next, the shield and the door, at the level that the shield's
                // craft lock names.
                var coming = Field<System.Collections.Generic.List<WillUnlockedRecipe>>(willUnlock, "_unlockedRecipes");
                // Level text 1, rank 1, the will-unlock window showing and exactly two coming
                // recipes are awaited in one condition, so the test goes on only once all are in
                // place.
                RunUntil(() => level.text == texts._("ui.level.display", "1") && rank.text == "1" && willUnlock.IsShowing() && coming.Count == 2);
                var atLevel2 = texts._("ui.willunblockedrecipe.header", "2");
                // Each of the two coming entries must show the level-2 header.
                Assert.All(coming, recipe => Assert.Equal(atLevel2, Field<TextMeshProUGUI>(recipe, "_recipeLevelText").text));
                var craft = Game.Resolve<CraftWindowButton>().GetComponent<Button>();
                var shieldLock = Game.Resolve<CraftRecipeLock>();
                craft.onClick.Invoke();
                Field<System.Collections.Generic.List<CraftButton>>(Game.Resolve<CraftList>(), "_currentButtons")
                    .Single(b => b.GetCraftDef().ItemType == ItemType.Shield).OnPointerDown(new PointerEventData(EventSystem.current));
                Assert.True(shieldLock.gameObject.activeSelf);
                Assert.Equal(atLevel2, Field<TextMeshProUGUI>(shieldLock, "_text").text);
                craft.onClick.Invoke();

                // Picks the stone nearest a point 5 up and 5 right of the player, matching the
                // diagonal drag below.
                var stone = _entities.EnumerateEntities().Where(e => e.GetEntityType() == EntityType.Stone)
                    .OrderBy(e => Vector3.Distance(e.GetTransform().position, _me.transform.position + new Vector3(5, 5))).First();
                // The up-right drag ends once the player is within 1.5 units of that stone.
                Drag(1, LeftStick, LeftStick + new Vector2(70, 70), () => Vector3.Distance(_me.transform.position, stone.GetTransform().position) < 1.5f);
                var exp = Field<Image>(Game.Resolve<UILevelDisplay>(), "_expImage");
                // Each gathering drag waits for the exp bar to change, and the loop repeats until
                // the rank text leaves 1, so the number of hits is whatever the server's exp rules
                // require.
                while (rank.text == "1")
                {
                    float before = exp.fillAmount;
                    Drag(2, RightStick, RightStick + new Vector2(0, 100), () => exp.fillAmount != before);
                }
                Assert.Equal(texts._("ui.level.display", "2"), level.text);
                Assert.Equal("2", rank.text);
                var unlocked = Game.Resolve<UIUnlockedRecipe>();
                RunUntil(() => unlocked.GetComponent<CanvasGroup>().alpha == 1);
                // The unlocked popup may show either the door or the shield, so either header is
                // accepted.
                Assert.Contains(Field<TextMeshProUGUI>(unlocked, "_recipeHeaderText").text, new[] { texts._("build.wooddoor.header"), texts._("craft.shield.header") });
                // Nothing more is unlocked later, so the will-unlock panel moves on to nothing.
                Assert.Empty(coming);
                // The shield's lock is gone and its 20 logs of the kit's 30 craft it.
                Assert.False(shieldLock.gameObject.activeSelf);
                craft.onClick.Invoke();
                Game.Resolve<CraftRecipeButton>().GetComponent<Button>().onClick.Invoke();
                // Slot 0 of the inventory panel is read for the log count, and crafting the shield
                // must bring its text to 10.
                var logs = Field<InventorySlotView[]>(Game.Resolve<WindowManager>().GetWindow<InventoryPanelView>(), "_slotViews")[0].Count;
                RunUntil(() => logs.text == "10");
            }
        }

        [Fact]
        public void TheSettingsButtonOpensTheSettingsWhereTurningTheShakeOffKeepsTheNextBiteFromShaking()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Settler");
                // Passing true includes inactive children, so the button is found even while it is
                // hidden.
                var button = Game.Resolve<UIGameCanvas>().GetComponentsInChildren<IngameSettingsButton>(true).Single().GetComponent<Button>();
                var settings = Game.Resolve<UIIngameSettingsWindow>();
                // The same button opens the settings window and, clicked again, closes it.
                button.onClick.Invoke();
                Assert.True(settings.IsShowing());
                settings.CameraShakeToggle.isOn = false;
                button.onClick.Invoke();
                Assert.False(settings.IsShowing());

                // The wolf's bite, which shakes the camera when the shake is on, shakes it no more.
                var wolf = _entities.EnumerateEntities().Single(e => e.GetEntityType() == EntityType.Wolf).GetTransform();
                // Walks right until the player is within 2 units left of the wolf, close enough to
                // be bitten.
                Drag(1, LeftStick, LeftStick + new Vector2(100, 0), () => _me.transform.position.x > wolf.position.x - 2f);
                var health = Field<Image>(Field<UIHealth>(_me.GetComponentManager().Resolve<HealthComponent>(), "_uiHealth"), "_fill");
                // Health below full shows that a bite landed, and the 60 further frames give any
                // shake time to start before _shakeOffset must still be zero.
                RunUntil(() => health.fillAmount < 1);
                RunFrames(60);
                Assert.Equal(Vector3.zero, Field<Vector3>(Game.Resolve<CameraFollowManager>(), "_shakeOffset"));
                // On again: the setting is kept in the PlayerPrefs that the other tests share.
                settings.CameraShakeToggle.isOn = true;
            }
        }

        /// <summary>
        /// Collects the text of every UINotifyItem in the scene from its private _text; the tests
        /// poll it with RunUntil until the wanted notice appears.
        /// </summary>
        private static string[] Notices()
        {
            return Object.FindObjectsOfType<UINotifyItem>().Select(n => Field<TextMeshProUGUI>(n, "_text").text).ToArray();
        }

        [Fact]
        public void TheInteractButtonOpensAndClosesTheDoorInReach()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Opener");
                var label = Game.Resolve<InteractLabel>();
                var button = Game.Resolve<InteractButton>();
                var texts = _player.Context.Container.Resolve<LocalizationSystem>();
                // Nothing is in reach at the spawn: no offer.
                RunFrames(60);
                Assert.False(button.gameObject.activeSelf);

                // Walking left toward the door ends once the interact label appears, which must
                // offer to open it.
                Drag(1, LeftStick, LeftStick + new Vector2(-100, 0), () => label.gameObject.activeSelf);
                Assert.Equal(texts._("ui.interactlabelmobile.opendoor"), label.GetComponentInChildren<TextMeshProUGUI>().text);
                button.GetComponent<Button>().onClick.Invoke();
                // Opening must both show the open state and hide the closed one, after which the
                // label must switch to the close text.
                RunUntil(() => _door.OpenState.activeSelf && !_door.CloseState.activeSelf);
                RunUntil(() => label.GetComponentInChildren<TextMeshProUGUI>().text == texts._("ui.interactlabelmobile.closedoor"));
                button.GetComponent<Button>().onClick.Invoke();
                RunUntil(() => _door.CloseState.activeSelf);

                // Walking away withdraws the offer.
                Drag(1, LeftStick, LeftStick + new Vector2(100, 0), () => !label.gameObject.activeSelf);
                Assert.False(button.gameObject.activeSelf);
            }
        }
    }
}
