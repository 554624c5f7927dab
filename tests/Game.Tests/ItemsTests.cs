/*
 * The tests drive the whole game through the Player harness against a StandInServer opened on the
 * base class's Port. Each test builds its own server in a using block, then calls Start, which
 * logs in and waits until the hotbar shows the starting kit: 30 logs, 5 snowballs and one crown
 * hat. Steps act on the UI: buttons are clicked through onClick, the frame loop sees touches, and
 * Move reports presses and releases to the slot views by hand. Results are read from slot count
 * texts, the inventory model, entity lists and private fields reached through Field.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Classes.EquipSystem;
using Game.Managers.BuildingManager;
using Game.Managers.CameraManager;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.InputManager.VirtualJoystick;
using Game.Systems.LocalizationSystem;
using Game.UI;
using Game.UI.BuildingCursor;
using Game.UI.GameCanvas;
using Game.UI.InteractionLabel;
using Game.UI.Windows;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.ChestWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.ShopWindow;
using Server;
using ServerDefinitions;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The three fields below are filled by Start and only hold values after it has run.
    /// </summary>
    public class ItemsTests : GameTest
    {
        private WindowManager _windows;
        private InventorySlotView[] _hotbar;
        private LocalizationSystem _texts;

        // Logs in and waits for the starting kit in the hotbar and the camera on the player.
        private void Start(StandInServer server, string nickname)
        {
            // The server starts before the player is set up. Login then runs frames until the game
            // reaches gameplay, or fails after 3000 frames.
            server.Start();
            _player = Player.Player.Setup();
            Login(nickname);
            _texts = _player.Context.Container.Resolve<LocalizationSystem>();
            _windows = Game.Resolve<WindowManager>();
            // The hotbar is the inventory panel's private slot array, so slot 0 is the first
            // hotbar slot. If the field is renamed, Field throws MissingFieldException.
            _hotbar = Field<InventorySlotView[]>(_windows.GetWindow<InventoryPanelView>(), "_slotViews");
            var entities = Game.Resolve<EntityManager>();
            Transform camera = Game.Resolve<MainCamera>().GetView().transform;
            // Casting to Vector2 drops z, which differs between a camera and the player. Unity's
            // Vector2 == compares within a tiny tolerance, so the camera counts as centred once
            // its x and y match.
            RunUntil(() => entities.PlayerEntity != null && (Vector2)camera.position == (Vector2)entities.PlayerEntity.GetTransform().position);
            // The first slot reading "30" shows that the inventory has arrived. Only then is the
            // whole row checked, with empty slots reading "".
            RunUntil(() => Text(_hotbar[0]) == "30");
            Assert.Equal(new[] { "30", "5", "1", "", "", "" }, _hotbar.Select(Text));
        }

        // A finger pressed on one slot and lifted over another (or the same), as the event system reports it.
        private void Move(InventorySlotView from, InventorySlotView to)
        {
            // PointerTargets is cleared and then holds only the slot under the finger, so each
            // Move starts from a known target. The point is the same for the press and the
            // release.
            var point = new Vector2(960, 300);
            GraphicRaycaster.PointerTargets.Clear();
            GraphicRaycaster.PointerTargets.Add(from.gameObject);
            Touch(1, TouchPhase.Began, point);
            // The Began frame runs before the slot hears the press. The enter and the Ended frame
            // come after it, so the release is seen over the target.
            from.OnPointerDown(new PointerEventData(EventSystem.current) { position = point });
            // When both slots are the same, no enter is sent and the release lands where it began,
            // which the tests use as a tap.
            if (to != from)
            {
                GraphicRaycaster.PointerTargets[0] = to.gameObject;
                to.OnPointerEnter(new PointerEventData(EventSystem.current) { position = point });
            }
            Touch(1, TouchPhase.Ended, point);
            // Touches are cleared so that later frames see no finger still lifting.
            Input.touches = new UnityEngine.Touch[0];
        }

        /// <summary>
        /// An empty slot hides its count label, so a disabled label reads as "". A slot holding one
        /// item still shows "1".
        /// </summary>
        private static string Text(InventorySlotView slot) => slot.Count.enabled ? slot.Count.text : "";

        // Whether the game has a message of this type waiting to go out (the queue is sent at the end of the frame).
        private bool Sends(MessageType type)
        {
            // The private output queue is read right after a click, with no frame in between, so
            // any message the click queued is still there.
            var queue = Field<Queue<NetworkMessage>>(_player.Context.Container.Resolve<ConnectionManager>(), "_outputQueue");
            return queue.Any(m => m.MessageType == type);
        }

        [Fact]
        public void ATapSelectsAHotbarSlotAndItemsMoveSwapAndGoOnTheHatOrAreDropped()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Packer");
                var model = Game.Resolve<InventoryModel>();
                // A tap moves the selection rectangle from slot 0 to slot 1.
                Move(_hotbar[1], _hotbar[1]);
                RunUntil(() => _hotbar[1].SelectableRectangle.enabled && !_hotbar[0].SelectableRectangle.enabled);

                Game.Resolve<InventoryWindowButton>().GetComponent<Button>().onClick.Invoke();
                var view = _windows.GetWindow<InventoryView>();
                var grid = Field<InventorySlotView[]>(view, "_slotViews");
                var hat = Field<InventorySlotView>(_windows.GetWindow<InventoryHatView>(), "_slotView");
                // Moving onto an empty grid slot carries the whole stack of 30, which leaves the
                // hotbar slot empty.
                Move(_hotbar[0], grid[0]);
                RunUntil(() => Text(grid[0]) == "30" && Text(_hotbar[0]) == "");
                // Slot 2 holds the crown hat, which the hat slot accepts.
                Move(_hotbar[2], hat);
                RunUntil(() => Text(hat) == "1" && Text(_hotbar[2]) == "");
                // The snowballs take the logs' place and the logs go on the cursor, shown under the finger.
                Move(_hotbar[1], grid[0]);
                RunUntil(() => Text(grid[0]) == "5" && !model.IsCursorEmpty());
                // The cursor view may be inactive, so the search includes inactive children.
                var cursor = Game.Resolve<UIGameCanvas>().GetComponentInChildren<InventoryCursorView>(true);
                Assert.Equal((true, "30"), (cursor.gameObject.activeSelf, Text(cursor.SlotView)));

                // Logs are no hat: the hat slot keeps its hat, and the close button drops the logs.
                Move(hat, hat);
                // Nothing should change here, so a fixed run of frames stands in for a wait, and
                // the state is then checked.
                RunFrames(30);
                Assert.Equal(ItemType.CrownHat, model.GetHat());
                Assert.False(model.IsCursorEmpty());
                view.CloseButton.onClick.Invoke();
                // The dropped logs leave the inventory, so the log count becomes 0. The hotbar is
                // now empty, because the logs were dropped, the snowballs sit in the grid and the
                // hat is worn.
                RunUntil(() => model.IsCursorEmpty());
                Assert.False(cursor.gameObject.activeSelf);
                Assert.False(view.IsShowing());
                Assert.Equal(0, model.GetItemCount(ItemType.Log));
                Assert.Equal(new[] { "", "", "", "", "", "" }, _hotbar.Select(Text));
            }
        }

        [Fact]
        public void TheCharacterShowsItsWornHatAndShieldAndTheHatGoesWhenTakenOff()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Wearer");
                var visuals = ((BaseEntity)Game.Resolve<EntityManager>().PlayerEntity).GetComponent<EquipGameObjectVisualsComponent>();
                var skeleton = visuals.GetComponent<SkeletonAnimation>().skeleton;
                // Five snowballs of ten logs bring level 2 (rank 2), which unlocks the shield; the other twenty logs make it.
                Game.Resolve<CraftWindowButton>().GetComponent<Button>().onClick.Invoke();
                var recipeButton = Game.Resolve<CraftRecipeButton>().GetComponent<Button>();
                // The category button is found by its private name. Single throws if none or more
                // than one button matches.
                void ShowCategory(string category) => Game.Resolve<CraftCategoryList>().GetComponentsInChildren<CraftCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == category).GetComponent<Button>().onClick.Invoke();
                ShowCategory("weapons");
                // The slider is set through its private field, and the recipe button then crafts
                // that count.
                Field<Slider>(Game.Resolve<CraftRecipeSlider>(), "_slider").value = 5;
                recipeButton.onClick.Invoke();
                // Slot 1 going from 5 to 10 shows that all five crafts arrived.
                RunUntil(() => Text(_hotbar[1]) == "10");
                ShowCategory("armor");
                // The shield recipe only becomes craftable once the new level reaches the client,
                // so the test waits for the button before clicking.
                RunUntil(() => recipeButton.interactable);
                recipeButton.onClick.Invoke();
                // The shield lands in the first empty hotbar slot, slot 3.
                RunUntil(() => Text(_hotbar[3]) == "1");

                Game.Resolve<InventoryWindowButton>().GetComponent<Button>().onClick.Invoke();
                var view = _windows.GetWindow<InventoryView>();
                var hat = Field<InventorySlotView>(_windows.GetWindow<InventoryHatView>(), "_slotView");
                Move(_hotbar[2], hat);
                RunUntil(() => Text(_hotbar[2]) == "");
                // The shield goes from slot 3 into the shield slot of the equipment view.
                Move(_hotbar[3], Field<InventorySlotView>(_windows.GetWindow<InventoryShieldView>(), "_slotView"));
                RunUntil(() => Text(_hotbar[3]) == "");
                // Each change of what the character holds sends the hat again.
                view.CloseButton.onClick.Invoke();
                Move(_hotbar[1], _hotbar[1]);
                // The wait ends when the tap has selected slot 1 and the skeleton's shield slot
                // shows the shield attachment. A missing attachment gives null rather than an
                // exception.
                RunUntil(() => _hotbar[1].SelectableRectangle.enabled && skeleton.FindSlot("shield").Attachment?.Name == "shield");
                Assert.Equal(ItemType.CrownHat, visuals.Attachment.GetItemType());
                Assert.True(visuals.Attachment.gameObject.activeSelf);

                Game.Resolve<InventoryWindowButton>().GetComponent<Button>().onClick.Invoke();
                // Moving the hat from the hat slot into the grid takes it off, so the attachment
                // goes while the shield stays.
                Move(hat, Field<InventorySlotView[]>(view, "_slotViews")[0]);
                RunUntil(() => visuals.Attachment == null);
                Assert.Equal("shield", skeleton.FindSlot("shield").Attachment?.Name);
            }
        }

        [Fact]
        public void TheChestInReachOpensAndItsButtonsMoveItemsBothWays()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Keeper");
                var label = Game.Resolve<InteractLabel>();
                // The joystick display is added to the pointer targets so that the drag on the
                // left of the screen counts as a touch on it. The finger is then held 100 pixels
                // to the right until the interact label appears.
                GraphicRaycaster.PointerTargets.Add(Game.Resolve<JoysticksDisplay>().gameObject);
                Drag(1, new Vector2(300, 500), new Vector2(400, 500), () => label.gameObject.activeSelf);
                // The label's text must equal the localized string for opening a chest.
                Assert.Equal(_texts._("ui.interactlabelmobile.openchest"), label.GetComponentInChildren<TextMeshProUGUI>().text);
                Game.Resolve<InteractButton>().GetComponent<Button>().onClick.Invoke();
                var chest = _windows.GetWindow<ChestWindow>();
                // Opening the chest also shows the inventory, whose hotbar slots feed the chest
                // slots.
                RunUntil(() => chest.IsShowing() && _windows.GetWindow<InventoryView>().IsShowing());
                var slots = Field<InventorySlotView[]>(chest, "_slotViews");

                // Take-all from the empty chest moves nothing.
                chest.TakeAllButton.onClick.Invoke();
                // A fixed run of frames, since the take-all should leave both sides unchanged.
                RunFrames(30);
                Assert.All(slots, slot => Assert.Equal("", Text(slot)));
                Assert.Equal(new[] { "30", "5", "1", "", "", "" }, _hotbar.Select(Text));

                // Both stacks go into the chest. Take-all then brings them back to the same hotbar
                // slots, 30 and 5.
                Move(_hotbar[0], slots[0]);
                Move(_hotbar[1], slots[1]);
                RunUntil(() => Text(slots[0]) == "30" && Text(slots[1]) == "5" && Text(_hotbar[0]) == "" && Text(_hotbar[1]) == "");
                chest.TakeAllButton.onClick.Invoke();
                RunUntil(() => Text(_hotbar[0]) == "30" && Text(_hotbar[1]) == "5");
                Assert.All(slots, slot => Assert.Equal("", Text(slot)));
            }
        }

        [Fact]
        public void ARecipeShowsItsPricesAndCraftsTheSlidersCountOrIsOutOfReach()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Crafter");
                Game.Resolve<CraftWindowButton>().GetComponent<Button>().onClick.Invoke();
                var list = Game.Resolve<CraftList>();
                var recipeButton = Game.Resolve<CraftRecipeButton>().GetComponent<Button>();
                var recipeRows = Field<List<CraftRecipePriceItem>>(Game.Resolve<CraftRecipePrice>(), "_currentItems");
                var slider = Field<Slider>(Game.Resolve<CraftRecipeSlider>(), "_slider");

                // The hat needs a coin item, which the kit lacks: its button is not interactable and sends nothing.
                var hat = Field<List<CraftButton>>(list, "_currentButtons").Single(b => b.GetCraftDef().ItemType == ItemType.Hat);
                // Each price text reads as held over needed: 30 logs of 10, and 0 of the one coin
                // item.
                Assert.Equal(new[] { "30/10", "0/1" }, hat.GetComponentsInChildren<CraftButtonPriceItem>().Select(r => Field<Text>(r, "_text").text));
                // A press on the recipe's button selects it, and the price rows show the same
                // pairs.
                hat.OnPointerDown(new PointerEventData(EventSystem.current));
                Assert.Equal(new[] { "30/10", "0/1" }, recipeRows.Select(r => Field<TextMeshProUGUI>(r, "_text").text));
                Assert.False(recipeButton.interactable);
                // Invoking onClick calls the listeners even on a non-interactable Button, so this
                // checks that the handler itself queues no craft request.
                recipeButton.onClick.Invoke();
                Assert.False(Sends(MessageType.InputCraftRequest));

                Game.Resolve<CraftCategoryList>().GetComponentsInChildren<CraftCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == "weapons").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(new[] { "30/2" }, recipeRows.Select(r => Field<TextMeshProUGUI>(r, "_text").text));
                // A snowball costs 2 logs, so 30 logs allow at most 15, the slider's maximum.
                Assert.Equal(15, slider.maxValue);
                slider.value = 3;
                recipeButton.onClick.Invoke();
                // Three snowballs turn 5 into 8 and use 6 logs, which leaves 24. The price row
                // then reads 24/2.
                RunUntil(() => Text(_hotbar[1]) == "8");
                Assert.Equal("24", Text(_hotbar[0]));
                Assert.Equal(new[] { "24/2" }, recipeRows.Select(r => Field<TextMeshProUGUI>(r, "_text").text));
            }
        }

        [Fact]
        public void TheCursorTestsEachTileAndTheBuildButtonPlacesWallsUpToAnOccupiedTile()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Builder");
                var open = Game.Resolve<BuildingsWindowButton>().GetComponent<Button>();
                var recipeButton = Game.Resolve<BuildingRecipeButton>().GetComponent<Button>();
                var cursor = Game.Resolve<BuildingCursorMobile>();
                var sprite = cursor.GetComponent<SpriteRenderer>();
                var build = Game.Resolve<UIBuildingCursor>().ButtonBuild;
                Camera camera = Game.Resolve<MainCamera>().GetView();
                var entities = Game.Resolve<EntityManager>();
                // Counts the wood walls among all entities each time it is called.
                int Walls() => entities.EnumerateEntities().Count(e => e.GetEntityType() == EntityType.WoodWall);
                // The window's button starts the placement cursor again, and a finger drags it to a tile.
                void PlaceAgainAt(Vector3 tile)
                {
                    open.onClick.Invoke();
                    recipeButton.onClick.Invoke();
                    // Two frames let the placement cursor appear before the finger moves it. The
                    // world point is turned into the screen point the touch needs.
                    RunFrames(2);
                    Touch(1, TouchPhase.Moved, camera.WorldToScreenPoint(tile));
                    Input.touches = new UnityEngine.Touch[0];
                }

                open.onClick.Invoke();
                Game.Resolve<BuildingCategoryList>().GetComponentsInChildren<BuildingCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == "walls").GetComponent<Button>().onClick.Invoke();
                var wall = Field<List<BuildingButton>>(Game.Resolve<BuildingList>(), "_currentButtons")[0];
                var title = wall.GetComponentInChildren<BuildingButtonTitle>().GetComponentInChildren<TextMeshProUGUI>();
                // The title counts walls built against the limit, starting at [0/50]. The price
                // shows 30 logs held against 10 needed.
                Assert.Equal(_texts._("build.woodwall.header") + " [0/50]", title.text);
                Assert.Equal(new[] { "30/10" }, wall.GetComponentsInChildren<BuildingButtonPriceItem>().Select(r => Field<Text>(r, "_text").text));
                recipeButton.onClick.Invoke();
                // The wall is only placed after the cursor shows its available colour. Its
                // position is kept for the later placements.
                RunUntil(() => sprite.color == cursor.AviableColor);
                Vector3 first = cursor.transform.position;
                build.onClick.Invoke();
                RunUntil(() => !cursor.IsShowing() && Walls() == 1);
                Assert.Equal(_texts._("build.woodwall.header") + " [1/50]", title.text);

                // Blows leave the wall at 80 and 60 (damaged), then a critical one at 20 (broken).
                var built = (SimpleUserBuilding)entities.EnumerateEntities().Single(e => e.GetEntityType() == EntityType.WoodWall);
                var me = entities.PlayerEntity.GetTransform().GetComponent<SkeletonAnimation>();
                GraphicRaycaster.PointerTargets.Add(Game.Resolve<JoysticksDisplay>().gameObject);
                // Each pass waits for the previous attack animation to end, then drags on the
                // right side until a new attack starts, then waits for the expected sprite.
                foreach (string state in new[] { "woodwall_damaged", "woodwall_damaged", "woodwall_broken" })
                {
                    RunUntil(() => me.AnimationName != "attack");
                    Drag(2, new Vector2(1500, 500), new Vector2(1500, 600), () => me.AnimationName == "attack");
                    RunUntil(() => built.StateSpriteRenderer.sprite?.name == state);
                }
                GraphicRaycaster.PointerTargets.Clear();

                // The second wall goes one tile to the right of the first.
                PlaceAgainAt(first + new Vector3(1.28f, 0));
                RunUntil(() => cursor.transform.position.x > first.x && sprite.color == cursor.AviableColor);
                build.onClick.Invoke();
                RunUntil(() => !cursor.IsShowing() && Walls() == 2);
                Assert.Equal(_texts._("build.woodwall.header") + " [2/50]", title.text);
                // Two walls at 10 logs each leave 30 − 20 = 10.
                Assert.Equal("10", Text(_hotbar[0]));

                // Back over the first wall the cursor turns red, and the Build button places nothing.
                PlaceAgainAt(first);
                RunUntil(() => sprite.color == cursor.UnaviableColor);
                build.onClick.Invoke();
                // Nothing should be placed, so the test runs 30 frames and then checks that the
                // cursor is still up, the wall count is 2 and the logs are still 10.
                RunFrames(30);
                Assert.True(cursor.IsShowing());
                Assert.Equal(2, Walls());
                Assert.Equal("10", Text(_hotbar[0]));
            }
        }

        [Fact]
        public void CoinsShowAndBuyTheSlidersCountOrFallShortOfAHat()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Buyer");
                var coins = Field<TextMeshProUGUI>(Game.Resolve<UIGameCanvas>().GetComponentInChildren<UICoinDisplay>(), "_text");
                Assert.Equal("30", coins.text);
                Game.Resolve<ShopWindowButton>().GetComponent<Button>().onClick.Invoke();
                var list = Game.Resolve<ShopList>();
                var recipeButton = Game.Resolve<ShopRecipeButton>().GetComponent<Button>();
                // Returns the price text of the shop's nth button in the current category.
                Text Row(int index) => Field<List<ShopButton>>(list, "_currentButtons")[index].GetComponentInChildren<ShopButtonPriceItem>().GetComponentInChildren<Text>();
                void ShowCategory(string category) => Game.Resolve<ShopCategoryList>().GetComponentsInChildren<ShopCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == category).GetComponent<Button>().onClick.Invoke();

                // The hat costs more coins than there are: its row is red, and the buy button is not interactable and sends nothing.
                Assert.Equal(("30/50", false), (Row(0).text, Row(0).color == Color.white));
                Assert.False(recipeButton.interactable);
                // Invoke runs the listeners despite interactable being false, so this checks that
                // the handler sends no shop request.
                recipeButton.onClick.Invoke();
                Assert.False(Sends(MessageType.InputShopRequest));

                ShowCategory("resources");
                Assert.Equal(("30/1", true), (Row(0).text, Row(0).color == Color.white));
                Field<Slider>(Game.Resolve<ShopRecipeSlider>(), "_slider").value = 3;
                recipeButton.onClick.Invoke();
                // Three purchases at one coin each take 30 to 27, and the logs grow from 30 to 60,
                // so each purchase adds 10 logs.
                RunUntil(() => coins.text == "27" && Text(_hotbar[0]) == "60");
                Assert.Equal("27/1", Row(0).text);
                ShowCategory("hats");
                // The hat row now shows the lowered coin count against the same price of 50.
                Assert.Equal("27/50", Row(0).text);
            }
        }
    }
}
