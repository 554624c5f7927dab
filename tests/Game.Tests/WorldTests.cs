/*
 * Checks that the world's entities appear and update for a logged-in player, including a second
 * client taking damage until it is removed, and checks the camera's follow and zoom. A
 * RemotePlayer on the same Port acts as another client and reads what the server replicates. The
 * test compares this with the game's entities, reading private UI fields through Field. The damage
 * scenario relies on that client's input messages being sent in order: spawn, craft, equip, move,
 * stop.
 */
using System.Linq;
using Game.Managers.CameraFollowManager;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Entities.Components;
using Game.Systems.GameSettingsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI;
using Game.UI.CriticalDamage;
using Game.UI.GameCanvas;
using Game.UI.Health;
using Game.UI.Name;
using Game.UI.Windows.SkinSelector;
using Server;
using ServerDefinitions;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        [Fact]
        public void TheWorldsEntitiesShowAndUpdateAndAWolfBitesASecondPlayerToDeath()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                RunUntil(() => _player.SceneContexts.ContainsKey("game"));
                var selector = Game.Resolve<SkinSelectorWindow>();
                selector.transform.Find("Content/PrimaryPalette/2").GetComponent<Button>().onClick.Invoke();
                RunUntil(() => selector.SkinDisplay.Skeleton.Skin != null);
                // The skin name is captured before login so that it can be compared with the
                // spawned player's skeleton.
                string skin = selector.SkinDisplay.Skeleton.Skin.Name;
                Login("Tester");

                var entities = Game.Resolve<EntityManager>();
                RunUntil(() => entities.PlayerEntity != null);
                var player = (BasePlayer)entities.PlayerEntity;
                using (var other = new RemotePlayer(Port))
                {
                    // The second client is told where the server keeps the player.
                    RunUntil(() => other.Received.Any(m => (m.Content as ReplicateAdd)?.Id == player.GetId()));
                    var add = other.Received.Select(m => m.Content).OfType<ReplicateAdd>().First(a => a.Id == player.GetId());
                    // Every message in the add is decoded, and Single requires exactly one
                    // TransformComponentRepl. Its Position[0] and [1] become x and y, and z is 0
                    // for the comparison.
                    var position = add.Messages.Select(m => new MessageCodec().Decode(m.Msg.ToByteArray()).Content).OfType<TransformComponentRepl>().Single().Position;
                    Assert.Equal(new Vector3(position[0], position[1]), player.transform.position);
                    Assert.Equal("Tester", NameLabel(player).text);
                    Assert.Equal(1f, HealthFill(player));
                    Assert.Equal(skin, player.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
                    Color primary = Game.Resolve<GameSettingsSystem>().SkinColors[2];
                    Assert.Equal(primary, Field<Color>(player.GetComponent<Game.Classes.EquipSystem.EquipColorComponent>(), "_currentPrimaryColor"));
                    Assert.Equal(1f, NameLabel(player).color.a);

                    // The second player makes a shield of its starting logs and raises it.
                    other.Send(MessageType.Spawn, new Spawn { Nickname = "Other" });
                    // Last<AssignId> is null until the server answers the spawn, so it is checked
                    // before its Id is used.
                    RunUntil(() => other.Last<AssignId>() != null && entities.GetById(other.Last<AssignId>().Id) != null);
                    var view = (BasePlayer)entities.GetById(other.Last<AssignId>().Id);
                    other.Send(MessageType.InputCraftRequest, new InputCraftRequest { ItemType = (uint)ItemType.Shield, Count = 1 });
                    // Slot 3 goes into the cursor and the cursor then goes into the shield slot,
                    // so the order of the next two sends matters.
                    other.Send(MessageType.InputSwapItemAndCursor, new InputSwapItemAndCursor { Index = 3 });
                    other.Send(MessageType.InputSwapShieldAndCursor, new InputSwapShieldAndCursor());
                    RunUntil(() => other.Last<ReplicateInventoryShieldSlot>()?.Type == (int)ItemType.Shield);
                    var wolf = (BaseEnemy)entities.EnumerateEntities().Single(e => e.GetEntityType() == EntityType.Wolf);
                    other.Send(MessageType.InputMsg, new InputMsg { Move = new Vector2Msg { X = 1 } });
                    // Moving right stops once the second player is within 1.5 units of the wolf's
                    // x.
                    RunUntil(() => view.transform.position.x > wolf.transform.position.x - 1.5f);
                    // An InputMsg with no Move set ends the movement started above.
                    other.Send(MessageType.InputMsg, new InputMsg());

                    var cameraFollow = Game.Resolve<CameraFollowManager>();
                    bool shaken = false;
                    // The |= keeps shaken true once any frame has shown a shake offset above 0.01.
                    // The offset can settle back before health drops below 1, and the two
                    // conditions are met on different frames.
                    RunUntil(() => (shaken |= Field<Vector3>(cameraFollow, "_shakeOffset").magnitude > 0.01f) && HealthFill(view) < 1f);
                    // The shield takes half of each bite, labelled over its bearer, until it breaks.
                    string throughShield = _player.Context.Container.Resolve<LocalizationSystem>()._("damage.throughshield");
                    // The expected label text comes from the same LocalizationSystem key the game
                    // uses, so the test does not depend on one language.
                    RunUntil(() => Object.FindObjectsOfType<UITextLabelDamage>().Any(l => Field<TextMeshProUGUI>(l, "_text").text == throughShield));
                    RunUntil(() => other.Last<RPCItemBroken>()?.ItemType == (int)ItemType.Shield);
                    RunUntil(() => other.Last<PlayerDespawn>() != null);
                    // The server's despawn is awaited first, then the game's own removal of the
                    // entity.
                    RunUntil(() => entities.GetById(view.GetId()) == null);
                    Assert.Null(Field<UIName>(view.GetComponentManager().Resolve<NameComponent>(), "_uiName"));
                    Assert.False(view.GetComponent<SkeletonAnimation>().enabled);
                    RunUntil(() => !view.gameObject.activeSelf);
                    // Only the second player's object goes inactive, and the local player is
                    // unaffected.
                    Assert.True(player.gameObject.activeSelf);
                }
            }
        }

        [Fact]
        public void TheCameraFollowsThePlayerAndItsZoomButtonsStep()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                Login("Watcher");

                var entities = Game.Resolve<EntityManager>();
                Camera camera = Game.Resolve<MainCamera>().GetView();
                // The positions are compared as Vector2, so the camera's z offset from the player
                // is ignored.
                RunUntil(() => entities.PlayerEntity != null && (Vector2)camera.transform.position == (Vector2)entities.PlayerEntity.GetTransform().position);

                var zoom = Game.Resolve<UIGameCanvas>().GetComponentInChildren<UIZoomController>(true);
                // The plus button is pressed until it turns non-interactable, and each press must
                // shrink orthographicSize before the next. This ends at the nearest zoom step.
                while (zoom.PlusButton.interactable)
                {
                    float size = camera.orthographicSize;
                    zoom.PlusButton.onClick.Invoke();
                    RunUntil(() => camera.orthographicSize < size);
                }
                float nearest = camera.orthographicSize;
                zoom.MinusButton.onClick.Invoke();
                // One minus step from the nearest zoom must widen the view and re-enable the plus
                // button.
                RunUntil(() => camera.orthographicSize > nearest);
                Assert.True(zoom.PlusButton.interactable);
            }
        }

        private static TextMeshProUGUI NameLabel(BaseEntity entity)
        {
            // The name text is reached through NameComponent's private _uiName and then that
            // UIName's _text.
            return Field<TextMeshProUGUI>(Field<UIName>(entity.GetComponentManager().Resolve<NameComponent>(), "_uiName"), "_text");
        }

        private static float HealthFill(BaseEntity entity)
        {
            UIHealth bar = Field<UIHealth>(entity.GetComponentManager().Resolve<HealthComponent>(), "_uiHealth");
            // A fillAmount of 1 is a full bar, and values below 1 mean the entity has taken
            // damage.
            return Field<Image>(bar, "_fill").fillAmount;
        }
    }
}
